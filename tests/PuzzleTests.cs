/*
 * Plays stored, daily, hard and tutorial puzzles through the puzzle menus, then checks the board,
 * the word list, the score, goals and saved progress. TapItem taps a menu item and lets a second
 * of play pass so the next screen is in place. ListItem picks a list's child by index. Board joins
 * every letter's text in letter order so two boards can be compared. Most tests get a word's cells
 * from TestGame.Find and pass them to TestGame.Drag as at[0] to at[3], with at[0], at[1] holding
 * the word's first letter.
 */
using UnityEngine;
using Xunit;

public class PuzzleTests
{
    static void TapItem(tk2dUIItem item)
    {
        // One second of play follows each tap, so the screen the tap opens is in place before the
        // next lookup or assert.
        item.Tap();
        Player.Run(1f);
    }

    static tk2dUIItem ListItem(Transform list, int index)
    {
        return list.GetChild(index).GetComponent<tk2dUIItem>();
    }

    static string Board()
    {
        string board = string.Empty;
        foreach (LetterBehavior letter in Globals.letterManager.letters)
        {
            // Unlike the custom tests' board, inactive letters are not masked here, so only the
            // letters' texts are compared.
            board += letter.textLetter.text;
        }
        return board;
    }

    [Fact]
    public void StoredPuzzleIsPlayedByDraggingItsWordsAndNextPlaysTheNextLevel()
    {
        TestGame.LaunchToMainMenu();
        int score = Globals.savegame.score;
        TestGame.Tap("ButtonPlay");
        Assert.Equal(MenuAdminBehavior.MenuType.Puzzles, TestGame.Menu);
        // Daily and hard first, then the free categories sorted by name; the rated and paid ones are missing.
        float rowHeight = -Globals.gameBehavior.storedCategories[0].itemBehavior.trans.localPosition.y / 2;
        // Category 0 sits two rows down and category 2 three rows down. For example, category 0 at
        // y -200 gives rowHeight 100, so category 2 must be at -300.
        Assert.Equal(-3 * rowHeight, Globals.gameBehavior.storedCategories[2].itemBehavior.trans.localPosition.y);
        Assert.Equal("20% done", Globals.gameBehavior.storedCategories[0].itemBehavior.textCompletion.text);
        // Categories 8 and 9 get no menu item at all.
        Assert.Null(Globals.gameBehavior.storedCategories[8].itemBehavior);
        Assert.Null(Globals.gameBehavior.storedCategories[9].itemBehavior);

        TapItem(Globals.gameBehavior.storedCategories[2].itemBehavior.uiItem);
        Assert.Equal(MenuAdminBehavior.MenuType.Category, TestGame.Menu);
        // Category 2 lists five levels, and none has a best time yet.
        Assert.Equal(5, Globals.menuCategory.transContents.childCount);
        Assert.Equal("Best: --:--", ListItem(Globals.menuCategory.transContents, 0).GetComponent<LevelItemBehavior>().textTime.text);
        TapItem(ListItem(Globals.menuCategory.transContents, 0));
        Assert.Equal(MenuAdminBehavior.MenuType.Gameplay, TestGame.Menu);
        // An empty slot 9 means this stored puzzle has nine words, which are then dragged in slot
        // order.
        Assert.Equal(string.Empty, TestGame.WordSlot(9).text);

        // Five seconds pass before solving, so the saved level time is at least 5.
        Player.Run(5f);
        for (int i = 0; i < 9; i++)
        {
            int[] at = TestGame.Find(TestGame.WordSlot(i).text);
            // Each drag must light the highlighter with the same index as the slot whose word was
            // found.
            TestGame.Drag(at[0], at[1], at[2], at[3]);
            Assert.True(Globals.gameBehavior.wordHighlighters[i].gameObject.activeSelf);
        }
        Assert.True(Globals.gameBehavior.isPuzzleStateFinished);
        Assert.True(Globals.menuGameplay.goFinishedWindow.activeSelf);
        // Found-word slots fade: their alpha drops below 1.
        Assert.True(TestGame.WordSlot(0).color.a < 1f);
        Assert.True(Globals.savegame.SetLevelAsCompleted("PZ COLORS", 0, true));
        Assert.True(Globals.savegame.storedLevelTimes.GetTime(2, 0) >= 5);
        Assert.Equal(score + 1, Globals.savegame.score);
        Assert.Equal(2, Globals.goalBehavior.GetGoal("WIN 5 STORED").progress);
        Player.Run(4f);
        Assert.Equal("Best time: --:--", Globals.menuGameplay.textFinishedBestTime.text);

        TestGame.Tap("ButtonFinishedPuzzleNext");
        // Next moves on to the following level of the same category, level 1.
        Assert.Equal(1, Globals.gameBehavior.currentPuzzleLevelId);
        Assert.False(Globals.gameBehavior.isPuzzleStateFinished);
        Assert.False(Globals.menuGameplay.goFinishedWindow.activeSelf);
    }

    [Fact]
    public void PacksWithTheSameNameEachGetAButton()
    {
        TestGame.LaunchToMainMenu();
        // Category 1 is given category 0's ID, and the menu must still build a separate button for
        // each.
        Globals.gameBehavior.storedCategories[1].categoryID = Globals.gameBehavior.storedCategories[0].categoryID;
        TestGame.Tap("ButtonPlay");
        Assert.Equal(10, Globals.menuPuzzles.transScrollContent.childCount);
        Assert.NotNull(Globals.gameBehavior.storedCategories[1].itemBehavior);
        // 1.5 times category 0's y puts category 1 one row further down: -2 rows becomes -3 rows.
        Assert.Equal(1.5f * Globals.gameBehavior.storedCategories[0].itemBehavior.trans.localPosition.y, Globals.gameBehavior.storedCategories[1].itemBehavior.trans.localPosition.y);
    }

    [Fact]
    public void AStoredLevelIsTheSamePuzzleEveryTime()
    {
        TestGame.LaunchToMainMenu();
        // Stored level (4, 3) gives the same board each time it is started, while level (4, 2)
        // gives a different one.
        Globals.gameBehavior.StartNewStoredGame(4, 3);
        string first = Board();
        Globals.gameBehavior.StartNewStoredGame(4, 2);
        Assert.NotEqual(first, Board());
        Globals.gameBehavior.StartNewStoredGame(4, 3);
        Assert.Equal(first, Board());
    }

    [Fact]
    public void SelectionFollowsStraightLinesOnlyWhileThePuzzleIsOpen()
    {
        TestGame.LaunchToMainMenu();
        TestGame.Tap("ButtonPlay");
        TapItem(Globals.gameBehavior.storedCategories[0].itemBehavior.uiItem);
        TapItem(ListItem(Globals.menuCategory.transContents, 1));
        int[] at = TestGame.Find(TestGame.WordSlot(0).text);

        // A letter off the eight lines from the start doesn't extend the selection.
        Input.PointerDown(Globals.letterManager.letters[at[0], at[1]].gameObject);
        Player.Step();
        // (+1, +2) from the start is a knight's move, off all eight straight lines, and % 11 wraps
        // it back inside a board the test takes as 11 letters across.
        Input.PointerEnter(Globals.letterManager.letters[(at[0] + 1) % 11, (at[1] + 2) % 11].gameObject);
        Player.Step();
        // Only the first letter stays selected.
        Assert.Equal(TestGame.WordSlot(0).text.Substring(0, 1), Globals.gameBehavior.textSelectedWord.text);
        Input.PointerUp();
        Player.Step();
        // Releasing the pointer clears the selected-word text.
        Assert.Equal(string.Empty, Globals.gameBehavior.textSelectedWord.text);

        // An open message box blocks selection, so this drag finds nothing until OK closes the
        // box.
        Globals.messageBoxBehavior.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, "x", string.Empty);
        TestGame.Drag(at[2], at[3], at[0], at[1]);
        Assert.False(Globals.gameBehavior.wordHighlighters[0].gameObject.activeSelf);
        TestGame.Tap("ButtonOK");

        // Dragging from the word's last letter back to its first letter also counts as finding it.
        TestGame.Drag(at[2], at[3], at[0], at[1]);
        Assert.True(Globals.gameBehavior.wordHighlighters[0].gameObject.activeSelf);

        // After the puzzle is solved, pressing a letter neither changes the selected text nor
        // shows the highlight.
        TestGame.Tap("ButtonSolve");
        string selected = Globals.gameBehavior.textSelectedWord.text;
        Input.PointerDown(Globals.letterManager.letters[at[0], at[1]].gameObject);
        Player.Step();
        Assert.Equal(selected, Globals.gameBehavior.textSelectedWord.text);
        Assert.False(Globals.gameBehavior.highlightImage.gameObject.activeSelf);
    }

    [Fact]
    public void DailyPuzzleCountsTheStreakAndClearsItsNewTag()
    {
        TestGame.LaunchToMainMenu();
        TestGame.Tap("ButtonPlay");
        CategoryItemBehavior daily = Globals.menuPuzzles.itemDailyPuzzle;
        // The daily item's completion text stands as its new tag until the daily is solved.
        Assert.True(daily.textCompletion.gameObject.activeSelf);
        int score = Globals.savegame.score;

        TapItem(daily.uiItem);
        Assert.True(Globals.gameBehavior.isDailyPuzzle);
        TestGame.SolveByDragging();
        Assert.Equal(score + 1, Globals.savegame.score);
        // A first daily solve starts the streak at 1, moves the daily goal, and records the level
        // id as the last daily completed.
        Assert.Equal(1, Globals.dailyManager.streak);
        Assert.Equal(1, Globals.goalBehavior.GetGoal("COMPLETE 3 DAILY PUZZLES ROW").progress);
        Assert.Equal(Globals.gameBehavior.currentPuzzleLevelId, Globals.savegame.lastDailyPuzzleCompleted);

        TestGame.Tap("ButtonFinishedPuzzleNext");
        // Next after a daily returns to the puzzle list rather than opening another level.
        Assert.Equal(MenuAdminBehavior.MenuType.Puzzles, TestGame.Menu);
        Assert.False(daily.textCompletion.gameObject.activeSelf);

        // The same daily again gives no second star, only the third win's goal reward.
        TapItem(daily.uiItem);
        TestGame.Tap("ButtonSolve");
        Assert.Equal(score + 1 + Globals.goalBehavior.GetGoal("WIN 3 PUZZLES").starReward, Globals.savegame.score);
    }

    [Fact]
    public void HardPuzzleWithHiddenWordsGivesBothStars()
    {
        TestGame.LaunchToMainMenu();
        TestGame.Tap("ButtonPlay");
        // Item 1 of the puzzle list is the hard-puzzle entry, which opens nine hard packs.
        TapItem(ListItem(Globals.menuPuzzles.transScrollContent, 1));
        Assert.Equal(MenuAdminBehavior.MenuType.HardPuzzles, TestGame.Menu);
        Assert.Equal(9, Globals.menuHardPuzzles.transScrollContent.childCount);
        // The show-words toggle is turned off before entering, so the hard level's words start
        // hidden.
        TestGame.Tap("ButtonToggleShowWords");
        Assert.False(Globals.savegame.showAnswerWordsHard);

        TapItem(ListItem(Globals.menuHardPuzzles.transScrollContent, 0));
        Assert.Equal(MenuAdminBehavior.MenuType.HardCategory, TestGame.Menu);
        // Each hard pack holds 100 levels.
        Assert.Equal(100, Globals.menuHardCategory.transContents.childCount);
        TapItem(ListItem(Globals.menuHardCategory.transContents, 0));
        Assert.True(Globals.gameBehavior.IsHardLevel());

        // The one-time tip, then 27 hidden words.
        Assert.True(Globals.messageBoxBehavior.isActive);
        TestGame.Tap("ButtonOK");
        Assert.True(Globals.savegame.hasShownHardLevelCategoryMessage);
        Assert.Matches("^\\?+$", TestGame.WordSlot(26).text);
        // 27 words overflow the visible list, so a scroll-right button shows. One tap scrolls the
        // list to its middle, 0.5.
        Assert.True(Globals.menuGameplay.goButtonScrollRight.activeSelf);
        TestGame.Tap("ButtonScrollRight");
        Player.Run(1f);
        Assert.Equal(0.5f, Globals.menuGameplay.scrollHelperWordlist.scrollArea.Value, 2);

        TestGame.Tap("ButtonHint");
        TestGame.Tap("ButtonConfirm");
        // The hint is counted and its revealed slot index is saved, and that slot then shows its
        // word.
        Assert.Equal(1, Globals.savegame.savedGameplay.hintsUsed);
        Assert.True(Globals.savegame.savedGameplay.revealedWord1 >= 0);
        Assert.DoesNotContain("?", TestGame.WordSlot(Globals.savegame.savedGameplay.revealedWord1).text);

        TestGame.SolveByDragging();
        Assert.True(Globals.gameBehavior.isPuzzleStateFinished);
        // The level is stored as completed for both values of the fourth argument, and the
        // hidden-words bonus shows.
        Assert.True(Globals.savegame.SetLevelAsCompleted("PZ HARDLEVELS", 0, true, false));
        Assert.True(Globals.savegame.SetLevelAsCompleted("PZ HARDLEVELS", 0, true, true));
        Assert.True(Globals.gameBehavior.goHiddenWordsFinishBonus.activeSelf);

        TestGame.Tap("ButtonMenu");
        TestGame.Tap("ButtonPlay");
        // One of 100 levels done reads 1% both on the puzzle list and on the pack's own item.
        Assert.Equal("1%", ListItem(Globals.menuPuzzles.transScrollContent, 1).GetComponent<CategoryItemBehavior>().textCompletion.text);
        TapItem(ListItem(Globals.menuPuzzles.transScrollContent, 1));
        Assert.Equal("1%", ListItem(Globals.menuHardPuzzles.transScrollContent, 0).GetComponent<CategoryItemBehavior>().textCompletion.text);
    }

    [Fact]
    public void AnUnfinishedPuzzleIsResumedOnTheNextStart()
    {
        TestGame.LaunchToMainMenu();
        TestGame.Tap("ButtonPlay");
        TapItem(Globals.gameBehavior.storedCategories[5].itemBehavior.uiItem);
        TapItem(ListItem(Globals.menuCategory.transContents, 2));
        // Twelve seconds pass before the two words are found, so the resumed timer must read at
        // least 12.
        Player.Run(12f);
        for (int i = 0; i < 2; i++)
        {
            int[] at = TestGame.Find(TestGame.WordSlot(i).text);
            TestGame.Drag(at[0], at[1], at[2], at[3]);
        }
        string board = Board();

        TestGame.Relaunch();
        Assert.Equal(MenuAdminBehavior.MenuType.Gameplay, TestGame.Menu);
        Assert.Equal(5, Globals.gameBehavior.currentPuzzleCategoryId);
        Assert.Equal(2, Globals.gameBehavior.currentPuzzleLevelId);
        Assert.Equal(board, Board());
        // Highlighter 1 on and highlighter 2 off show that exactly the two found words came back.
        Assert.True(Globals.gameBehavior.wordHighlighters[1].gameObject.activeSelf);
        Assert.False(Globals.gameBehavior.wordHighlighters[2].gameObject.activeSelf);
        Assert.True(Globals.menuGameplay.GetTimerSeconds() >= 12);
    }

    [Fact]
    public void TutorialStepsFollowTheFoundWords()
    {
        TestGame.NewUser();
        TestGame.Launch();
        Assert.True(Globals.gameBehavior.goTutorial.activeSelf);
        Assert.Equal("Welcome! Drag your finger across the letters to select the first word.", Globals.gameBehavior.textTutorial.text);
        for (int i = 0; i < 5; i++)
        {
            int[] at = TestGame.Find(TestGame.WordSlot(i).text);
            TestGame.Drag(at[0], at[1], at[2], at[3]);
        }
        // Five found words move the tutorial to step 6, which asks the player to tap a word.
        Assert.Equal(6, Globals.gameBehavior.showTutorial);
        Assert.Equal("Tap a word in the list to see its category.", Globals.gameBehavior.textTutorial.text);

        // Tapping the first word ends the tutorial and sets showTutorial back to 0.
        TestGame.Tap("ButtonWord1");
        Assert.False(Globals.gameBehavior.goTutorial.activeSelf);
        Assert.Equal(0, Globals.gameBehavior.showTutorial);
    }

    [Fact]
    public void TappingAWordShowsItsCategoryAndTenTapsLightItUp()
    {
        TestGame.LaunchToMainMenu();
        TestGame.Tap("ButtonPlay");
        TapItem(Globals.gameBehavior.storedCategories[6].itemBehavior.uiItem);
        TapItem(ListItem(Globals.menuCategory.transContents, 0));

        // ButtonWord2 is the second slot, index 1. Its bubble names the category and is gone again
        // after 4 seconds.
        TestGame.Tap("ButtonWord2");
        Assert.True(Globals.menuGameplay.transCategoryBubble.gameObject.activeSelf);
        Assert.Equal("Music", Globals.menuGameplay.textBubbleCategory.text);
        Player.Run(4f);
        Assert.False(Globals.menuGameplay.transCategoryBubble.gameObject.activeSelf);

        // The colour of the word's first letter is saved before the taps, so any change made by
        // the taps can be detected.
        int[] at = TestGame.Find(TestGame.WordSlot(1).text);
        Color normal = Globals.letterManager.letters[at[0], at[1]].textLetter.color;
        // Ten taps on the same word must change the colour of its first letter.
        for (int i = 0; i < 10; i++)
        {
            Scenes.Tap("ButtonWord2");
        }
        Assert.NotEqual(normal, Globals.letterManager.letters[at[0], at[1]].textLetter.color);
    }

    [Fact]
    public void ColorThemeButtonRecoloursTheBoard()
    {
        TestGame.LaunchToMainMenu();
        TestGame.Tap("ButtonPlay");
        TapItem(Globals.gameBehavior.storedCategories[0].itemBehavior.uiItem);
        TapItem(ListItem(Globals.menuCategory.transContents, 0));

        // One tap moves to theme 1 and saves it, and the background and the letters take that
        // theme's colours.
        TestGame.Tap("ButtonColorTheme");
        GameBehavior.ColorTheme theme = Globals.gameBehavior.colorThemes[1];
        Assert.Equal(1, Globals.savegame.optionsCurrentColorThemeId);
        Assert.Equal(theme.background, Globals.menuGameplay.spriteBackground.color);
        Assert.Equal(theme.letters, Globals.letterManager.letters[0, 0].textLetter.color);
    }
}
