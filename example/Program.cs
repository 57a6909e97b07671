// The start: plays the engine's part for the game's scripts and reads a player's commands from
// standard input, one a line (README lists them).
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Host host = new Host(true);
        BlockingCollection<string> lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            for (string line = Console.ReadLine(); line != null; line = Console.ReadLine())
            {
                lines.Add(line);
            }
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();
        while (!Engine.quitRequested && !lines.IsCompleted)
        {
            if (!lines.TryTake(out string line))
            {
                host.Frame();
            }
            else if (!host.Execute(line))
            {
                break;
            }
        }
    }
}
