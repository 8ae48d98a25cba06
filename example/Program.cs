using System;
using UnityEngine;

/// <summary>
/// Starts the game from its first scene and answers typed commands until the input ends or the
/// game quits. Arguments are inspector settings such as CheatMode=true.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        var host = new Host(args);
        string line;
        while (!Engine.Quit && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + host.Do(line));
        }
    }
}
