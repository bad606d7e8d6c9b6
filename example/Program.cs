using System;
using UnityEngine;

/// <summary>
/// Starts the game in its menu, then reads a player's commands, one a line, until quit.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Game game = new Game();
        Console.Write(game.Screen());
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            Console.Write(game.Run(line));
        // Unity writes PlayerPrefs when the app quits.
        PlayerPrefs.Save();
    }
}
