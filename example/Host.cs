// The engine's part: sets up the engine stand-in, builds scenes on request, and runs frames.
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Host
{
    public ConsoleInput Input { get; private set; }
    public MainScene Main { get; private set; }
    public GymScene Gym { get; private set; }

    public static Host Start(string scene, string dataFolder)
    {
        Engine.Reset();
        Engine.Init();
        Directory.CreateDirectory(dataFolder);
        Application.persistentDataPath = dataFolder;
        var host = new Host();
        host.Input = new ConsoleInput(host);
        SceneManager.scenesInBuild.Clear();
        SceneManager.scenesInBuild.AddRange(new[] { MainScene.Name, GymScene.Name });
        Engine.SceneLoadRequested += host.Build;
        Engine.LoadSceneNow(scene);
        return host;
    }

    void Build(string scene)
    {
        Engine.BeginLoad();
        if (scene == GymScene.Name) { Gym = new GymScene(); Gym.Build(); }
        else { Main = new MainScene(); Main.Build(); }
        Engine.EndLoad();
    }

    // One frame of the player loop, paced at about 60 frames a second.
    public void Frame()
    {
        Engine.RunFrame();
        Thread.Sleep(15);
    }

    // Runs the game for the given seconds of real time.
    public void Run(float seconds)
    {
        float end = Time.realtimeSinceStartup + seconds;
        while (Time.realtimeSinceStartup < end && !Engine.QuitRequested) Frame();
    }
}
