// The start: does the Unity player's part. Loads a scene (default DataLoad), runs frames at real
// time and reads the keyboard from standard input: each line names KeyCodes pressed together
// ("Return", "D F"); "Name+" holds a key until "Name-".
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main(string[] args)
    {
        string scene = args.Length > 0 ? args[0] : "DataLoad";
        Game.Boot(Path.Combine(AppContext.BaseDirectory, "Data"));
        // addresses a run may point at this machine: the patch notes page, the record upload
        Game.patchUrl = Environment.GetEnvironmentVariable("PATCH_URL");
        GoogleSheetManager.uploadUrl = Environment.GetEnvironmentVariable("RECORD_UPLOAD_URL") ?? GoogleSheetManager.uploadUrl;
        SceneManager.LoadScene(scene);

        var lines = new BlockingCollection<string>();
        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true };
        reader.Start();

        bool quit = false;
        Application.quitRequested += () => quit = true;

        var clock = Stopwatch.StartNew();
        double last = 0;
        int waitFrames = 0;
        while (!quit)
        {
            if (waitFrames > 0)
                waitFrames--;
            else if (lines.TryTake(out var keys))
            {
                Game.PressKeys(keys);
                waitFrames = 2;
            }
            else if (lines.IsCompleted)
                break;

            double now = clock.Elapsed.TotalSeconds;
            PlayerLoop.RunFrame((float)Math.Min(now - last, 0.1));
            last = now;
            Thread.Sleep(15);
        }
        PlayerLoop.Quit();
        return 0;
    }
}
