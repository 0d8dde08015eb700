// The player: the host's part that Unity's player does on a device. It starts the intro, runs 60 frames a second in
// real time, shows the screen as text and takes the player's lines from standard input.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        // Where the save is kept
        string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        string dataPath = Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? Path.Combine(home, ".story-game");
        Directory.CreateDirectory(dataPath);
        Scenes.Start(dataPath);

        ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
        new Thread(() =>
        {
            string line;
            do
            {
                line = Console.ReadLine();
                lines.Enqueue(line);
            } while (line != null);
        }) { IsBackground = true }.Start();

        Screen screen = new Screen();
        Stopwatch clock = Stopwatch.StartNew();
        for (long frame = 1; ; frame++)
        {
            string typed;
            while (lines.TryDequeue(out typed))
            {
                if (typed == null || typed.Trim() == "quit")
                    return;
                screen.Handle(typed.Trim());
            }
            Engine.Frame();
            screen.Draw();
            long ahead = frame * 1000 / 60 - clock.ElapsedMilliseconds;
            if (ahead > 0)
                Thread.Sleep((int)ahead);
        }
    }
}
