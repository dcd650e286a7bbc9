using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the game the way a user does: launched from the start's scene builders, on a PlayerPrefs
/// file of the test's own, with taps on buttons and drags across letters.
/// </summary>
static class TestGame
{
    public static StringWriter log;

    /// <summary>
    /// A new user: an empty PlayerPrefs file and no feed.
    /// </summary>
    public static void NewUser()
    {
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N") + ".json"));
        Environment.SetEnvironmentVariable("UNITY_WWW_ROOT", null);
    }

    /// <summary>
    /// The network comes up: a web folder of the test's own, empty until the test writes to it.
    /// </summary>
    public static string GoOnline()
    {
        string root = Path.Combine(Path.GetTempPath(), "game-web-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(root);
        Environment.SetEnvironmentVariable("UNITY_WWW_ROOT", root);
        return root;
    }

    /// <summary>
    /// Starts the game as the start does (a build for the given platform) and lets it boot; the log
    /// of this launch is kept.
    /// </summary>
    public static void Launch(NorvitiaPlatform.PlatformType platform = NorvitiaPlatform.PlatformType.GooglePlay)
    {
        log = new StringWriter();
        Console.SetOut(log);
        Scenes.Start();
        NorvitiaPlatform.platformType = platform;
        Player.Run(2f);
    }

    /// <summary>
    /// A new user's first launch, with the tutorial puzzle solved and left for the main menu.
    /// </summary>
    public static void LaunchToMainMenu()
    {
        NewUser();
        Launch();
        Tap("ButtonSolve");
        Tap("ButtonMenu");
    }

    public static MenuAdminBehavior.MenuType Menu
    {
        get { return Globals.menuAdminBehavior.currentMenu; }
    }

    /// <summary>
    /// The OS closes the app, then it is started again.
    /// </summary>
    public static void Relaunch()
    {
        Player.Quit();
        Launch();
    }

    public static void Tap(string method)
    {
        Scenes.Tap(method);
        Player.Run(0.5f);
    }

    public static void Key(KeyCode key)
    {
        Input.PressKey(key);
        Player.Run(0.5f);
    }

    /// <summary>
    /// Drags from one letter to another and lets go.
    /// </summary>
    public static void Drag(int fromX, int fromY, int toX, int toY)
    {
        Input.PointerDown(Globals.letterManager.letters[fromX, fromY].gameObject);
        Player.Step();
        Input.PointerEnter(Globals.letterManager.letters[toX, toY].gameObject);
        Player.Step();
        Input.PointerUp();
        Player.Step();
    }

    static readonly int[,] directions = { { 1, 0 }, { 0, 1 }, { 1, 1 }, { 1, -1 }, { -1, 0 }, { 0, -1 }, { -1, -1 }, { -1, 1 } };

    /// <summary>
    /// Where a word lies on the visible board, as a user finds it by looking: start and end letter,
    /// or null.
    /// </summary>
    public static int[] Find(string word)
    {
        LetterBehavior[,] letters = Globals.letterManager.letters;
        for (int x = 0; x < 11; x++)
        {
            for (int y = 0; y < 11; y++)
            {
                for (int d = 0; d < 8; d++)
                {
                    int endX = x + directions[d, 0] * (word.Length - 1);
                    int endY = y + directions[d, 1] * (word.Length - 1);
                    if (endX < 0 || endX > 10 || endY < 0 || endY > 10)
                    {
                        continue;
                    }
                    int i = 0;
                    while (i < word.Length)
                    {
                        LetterBehavior letter = letters[x + directions[d, 0] * i, y + directions[d, 1] * i];
                        if (!letter.gameObject.activeSelf || letter.textLetter.text != word[i].ToString())
                        {
                            break;
                        }
                        i++;
                    }
                    if (i == word.Length)
                    {
                        return new int[] { x, y, endX, endY };
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Every word of the game's word lists, longest first, for finding hidden words on the board.
    /// </summary>
    public static List<string> AllWords()
    {
        List<string> words = new List<string>();
        foreach (string line in Globals.norvitiaPlatform.ReadTextFile("puzzles").Split('\n'))
        {
            string word = line.Trim();
            if (word.Length >= 3 && !word.StartsWith("[") && char.IsLetter(word[0]) && !words.Contains(word))
            {
                words.Add(word);
            }
        }
        words.Sort((a, b) => b.Length.CompareTo(a.Length));
        return words;
    }

    /// <summary>
    /// Finds and drags words until the puzzle is finished.
    /// </summary>
    public static void SolveByDragging()
    {
        foreach (string word in AllWords())
        {
            if (Globals.gameBehavior.isPuzzleStateFinished)
            {
                break;
            }
            int[] at = Find(word);
            if (at != null)
            {
                Drag(at[0], at[1], at[2], at[3]);
            }
        }
        Player.Run(4f);
    }

    /// <summary>
    /// The word list slot, the text on its button.
    /// </summary>
    public static tk2dTextMesh WordSlot(int index)
    {
        return Scenes.buttons["ButtonWord" + (index + 1)].GetComponent<tk2dTextMesh>();
    }
}
