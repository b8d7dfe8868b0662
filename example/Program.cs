using System;
using UnityEngine;

/// <summary>
/// The start: does what Unity does when the game opens (runs the [RuntimeInitializeOnLoadMethod] methods through
/// the engine stand-in's Boot), then runs frames, printing what the game logs.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        float seconds = args.Length > 0 && float.TryParse(args[0], out var s) ? s : 1f;
        EngineLoop.Boot();
        EngineLoop.Run(seconds);
        Console.WriteLine("Ran " + Time.frameCount + " frames, " + Time.time.ToString("0.00") + " s of game time.");
    }
}
