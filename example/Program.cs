using System.Globalization;
using UnityEngine;

/// <summary>
/// The start: does what the Unity player does. It loads "Scene Load", runs the frame loop for the
/// given seconds of game time (10 by default) or until the game quits, then closes the app the way
/// the OS does, so OnApplicationQuit saves.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        float seconds = 10f;
        if (args.Length > 0)
        {
            seconds = float.Parse(args[0], CultureInfo.InvariantCulture);
        }

        Scenes.Start();
        Player.Run(seconds);
        if (!Player.HasQuit)
        {
            Player.Quit();
        }
        return 0;
    }
}
