/*
 * Drives the Custom screen end to end with TestGame taps and Player time steps, then checks
 * gameplay and savegame state. SetUpCustom opens the screen and sets the ticked categories, the
 * size and hidden words. Rows, Board, Slots and SavedWords turn the live scene and the saved
 * custom game into plain lists and strings that the assertions compare. Board, Slots and
 * SavedWords read a game that is already running, so they only mean something after
 * Custom/ButtonPlay or Generate. Every test starts from LaunchToMainMenu.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Norvitia;
using Xunit;

public class CustomTests
{
    /// <summary>
    /// The Custom screen's category rows, in list order.
    /// </summary>
    static List<tk2dUIToggleButton> Rows()
    {
        // Inactive children are skipped, so a row's index here is its position among the visible
        // rows, which is the index SetUpCustom's selected values refer to.
        List<tk2dUIToggleButton> rows = new List<tk2dUIToggleButton>();
        Transform content = Globals.menuCustom.transScrollContent;
        for (int i = 0; i < content.childCount; i++)
        {
            if (content.GetChild(i).gameObject.activeSelf)
            {
                rows.Add(content.GetChild(i).GetComponent<tk2dUIToggleButton>());
            }
        }
        return rows;
    }

    /// <summary>
    /// Opens the Custom screen from the main menu and sets it up for a game with hidden words:
    /// the size, and only the rows given ticked (all left as they are when none are given).
    /// </summary>
    static void SetUpCustom(bool small, params int[] selected)
    {
        TestGame.Tap("MenuButtonCustom");
        List<tk2dUIToggleButton> rows = Rows();
        // The Length check makes an empty selection leave every row as it was saved. Otherwise a
        // row is tapped only when its state differs from whether its index is listed. For example,
        // with selected {0, 1} and rows 0 off, 1 on, 2 on, rows 0 and 2 are tapped.
        for (int i = 0; i < rows.Count && selected.Length > 0; i++)
        {
            if (rows[i].IsOn != selected.Contains(i))
            {
                rows[i].GetComponent<tk2dUIItem>().Tap();
                // One frame passes after each tap before the next row's IsOn is read.
                Player.Step();
            }
        }
        // customGameSize 0 counts as small here, and ButtonSize is tapped once only when the saved
        // size disagrees with the size asked for.
        if (small != (Globals.savegame.customGameSize == 0))
        {
            TestGame.Tap("ButtonSize");
        }
        // Hidden words are only ever switched on, never off, so every game set up through this
        // helper hides its words.
        if (!Globals.menuCustom.toggleHideWords.IsOn)
        {
            TestGame.Tap("ButtonToggleHideWords");
        }
    }

    static string Board()
    {
        // Inactive letters, which lie outside a small board, become '.', so two boards compare
        // equal only if both their size and their letters match.
        string board = string.Empty;
        foreach (LetterBehavior letter in Globals.letterManager.letters)
        {
            board += letter.gameObject.activeSelf ? letter.textLetter.text : ".";
        }
        return board;
    }

    static List<string> Slots()
    {
        List<string> slots = new List<string>();
        // All 27 word slots are read. Slots past the puzzle's word count are expected to hold
        // empty strings.
        for (int i = 0; i < 27; i++)
        {
            slots.Add(TestGame.WordSlot(i).text);
        }
        return slots;
    }

    /// <summary>
    /// The words of the running custom game with their directions (0 right, 1 down, 2-3 the other
    /// forward ones, 4-7 backwards), as the game saves them.
    /// </summary>
    static List<string[]> SavedWords()
    {
        // The first two '|' fields are skipped. Each remaining field is one word split on spaces,
        // so w[0] is the word and w[4] is its direction.
        return Globals.savegame.savedGameplay.savedCustomGame.Split('|').Skip(2).Select(w => w.Split(' ')).ToList();
    }

    [Fact]
    public void CustomGameFromTheCustomScreenIsSmallHiddenAndWon()
    {
        TestGame.LaunchToMainMenu();
        // Rows 0 and 1 are ticked, so the six words must come from storedCategories 0 and 1, which
        // the answer check after solving uses as its pool.
        SetUpCustom(true, 0, 1);
        Assert.Equal(MenuAdminBehavior.MenuType.Custom, TestGame.Menu);
        Assert.Equal(8, Rows().Count);
        TestGame.Tap("Custom/ButtonPlay");

        Assert.Equal(MenuAdminBehavior.MenuType.Gameplay, TestGame.Menu);
        foreach (LetterBehavior letter in Globals.letterManager.letters)
        {
            // A small board keeps only letters with both grid coordinates under 8 active. For
            // example, gridX 8 with gridY 0 must be hidden.
            Assert.Equal(letter.gridX < 8 && letter.gridY < 8, letter.gameObject.activeSelf);
        }
        List<string> slots = Slots();
        // The six slots hold 3 to 8 question marks each, a range that fits an 8-letter row, and
        // the other 21 slots are empty.
        Assert.All(slots.Take(6), s => Assert.Matches("^\\?{3,8}$", s));
        Assert.All(slots.Skip(6), s => Assert.Equal(string.Empty, s));

        Assert.True(Globals.menuGameplay.goHintButton.activeSelf);
        TestGame.Tap("ButtonHint");
        TestGame.Tap("ButtonConfirm");
        // One confirmed hint turns exactly one of the six slots into its word.
        Assert.Single(Slots().Take(6), s => !s.Contains("?"));

        int score = Globals.savegame.score;
        // Three seconds pass before solving, so the small best time is at least 3 while the
        // normal-size best time stays 0.
        Player.Run(3f);
        TestGame.SolveByDragging();
        Assert.True(Globals.gameBehavior.isPuzzleStateFinished);
        List<string> words = Globals.gameBehavior.storedCategories[0].words.Concat(Globals.gameBehavior.storedCategories[1].words).ToList();
        Assert.All(Slots().Take(6), s => Assert.Contains(s, words));
        Assert.True(Globals.savegame.bestTimeCustomSmall >= 3);
        Assert.Equal(0, Globals.savegame.bestTimeCustomNormal);
        Assert.Equal(score + 1, Globals.savegame.score);
        Assert.Equal(1, Globals.goalBehavior.GetGoal("WIN 3 CUSTOM").progress);
        Assert.Equal(1, Globals.goalBehavior.GetGoal("WIN 3 INVISIBLE").progress);
        Assert.True(Globals.gameBehavior.goHiddenWordsFinishBonus.activeSelf);
    }

    [Fact]
    public void NextAfterAFinishedCustomGameStartsAnotherOne()
    {
        TestGame.LaunchToMainMenu();
        // Passing false picks the normal size, and with no rows given the category ticks stay as
        // saved.
        SetUpCustom(false);
        TestGame.Tap("Custom/ButtonPlay");
        TestGame.SolveByDragging();
        string finished = Board();

        TestGame.Tap("ButtonFinishedPuzzleNext");
        Assert.False(Globals.gameBehavior.isPuzzleStateFinished);
        Assert.False(Globals.menuGameplay.goFinishedWindow.activeSelf);
        Assert.True(Globals.gameBehavior.isCustomGame);
        Assert.NotEqual(finished, Board());
        // Nine slots still hidden shows that the next puzzle is a fresh normal-size hidden game,
        // not the solved one.
        Assert.All(Slots().Take(9), s => Assert.Contains("?", s));
        Player.Run(3f);
        // The timer restarted with the new puzzle: 3 seconds of play must read between 3 and 4.
        Assert.InRange(Globals.menuGameplay.GetTimerSeconds(), 3, 4);
    }

    [Fact]
    public void GenerateFromTheGameplayTopMenuStartsANewCustomPuzzle()
    {
        TestGame.LaunchToMainMenu();
        SetUpCustom(false);
        TestGame.Tap("Custom/ButtonPlay");
        string first = Board();
        for (int i = 0; i < 2; i++)
        {
            TestGame.Tap("ButtonHint");
            TestGame.Tap("ButtonConfirm");
        }
        // Two hints use up the hint button for this puzzle, so Generate has to bring it back.
        Assert.False(Globals.menuGameplay.goHintButton.activeSelf);
        Player.Run(5f);

        TestGame.Tap("ButtonOpenTopMenu");
        TestGame.Tap("ButtonGenerate");
        Assert.Equal(MenuAdminBehavior.MenuType.Gameplay, TestGame.Menu);
        Assert.NotEqual(first, Board());
        Assert.All(Slots().Take(9), s => Assert.Matches("^\\?+$", s));
        Assert.True(Globals.menuGameplay.goHintButton.activeSelf);
        // Five seconds had passed on the old puzzle, so a reading of 0 to 1 shows the timer was
        // reset.
        Assert.InRange(Globals.menuGameplay.GetTimerSeconds(), 0, 1);
    }

    [Fact]
    public void CustomGameResumesWithItsBoardAndFoundWords()
    {
        TestGame.LaunchToMainMenu();
        SetUpCustom(false);
        TestGame.Tap("Custom/ButtonPlay");
        foreach (string word in TestGame.AllWords())
        {
            int[] at = TestGame.Find(word);
            // Dragging stops once two slots show their words. An empty slot also counts as not
            // found, because normal games leave the slots past nine blank.
            if (at != null && Slots().Count(s => !s.Contains("?") && s != string.Empty) < 2)
            {
                TestGame.Drag(at[0], at[1], at[2], at[3]);
            }
        }
        string board = Board();
        List<string> slots = Slots();
        Assert.Equal(2, slots.Count(s => !s.Contains("?") && s != string.Empty));

        // The relaunch must restore the same custom board and the same two revealed slots rather
        // than start a new game.
        TestGame.Relaunch();
        Assert.Equal(MenuAdminBehavior.MenuType.Gameplay, TestGame.Menu);
        Assert.True(Globals.gameBehavior.isCustomGame);
        Assert.Equal(board, Board());
        Assert.Equal(slots, Slots());
    }

    [Fact]
    public void RecentlyUsedWordsAreAvoidedWhileEnoughOthersRemain()
    {
        TestGame.LaunchToMainMenu();
        SetUpCustom(true, 0, 5);
        List<string> pool = Globals.gameBehavior.storedCategories[0].words.Concat(Globals.gameBehavior.storedCategories[5].words).ToList();
        Queue<string> used = Globals.savegame.usedCustomWords;
        // 258 placeholder words fill the queue ahead of the recent ones. With the 42 recent words
        // that makes 300 before the game adds its 6.
        for (int i = 0; i < 258; i++)
        {
            used.Enqueue("OLD" + i);
        }
        // 18 unused words are three puzzles' worth, so the 42 used ones must not come up.
        List<string> recent = pool.Skip(18).ToList();
        recent.ForEach(used.Enqueue);
        TestGame.Tap("Custom/ButtonPlay");
        List<string> words = SavedWords().Select(w => w[0]).ToList();
        Assert.Equal(6, words.Count);
        Assert.Empty(words.Intersect(recent));
        // Worked count: 258 + 42 + 6 = 306 words, cut to NumStoredCustomWords by dropping the
        // oldest. Because the 6 new words are exactly what remains after skipping 294, that limit
        // is 300, OLD0 to OLD5 are gone and OLD6 is at the head.
        Assert.Equal(Savegame.NumStoredCustomWords, used.Count);
        Assert.Equal(words, used.Skip(294));
        Assert.Equal("OLD6", used.Peek());

        // With every word used they are all played again.
        pool.ForEach(used.Enqueue);
        TestGame.Tap("ButtonOpenTopMenu");
        TestGame.Tap("ButtonGenerate");
        Assert.Equal(6, SavedWords().Count);
        // Every pool word now sits in the recent queue, yet six words are still chosen from the
        // pool rather than none.
        Assert.All(SavedWords(), w => Assert.Contains(w[0], pool));
    }

    [Fact]
    public void DifficultySetsTheDirectionsWordsRun()
    {
        TestGame.LaunchToMainMenu();
        TestGame.Tap("MenuButtonCustom");
        // Two taps must leave customGameDifficulty at 0, which is asserted before playing.
        TestGame.Tap("ButtonDifficulty");
        TestGame.Tap("ButtonDifficulty");
        Assert.Equal(0, Globals.savegame.customGameDifficulty);
        TestGame.Tap("Custom/ButtonPlay");
        List<string> directions = new List<string>();
        for (int i = 0; i < 5; i++)
        {
            // Five puzzles are sampled: the one ButtonPlay started and four generated ones. The
            // last Generate is never read.
            directions.AddRange(SavedWords().Select(w => w[4]));
            TestGame.Tap("ButtonOpenTopMenu");
            TestGame.Tap("ButtonGenerate");
        }
        // Both "0" (right) and "1" (down) must appear and nothing else, so difficulty 0 places
        // words only in these two directions.
        Assert.Equal(new[] { "0", "1" }, directions.Distinct().OrderBy(d => d));
    }
}
