using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SQLite;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the example's scene in a fresh data folder and plays it as the console would.
public class TestGame
{
    public readonly Host Host;
    public readonly string DataFolder;
    public readonly List<string> Lines = new List<string>();

    public TestGame(string scene = MainScene.Name, string dataFolder = null)
    {
        DataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        ConsoleInput.Output = l => { lock (Lines) Lines.Add(l); };
        Debug.Output = (type, text) => { lock (Lines) Lines.Add(type == LogType.Log ? text : $"[{type}] {text}"); };
        Host = Host.Start(scene, DataFolder);
    }

    public MainScene Main => Host.Main;

    public bool Saw(string text) { lock (Lines) return Lines.Any(l => l.Contains(text)); }

    public void WaitFor(string text, float seconds = 15) => Assert.True(Until(() => Saw(text), seconds), $"never saw '{text}'");

    public bool Until(Func<bool> condition, float seconds = 15)
    {
        float end = Time.realtimeSinceStartup + seconds;
        while (!condition())
        {
            if (Time.realtimeSinceStartup > end) return false;
            Host.Frame();
        }
        return true;
    }

    // Types one line, then lets the game run until the line's wait is over and a few frames have passed.
    public void Do(string line)
    {
        Host.Input.Execute(line);
        while (Host.Input.Busy) Host.Frame();
        for (int i = 0; i < 5; i++) Host.Frame();
    }

    public void Run(float seconds) => Host.Run(seconds);

    // Start-up up to the tutorial's first step (or the game systems for a profile that finished it).
    public TestGame Started()
    {
        WaitFor("[Title] Welcome");
        return this;
    }

    // The game's save, opened beside the running game.
    public SQLiteConnection Db() => new SQLiteConnection(Path.Combine(DataFolder, "Game.db"));

    // The bottle caps the save holds.
    public int SavedCaps()
    {
        using var db = Db();
        return db.Table<DB_User>().First().SoftCurrency;
    }

    public int Errors() { lock (Lines) return Lines.Count(l => l.StartsWith("[Exception]")); }
}
