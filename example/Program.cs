// The start: plays the engine's part. Builds the scene named on the command line (Main by default), runs the
// player loop, and reads the player's actions from the console, one a line (see ConsoleInput).
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        string scene = "Main";
        string data = System.IO.Path.Combine(Environment.CurrentDirectory, "game-data");
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
            else scene = args[i];
        }
        var host = Host.Start(scene, data);
        var lines = new BlockingCollection<string>();
        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true };
        reader.Start();
        while (!Engine.QuitRequested)
        {
            if (host.Input.Busy) host.Frame();
            else if (lines.TryTake(out var line, 15)) host.Input.Execute(line);
            else if (lines.IsCompleted) Application.Quit();
            else host.Frame();
        }
        Console.WriteLine("Game over.");
        return 0;
    }
}
