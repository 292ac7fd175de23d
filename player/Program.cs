using System;
using UnityEngine;

/// <summary>
/// The start: builds the scene, then runs one typed command a line until quit or end of input.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        GamePlayer player = GamePlayer.Start(args);
        string line;
        while (!PlayerLoop.QuitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            player.Run(line);
        }
        return 0;
    }
}
