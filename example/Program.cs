// The host: loads level 0 and plays it in the terminal, about 60 frames a second.
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Engine.Load(0, Level.Build);
        var clock = Stopwatch.StartNew();
        double last = 0, shown = 0;
        string line = null;
        while (true)
        {
            KeyCode key;
            // Every key waiting in the console is read; only keys whose ConsoleKey name is also a
            // KeyCode name reach the engine.
            while (Console.KeyAvailable)
                if (Enum.TryParse(Console.ReadKey(true).Key.ToString(), out key))
                    Engine.Press(key);
            double now = clock.Elapsed.TotalSeconds;
            Engine.Step((float)(now - last));
            last = now;
            // The screen line is rebuilt at most every 0.2 seconds and printed only when it has
            // changed.
            if (now - shown > 0.2)
            {
                shown = now;
                string screen = Level.Screen();
                if (screen != line)
                    Console.WriteLine(line = screen);
            }
            Thread.Sleep(15);
        }
    }
}
