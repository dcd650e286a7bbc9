/*
 * Runs the gameplay screen of a letter-grid word puzzle: the on-screen timer, color themes, board
 * layout, word-list scrolling, category bubbles, hints and the finished-puzzle window. The menu
 * system calls the transition overrides in order: OnTransitionFromStart when leaving,
 * OnTransitionToStart on entry, then OnTransitionToEnd once the screen is shown. Entry applies the
 * theme and layout right away and defers button setup and letter recoloring to the end of the
 * frame. Update ticks the game timer and the bubble timer every frame and writes the clock into
 * textTimer. Most game state is read from and written to the shared Globals objects (gameBehavior,
 * savegame, menuAdminBehavior), so this class mostly routes button presses into them.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using DG.Tweening;
using Norvitia;
using UnityEngine;

public class MenuGameplay : MenuBaseBehavior
{
    /// <summary>
    /// Hint limit for a single level; ButtonHint, ShowHint, DelayedOnStart and
    /// ButtonFinishedPuzzleNext all compare savedGameplay.hintsUsed against it.
    /// </summary>
    public const int MAX_HINTS_PER_LEVEL = 2;

    public tk2dTextMesh textFinishedTime;
    public tk2dTextMesh textFinishedBestTime;

    public Transform transFinishedPuzzleHeading;
    public GameObject goFinishedWindow;
    public tk2dSlicedSprite imageStar;
    public tk2dSlicedSprite imageFlyingStar;

    public tk2dTextMesh textTimer;

    public Transform transStarFlying;

    public Transform transLetters;
    public PathologicalGames.SpawnPool poolLetters;
    public Transform prefabLetter;

    public tk2dSlicedSprite spriteBackground;
    public tk2dSlicedSprite spriteSelectedWordBackground;
    public tk2dSlicedSprite spritePuzzleWordsBackground;

    public Transform transCategoryBubble;
    public tk2dTextMesh textBubbleCategory;
    public tk2dSlicedSprite spriteBubbleBackground;

    public GameObject goHintButton;
    public GuiAnchor anchorColorThemeButton;
    public tk2dBaseSprite imageButtonHint;
    public tk2dBaseSprite imageButtonMenu;
    public tk2dBaseSprite imageButtonColorTheme;

    public ScrollHelperBehavior scrollHelperWordlist;
    public GameObject goButtonScrollLeft;
    public GameObject goButtonScrollRight;

    /// <summary>
    /// Slot 0 holds the index of the last clicked word and slot 1 how many times in a row it was
    /// clicked. Both start at 0, so a first click on word index 0 counts as its first click; -1 in
    /// slot 0 means no word is being counted.
    /// </summary>
    int[] clickedWordCount = new int[2];
    /// <summary>
    /// Controls how long the category bubble stays visible; its OnFinished callback hides the
    /// bubble.
    /// </summary>
    Norvitia.KTimer timerBubble = new Norvitia.KTimer();

    /// <summary>
    /// Timestamps for the 8-second guard on the finished-window buttons. Starting at DateTime(0)
    /// means the first press is always far enough in the past to pass.
    /// </summary>
    DateTime lastTimePressedNextButton = new DateTime(0);
    DateTime lastTimePressedCloseButton = new DateTime(0);

    /// <summary>
    /// Game clock for the current puzzle. SetTimer lets callers preload a saved time, which
    /// OnTransitionToEnd keeps because it starts the timer with resetTime false.
    /// </summary>
    Norvitia.KTimer timerGame = new Norvitia.KTimer();

    public void SetTimer(int seconds)
    {
        timerGame.SetSeconds(seconds);
    }

    public int GetTimerSeconds()
    {
        return timerGame.GetClockSeconds();
    }

    public void EndTimer()
    {
        timerGame.End();
    }

    /************************************************************************/

    int numBackExitTapped;
    /// <summary>
    /// Set while DoScrolling runs, so a second scroll press does nothing until the first animation
    /// ends.
    /// </summary>
    bool isWordlistScrolling = false;

    /// <summary>
    /// On the finished window, back closes the overlay and goes to the main menu. Otherwise two
    /// presses quit the app, and a reset is scheduled 5 seconds after each press. Example: presses
    /// at 0 s and 3 s quit. A press at 0 s is cleared at 5 s, so a press at 6 s counts as 1 again.
    /// </summary>
    public override void OnBackButtonPressed()
    {
        // While a message box is open, back is ignored.
        if (Globals.messageBoxBehavior.isActive == true)
        {
            return;
        }

        if (Globals.gameBehavior.isPuzzleStateFinished == true)
        {
            // Tears down every part of the finished overlay (fade sprite, earned stars, window)
            // before the transition, so none of it carries over into the main menu.
            Globals.gameBehavior.spriteFadeBackground.gameObject.SetActive(false);
            Globals.adminBehavior.StopShowingEarnedStars();
            Globals.menuGameplay.goFinishedWindow.SetActive(false);
            Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.Main);
            return;
        }

        Invoke("InvokeResetExitTaps", 5);

        numBackExitTapped++;
        if (numBackExitTapped >= 2)
        {
            Application.Quit();
        }
    }

    void InvokeResetExitTaps()
    {
        numBackExitTapped = 0;
    }

    public override void OnMenuButtonPressed()
    {
        if (Globals.messageBoxBehavior.isActive == true)
        {
            return;
        }
    }

    /// <summary>
    /// Runs when leaving gameplay. An unfinished puzzle is saved so it can be resumed. The bubble
    /// timer is stopped and the bubble hidden, so a pending OnFinished callback cannot fire after
    /// the screen is gone.
    /// </summary>
    public override void OnTransitionFromStart(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to)
    {
        // The tutorial flag is set on any exit from gameplay, so OnTransitionToEnd will not start
        // the tutorial again on a later visit.
        Globals.savegame.hasShownTutorial = true;

        if (Globals.gameBehavior.isPuzzleStateFinished == false)
        {
            Globals.gameBehavior.SavePuzzleGameplay();
            // Saving runs only for unfinished puzzles; a finished one has no gameplay state worth
            // restoring.
            Globals.saveManager.Save(true);
        }
        timerBubble.End();
        transCategoryBubble.gameObject.SetActive(false);
    }

    /// <summary>
    /// Pushes every color of currentColorTheme onto the timer, backgrounds, highlighters, the 27
    /// word-list labels and the buttons. The grid letters are recolored separately at the end of
    /// the frame.
    /// </summary>
    void UpdateColorTheme()
    {
        textTimer.color = Globals.gameBehavior.currentColorTheme.letters;

        spriteBackground.color = Globals.gameBehavior.currentColorTheme.background;

        spriteSelectedWordBackground.color = Globals.gameBehavior.currentColorTheme.selectedWordBackground;

        Globals.gameBehavior.textSelectedWord.color = Globals.gameBehavior.currentColorTheme.selectedWord;

        spritePuzzleWordsBackground.color = Globals.gameBehavior.currentColorTheme.wordList;
        Globals.gameBehavior.highlightImage.color = Globals.gameBehavior.currentColorTheme.highlighterSelected;
        // Word highlighters all get the same highlighter color; the active selection highlight set
        // just above uses highlighterSelected instead.
        for (int i = 0; i < Globals.gameBehavior.wordHighlighters.Length; i++)
        {
            Globals.gameBehavior.wordHighlighters[i].color = Globals.gameBehavior.currentColorTheme.highlighter;
        }
        Globals.gameBehavior.textPuzzleWord1.color = Globals.gameBehavior.currentColorTheme.wordListLetters;
        Globals.gameBehavior.textPuzzleWord2.color = Globals.gameBehavior.currentColorTheme.wordListLetters;
        Globals.gameBehavior.textPuzzleWord3.color = Globals.gameBehavior.currentColorTheme.wordListLetters;
        Globals.gameBehavior.textPuzzleWord4.color = Globals.gameBehavior.currentColorTheme.wordListLetters;
        Globals.gameBehavior.textPuzzleWord5.color = Globals.gameBehavior.currentColorTheme.wordListLetters;
        Globals.gameBehavior.textPuzzleWord6.color = Globals.gameBehavior.currentColorTheme.wordListLetters;
        Globals.gameBehavior.textPuzzleWord7.color = Globals.gameBehavior.currentColorTheme.wordListLetters;
        Globals.gameBehavior.textPuzzleWord8.color = Globals.gameBehavior.currentColorTheme.wordListLetters;
        Globals.gameBehavior.textPuzzleWord9.color = Globals.gameBehavior.currentColorTheme.wordListLetters;
        Globals.gameBehavior.textPuzzleWord10.color = Globals.gameBehavior.currentColorTheme.wordListLetters;
        Globals.gameBehavior.textPuzzleWord11.color = Globals.gameBehavior.currentColorTheme.wordListLetters;
        Globals.gameBehavior.textPuzzleWord12.color = Globals.gameBehavior.currentColorTheme.wordListLetters;
        Globals.gameBehavior.textPuzzleWord13.color = Globals.gameBehavior.currentColorTheme.wordListLetters;
        Globals.gameBehavior.textPuzzleWord14.color = Globals.gameBehavior.currentColorTheme.wordListLetters;
        Globals.gameBehavior.textPuzzleWord15.color = Globals.gameBehavior.currentColorTheme.wordListLetters;
        Globals.gameBehavior.textPuzzleWord16.color = Globals.gameBehavior.currentColorTheme.wordListLetters;
        Globals.gameBehavior.textPuzzleWord17.color = Globals.gameBehavior.currentColorTheme.wordListLetters;
        Globals.gameBehavior.textPuzzleWord18.color = Globals.gameBehavior.currentColorTheme.wordListLetters;
        Globals.gameBehavior.textPuzzleWord19.color = Globals.gameBehavior.currentColorTheme.wordListLetters;
        Globals.gameBehavior.textPuzzleWord20.color = Globals.gameBehavior.currentColorTheme.wordListLetters;
        Globals.gameBehavior.textPuzzleWord21.color = Globals.gameBehavior.currentColorTheme.wordListLetters;
        Globals.gameBehavior.textPuzzleWord22.color = Globals.gameBehavior.currentColorTheme.wordListLetters;
        Globals.gameBehavior.textPuzzleWord23.color = Globals.gameBehavior.currentColorTheme.wordListLetters;
        Globals.gameBehavior.textPuzzleWord24.color = Globals.gameBehavior.currentColorTheme.wordListLetters;
        Globals.gameBehavior.textPuzzleWord25.color = Globals.gameBehavior.currentColorTheme.wordListLetters;
        Globals.gameBehavior.textPuzzleWord26.color = Globals.gameBehavior.currentColorTheme.wordListLetters;
        Globals.gameBehavior.textPuzzleWord27.color = Globals.gameBehavior.currentColorTheme.wordListLetters;

        // Must follow the 27 label assignments, because those reset every label to wordListLetters
        // and would otherwise overwrite the gray of words already found.
        Globals.gameBehavior.GrayOutCompletedWords();

        imageButtonHint.color = Globals.gameBehavior.currentColorTheme.buttons;
        imageButtonMenu.color = Globals.gameBehavior.currentColorTheme.buttons;
        imageButtonColorTheme.color = Globals.gameBehavior.currentColorTheme.buttons;

        // Letter recoloring goes through DelayedCoroutine with EndOfFrame, so
        // DelayedColorizeLetters runs after the rest of this frame's work instead of inline.
        StartCoroutine(Globals.adminBehavior.DelayedCoroutine(() =>
        {
            DelayedColorizeLetters();
        }, AdminBehavior.DelayedActionType.EndOfFrame, 0f));
    }

    /// <summary>
    /// Entry setup that can run at once: flags that closing should return here, applies the theme,
    /// shows or hides the timer per the saved option, and lays out the board. Button and scroll
    /// setup waits for DelayedOnStart.
    /// </summary>
    public override void OnTransitionToStart(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to)
    {
        Globals.returnToGameplayOnClose = true;

        UpdateColorTheme();

        textTimer.gameObject.SetActive(Globals.savegame.optionsShowTimer);

        SetGameboardScaleAndPositions();

        StartCoroutine(Globals.adminBehavior.DelayedCoroutine(() =>
        {
            DelayedOnStart();
        }, AdminBehavior.DelayedActionType.EndOfFrame, 0f));
    }

    /// <summary>
    /// Deferred entry setup for the buttons and word-list scroller, based on the current game's
    /// mode and the saved options.
    /// </summary>
    void DelayedOnStart()
    {
        if (Globals.savegame.optionsEnableColorThemeButton == true)
        {
            // Custom games without visible answer words place the color-theme button at offset
            // -120; all other games use -45. Setup() re-applies the anchor after the offset
            // changes.
            if (Globals.gameBehavior.isCustomGame == true && Globals.gameBehavior.isShowingAnswerWords == false)
            {
                anchorColorThemeButton.anchorOffset.x = (-120);
            }
            else
            {
                anchorColorThemeButton.anchorOffset.x = (-45);
            }
            anchorColorThemeButton.Setup();

            anchorColorThemeButton.gameObject.SetActive(true);
        }
        else
        {
            anchorColorThemeButton.gameObject.SetActive(false);
        }

        // The hint button shows only when answer words are hidden and fewer than
        // MAX_HINTS_PER_LEVEL hints were used. With 2 hints used it stays hidden.
        if (Globals.gameBehavior.isShowingAnswerWords == false && Globals.savegame.savedGameplay.hintsUsed < MAX_HINTS_PER_LEVEL)
        {
            goHintButton.SetActive(true);
        }
        else
        {
            goHintButton.SetActive(false);
        }

        // Hard levels get the scroll arrows and a word list 1840 units long; other levels use 640
        // with no arrows. Value is reset to 0 so the list always opens at its start.
        if (Globals.gameBehavior.IsHardLevel() == true)
        {
            goButtonScrollLeft.SetActive(true);
            goButtonScrollRight.SetActive(true);
            scrollHelperWordlist.scrollArea.ContentLength = 1840;
        }
        else
        {
            goButtonScrollLeft.SetActive(false);
            goButtonScrollRight.SetActive(false);
            scrollHelperWordlist.scrollArea.ContentLength = 640;
        }
        scrollHelperWordlist.scrollArea.Value = 0;
    }

    /// <summary>
    /// Walks the letter grid, dimension 0 as columns and dimension 1 as rows, and paints every
    /// letter with the theme's letter color.
    /// </summary>
    void DelayedColorizeLetters()
    {
        for (int col = 0; col < Globals.letterManager.letters.GetLength(0); col++)
        {
            for (int row = 0; row < Globals.letterManager.letters.GetLength(1); row++)
            {
                Globals.letterManager.letters[col, row].textLetter.color = Globals.gameBehavior.currentColorTheme.letters;
            }
        }
    }

    /// <summary>
    /// Scales the letter grid to fit the height left after the banner and word list, then places it
    /// vertically. Example: ScreenWidth 640 equal to OriginalScreenWidth gives platformScale 1,
    /// banner 190 and list 138. A ScreenHeight of 960 then leaves 632, which is less than 640, so
    /// scaleToUse = 632 / 640 = 0.9875.
    /// </summary>
    public void SetGameboardScaleAndPositions()
    {
        float platformScale = (Globals.norvitiaPlatform.ScreenWidth / Globals.norvitiaPlatform.OriginalScreenWidth);

        float bannerHeight = 190 * platformScale;
        float wordListHeight = 138 * platformScale;        

        float scaleToUse = 1.0f;
        // Scaling only shrinks the grid: when the width already fits in the free height,
        // scaleToUse stays 1.
        if (Globals.norvitiaPlatform.ScreenWidth > Globals.norvitiaPlatform.ScreenHeight - bannerHeight - wordListHeight)
        {
            scaleToUse = (Globals.norvitiaPlatform.ScreenHeight - bannerHeight - wordListHeight) / Globals.norvitiaPlatform.ScreenWidth;            
        }        
        transLetters.localScale = Vector3.one * scaleToUse;

        // The 534 reference offset is scaled by extents height over original height. Screens
        // taller than the original then pull the board up by 0.0738 of the extra height. The
        // result is rounded and negated before it is applied.
        float posY = 534 / Globals.norvitiaPlatform.OriginalScreenHeight * Globals.norvitiaPlatform.ScreenExtentsHeight;
        if (Globals.norvitiaPlatform.ScreenExtentsHeight > Globals.norvitiaPlatform.OriginalScreenHeight)
        {
            posY -= (Globals.norvitiaPlatform.ScreenExtentsHeight - Globals.norvitiaPlatform.OriginalScreenHeight) * 0.0738f;
        }        
        transLetters.SetY(-Mathf.RoundToInt(posY));                
    }

    public override void OnTransitionToEnd(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to)
    {
        // A paused timer resumes where it stopped. Otherwise it counts up from the seconds already
        // set on it (0 for a new puzzle, the saved time for a resumed one).
        if (timerGame.state == Norvitia.KTimer.State.Paused)
        {            
            timerGame.UnPause();
        }
        else
        {
            timerGame.Start(resetTime: false);
        }

        // The tutorial starts one frame later, and only when it has not been shown and
        // showTutorial is non-zero. Otherwise, on a hard level, the tap tip is shown once until
        // the savegame flag records it. At most one of the two appears per entry.
        if (Globals.savegame.hasShownTutorial == false && Globals.gameBehavior.showTutorial > 0)
        {
            StartCoroutine(Globals.adminBehavior.DelayedCoroutine(() =>
            {
                Globals.gameBehavior.TutorialStart();
                
            }, AdminBehavior.DelayedActionType.OneFrame, 0f));
        }
        else if (Globals.gameBehavior.IsHardLevel() == true && Globals.savegame.hasShownHardLevelCategoryMessage == false)
        {
            Globals.gameBehavior.ShowHardLevelTapTip();
        }
    }

    /// <summary>
    /// Both timers advance here, so the bubble hides and the clock runs only while this behaviour
    /// is updating.
    /// </summary>
    void Update()
    {
        timerBubble.Update();
        timerGame.Update();

        var timeString = timerGame.GetClockString(padMinutes: true);
        // A null clock string leaves the label as it is, so the TIMER text is rebuilt only when a
        // new string comes back. The "#" in the localized text is replaced with the time.
        if (timeString != null)
        {
            textTimer.text = Globals.textManager.GetText("TIMER").Replace("#", timeString);
        }
    }

    /// <summary>
    /// ButtonWord1 through ButtonWord27 each pass their 0-based position in the word list to
    /// ClickedPuzzleWord.
    /// </summary>
    void ButtonWord1()
    {
        ClickedPuzzleWord(0);
    }

    void ButtonWord2()
    {
        ClickedPuzzleWord(1);
    }

    void ButtonWord3()
    {
        ClickedPuzzleWord(2);
    }

    void ButtonWord4()
    {
        ClickedPuzzleWord(3);
    }

    void ButtonWord5()
    {
        ClickedPuzzleWord(4);
    }

    void ButtonWord6()
    {
        ClickedPuzzleWord(5);
    }

    void ButtonWord7()
    {
        ClickedPuzzleWord(6);
    }

    void ButtonWord8()
    {
        ClickedPuzzleWord(7);
    }

    void ButtonWord9()
    {
        ClickedPuzzleWord(8);
    }

    void ButtonWord10()
    {
        ClickedPuzzleWord(9);
    }

    void ButtonWord11()
    {
        ClickedPuzzleWord(10);
    }

    void ButtonWord12()
    {
        ClickedPuzzleWord(11);
    }

    void ButtonWord13()
    {
        ClickedPuzzleWord(12);
    }

    void ButtonWord14()
    {
        ClickedPuzzleWord(13);
    }

    void ButtonWord15()
    {
        ClickedPuzzleWord(14);
    }

    void ButtonWord16()
    {
        ClickedPuzzleWord(15);
    }

    void ButtonWord17()
    {
        ClickedPuzzleWord(16);
    }

    void ButtonWord18()
    {
        ClickedPuzzleWord(17);
    }

    void ButtonWord19()
    {
        ClickedPuzzleWord(18);
    }

    void ButtonWord20()
    {
        ClickedPuzzleWord(19);
    }

    void ButtonWord21()
    {
        ClickedPuzzleWord(20);
    }

    void ButtonWord22()
    {
        ClickedPuzzleWord(21);
    }

    void ButtonWord23()
    {
        ClickedPuzzleWord(22);
    }

    void ButtonWord24()
    {
        ClickedPuzzleWord(23);
    }

    void ButtonWord25()
    {
        ClickedPuzzleWord(24);
    }

    void ButtonWord26()
    {
        ClickedPuzzleWord(25);
    }

    void ButtonWord27()
    {
        ClickedPuzzleWord(26);
    }

    /// <summary>
    /// Handles a tap on a word-list entry. It counts repeated taps, dismisses tutorial step 6, and
    /// shows a category bubble above the word for 4 timer units. The tap counter and tutorial check
    /// run before the finished and small-game exits, so they still react when no bubble is shown.
    /// </summary>
    void ClickedPuzzleWord(int index)
    {
        // Ten taps in a row on the same word call HighlightNotFoundWord. Example: taps on 4,4,4
        // give count 3, a tap on 7 restarts at 1, and the tenth tap in a row on 7 highlights it.
        // Slot 0 is then set to -1, so the next tap on 7 starts again at 1.
        if (clickedWordCount[0] == index)
        {
            clickedWordCount[1]++;
            if (clickedWordCount[1] == 10)
            {
                Globals.gameBehavior.HighlightNotFoundWord(index);

                clickedWordCount[0] = -1;
                clickedWordCount[1] = 0;
            }
        }
        else
        {
            clickedWordCount[0] = index;
            clickedWordCount[1] = 1;
        }

        if (Globals.gameBehavior.showTutorial == 6)
        {
            Globals.gameBehavior.TutorialHide();
            Globals.gameBehavior.showTutorial = 0;
        }

        if (Globals.gameBehavior.isPuzzleStateFinished == true)
        {
            return;
        }

        // Small games only use the first six entries, indices 0 to 5, so taps on the others show
        // no bubble.
        if (Globals.gameBehavior.isSmallGame && index > 5)
        {
            return;
        }

        // The bubble goes 50 units above the word's label and 2 in front of it. Horizontally,
        // indices repeat in blocks of nine: the first three move right 30, the next three stay
        // centered, the last three move left 30.
        switch (index)
        {
            case 0:
                transCategoryBubble.localPosition = Globals.gameBehavior.textPuzzleWord1.transform.localPosition;
                transCategoryBubble.localPosition += new Vector3(30, 50, -2);
                textBubbleCategory.text = Globals.gameBehavior.GetCategoryNameForPuzzleWord(Globals.gameBehavior.textPuzzleWord1);
                break;
            case 1:
                transCategoryBubble.localPosition = Globals.gameBehavior.textPuzzleWord2.transform.localPosition;
                transCategoryBubble.localPosition += new Vector3(30, 50, -2);
                textBubbleCategory.text = Globals.gameBehavior.GetCategoryNameForPuzzleWord(Globals.gameBehavior.textPuzzleWord2);
                break;
            case 2:
                transCategoryBubble.localPosition = Globals.gameBehavior.textPuzzleWord3.transform.localPosition;
                transCategoryBubble.localPosition += new Vector3(30, 50, -2);
                textBubbleCategory.text = Globals.gameBehavior.GetCategoryNameForPuzzleWord(Globals.gameBehavior.textPuzzleWord3);
                break;
            case 3:
                transCategoryBubble.localPosition = Globals.gameBehavior.textPuzzleWord4.transform.localPosition;
                transCategoryBubble.localPosition += new Vector3(0, 50, -2);
                textBubbleCategory.text = Globals.gameBehavior.GetCategoryNameForPuzzleWord(Globals.gameBehavior.textPuzzleWord4);
                break;
            case 4:
                transCategoryBubble.localPosition = Globals.gameBehavior.textPuzzleWord5.transform.localPosition;
                transCategoryBubble.localPosition += new Vector3(0, 50, -2);
                textBubbleCategory.text = Globals.gameBehavior.GetCategoryNameForPuzzleWord(Globals.gameBehavior.textPuzzleWord5);
                break;
            case 5:
                transCategoryBubble.localPosition = Globals.gameBehavior.textPuzzleWord6.transform.localPosition;
                transCategoryBubble.localPosition += new Vector3(0, 50, -2);
                textBubbleCategory.text = Globals.gameBehavior.GetCategoryNameForPuzzleWord(Globals.gameBehavior.textPuzzleWord6);
                break;
            case 6:
                transCategoryBubble.localPosition = Globals.gameBehavior.textPuzzleWord7.transform.localPosition;
                transCategoryBubble.localPosition += new Vector3(-30, 50, -2);
                textBubbleCategory.text = Globals.gameBehavior.GetCategoryNameForPuzzleWord(Globals.gameBehavior.textPuzzleWord7);
                break;
            case 7:
                transCategoryBubble.localPosition = Globals.gameBehavior.textPuzzleWord8.transform.localPosition;
                transCategoryBubble.localPosition += new Vector3(-30, 50, -2);
                textBubbleCategory.text = Globals.gameBehavior.GetCategoryNameForPuzzleWord(Globals.gameBehavior.textPuzzleWord8);
                break;
            case 8:
                transCategoryBubble.localPosition = Globals.gameBehavior.textPuzzleWord9.transform.localPosition;
                transCategoryBubble.localPosition += new Vector3(-30, 50, -2);
                textBubbleCategory.text = Globals.gameBehavior.GetCategoryNameForPuzzleWord(Globals.gameBehavior.textPuzzleWord9);
                break;
            case 9:
                transCategoryBubble.localPosition = Globals.gameBehavior.textPuzzleWord10.transform.localPosition;
                transCategoryBubble.localPosition += new Vector3(30, 50, -2);
                textBubbleCategory.text = Globals.gameBehavior.GetCategoryNameForPuzzleWord(Globals.gameBehavior.textPuzzleWord10);
                break;
            case 10:
                transCategoryBubble.localPosition = Globals.gameBehavior.textPuzzleWord11.transform.localPosition;
                transCategoryBubble.localPosition += new Vector3(30, 50, -2);
                textBubbleCategory.text = Globals.gameBehavior.GetCategoryNameForPuzzleWord(Globals.gameBehavior.textPuzzleWord11);
                break;
            case 11:
                transCategoryBubble.localPosition = Globals.gameBehavior.textPuzzleWord12.transform.localPosition;
                transCategoryBubble.localPosition += new Vector3(30, 50, -2);
                textBubbleCategory.text = Globals.gameBehavior.GetCategoryNameForPuzzleWord(Globals.gameBehavior.textPuzzleWord12);
                break;
            case 12:
                transCategoryBubble.localPosition = Globals.gameBehavior.textPuzzleWord13.transform.localPosition;
                transCategoryBubble.localPosition += new Vector3(0, 50, -2);
                textBubbleCategory.text = Globals.gameBehavior.GetCategoryNameForPuzzleWord(Globals.gameBehavior.textPuzzleWord13);
                break;
            case 13:
                transCategoryBubble.localPosition = Globals.gameBehavior.textPuzzleWord14.transform.localPosition;
                transCategoryBubble.localPosition += new Vector3(0, 50, -2);
                textBubbleCategory.text = Globals.gameBehavior.GetCategoryNameForPuzzleWord(Globals.gameBehavior.textPuzzleWord14);
                break;
            case 14:
                transCategoryBubble.localPosition = Globals.gameBehavior.textPuzzleWord15.transform.localPosition;
                transCategoryBubble.localPosition += new Vector3(0, 50, -2);
                textBubbleCategory.text = Globals.gameBehavior.GetCategoryNameForPuzzleWord(Globals.gameBehavior.textPuzzleWord15);
                break;
            case 15:
                transCategoryBubble.localPosition = Globals.gameBehavior.textPuzzleWord16.transform.localPosition;
                transCategoryBubble.localPosition += new Vector3(-30, 50, -2);
                textBubbleCategory.text = Globals.gameBehavior.GetCategoryNameForPuzzleWord(Globals.gameBehavior.textPuzzleWord16);
                break;
            case 16:
                transCategoryBubble.localPosition = Globals.gameBehavior.textPuzzleWord17.transform.localPosition;
                transCategoryBubble.localPosition += new Vector3(-30, 50, -2);
                textBubbleCategory.text = Globals.gameBehavior.GetCategoryNameForPuzzleWord(Globals.gameBehavior.textPuzzleWord17);
                break;
            case 17:
                transCategoryBubble.localPosition = Globals.gameBehavior.textPuzzleWord18.transform.localPosition;
                transCategoryBubble.localPosition += new Vector3(-30, 50, -2);
                textBubbleCategory.text = Globals.gameBehavior.GetCategoryNameForPuzzleWord(Globals.gameBehavior.textPuzzleWord18);
                break;
            case 18:
                transCategoryBubble.localPosition = Globals.gameBehavior.textPuzzleWord19.transform.localPosition;
                transCategoryBubble.localPosition += new Vector3(30, 50, -2);
                textBubbleCategory.text = Globals.gameBehavior.GetCategoryNameForPuzzleWord(Globals.gameBehavior.textPuzzleWord19);
                break;
            case 19:
                transCategoryBubble.localPosition = Globals.gameBehavior.textPuzzleWord20.transform.localPosition;
                transCategoryBubble.localPosition += new Vector3(30, 50, -2);
                textBubbleCategory.text = Globals.gameBehavior.GetCategoryNameForPuzzleWord(Globals.gameBehavior.textPuzzleWord20);
                break;
            case 20:
                transCategoryBubble.localPosition = Globals.gameBehavior.textPuzzleWord21.transform.localPosition;
                transCategoryBubble.localPosition += new Vector3(30, 50, -2);
                textBubbleCategory.text = Globals.gameBehavior.GetCategoryNameForPuzzleWord(Globals.gameBehavior.textPuzzleWord21);
                break;
            case 21:
                transCategoryBubble.localPosition = Globals.gameBehavior.textPuzzleWord22.transform.localPosition;
                transCategoryBubble.localPosition += new Vector3(0, 50, -2);
                textBubbleCategory.text = Globals.gameBehavior.GetCategoryNameForPuzzleWord(Globals.gameBehavior.textPuzzleWord22);
                break;
            case 22:
                transCategoryBubble.localPosition = Globals.gameBehavior.textPuzzleWord23.transform.localPosition;
                transCategoryBubble.localPosition += new Vector3(0, 50, -2);
                textBubbleCategory.text = Globals.gameBehavior.GetCategoryNameForPuzzleWord(Globals.gameBehavior.textPuzzleWord23);
                break;
            case 23:
                transCategoryBubble.localPosition = Globals.gameBehavior.textPuzzleWord24.transform.localPosition;
                transCategoryBubble.localPosition += new Vector3(0, 50, -2);
                textBubbleCategory.text = Globals.gameBehavior.GetCategoryNameForPuzzleWord(Globals.gameBehavior.textPuzzleWord24);
                break;
            case 24:
                transCategoryBubble.localPosition = Globals.gameBehavior.textPuzzleWord25.transform.localPosition;
                transCategoryBubble.localPosition += new Vector3(-30, 50, -2);
                textBubbleCategory.text = Globals.gameBehavior.GetCategoryNameForPuzzleWord(Globals.gameBehavior.textPuzzleWord25);
                break;
            case 25:
                transCategoryBubble.localPosition = Globals.gameBehavior.textPuzzleWord26.transform.localPosition;
                transCategoryBubble.localPosition += new Vector3(-30, 50, -2);
                textBubbleCategory.text = Globals.gameBehavior.GetCategoryNameForPuzzleWord(Globals.gameBehavior.textPuzzleWord26);
                break;
            case 26:
                transCategoryBubble.localPosition = Globals.gameBehavior.textPuzzleWord27.transform.localPosition;
                transCategoryBubble.localPosition += new Vector3(-30, 50, -2);
                textBubbleCategory.text = Globals.gameBehavior.GetCategoryNameForPuzzleWord(Globals.gameBehavior.textPuzzleWord27);
                break;
        }

        // The bubble background is as wide as the estimated text width plus 30, and its height is
        // unchanged.
        spriteBubbleBackground.dimensions = new Vector2(textBubbleCategory.GetEstimatedMeshBoundsForString(textBubbleCategory.text).size.x + 30f, spriteBubbleBackground.dimensions.y);

        transCategoryBubble.gameObject.SetActive(true);

        // Outside hard levels, a bubble that would cross the screen edge is pushed inward.
        // Example: half-width extents 320 and bubble x 290 leave 30 units. A 100-wide bubble needs
        // 50, so it moves left by 20 to x 270, putting its edge at 320.
        if (Globals.gameBehavior.IsHardLevel() == false)
        {
            float distanceFromEdge = Globals.norvitiaPlatform.ScreenExtentsWidth / 2f;
            distanceFromEdge -= Mathf.Abs(transCategoryBubble.localPosition.x);

            if (distanceFromEdge < spriteBubbleBackground.dimensions.x / 2)
            {
                if (transCategoryBubble.localPosition.x > 0)
                {
                    transCategoryBubble.localPosition -= new Vector3(spriteBubbleBackground.dimensions.x / 2 - distanceFromEdge, 0, 0);
                }
                else
                {
                    transCategoryBubble.localPosition += new Vector3(spriteBubbleBackground.dimensions.x / 2 - distanceFromEdge, 0, 0);
                }
            }
        }

        // Any bubble already running is ended first, so each tap restarts the full display time
        // instead of keeping the older countdown.
        if (timerBubble.state == KTimer.State.Active)
        {
            timerBubble.End();            
        }                
        timerBubble.Start(4);        
        // The callback is assigned again on every tap; it only hides the bubble.
        timerBubble.OnFinished = () =>
        {
            transCategoryBubble.gameObject.SetActive(false);            
        };        
    }

    /// <summary>
    /// Scrolls the word list forward by half of the scroll range; ButtonScrollLeft uses -0.5.
    /// </summary>
    void ButtonScrollRight()
    {
        StartCoroutine(DoScrolling(0.5f));
    }

    /// <summary>
    /// Eases the scroll area toward Value + distance over about one second of frame time.
    /// </summary>
    IEnumerator DoScrolling(float distance)
    {
        // Presses during a running scroll are dropped rather than queued, so overlapping
        // coroutines never write Value at the same time.
        if (isWordlistScrolling == true)
        {
            yield break;
        }
        isWordlistScrolling = true;

        // Example: starting at Value 0.2 with distance 0.5 gives destination 0.7. At 60 fps the
        // first frame keeps time ≈ 0.983, so distance becomes ≈ 0.49 and Value ≈ 0.21. The product
        // keeps shrinking until time runs out after one second, with the list at the destination.
        float destination = scrollHelperWordlist.scrollArea.Value + distance;
        float time = 1.0f;
        while (time > 0)
        {
            time -= Time.deltaTime;
            distance = distance * time;
            scrollHelperWordlist.scrollArea.Value = destination - distance;
            yield return null;
        }

        isWordlistScrolling = false;
    }

    void ButtonScrollLeft()
    {
        StartCoroutine(DoScrolling(-0.5f));
    }

    void ButtonBack()
    {
        OnBackButtonPressed();
    }

    public void ButtonSolve()
    {
        Globals.gameBehavior.SolvePuzzle();
    }    

    /// <summary>
    /// Moves to the next color theme and wraps to the first after the last. Example: with 3 themes,
    /// id 2 becomes 3, which resets to 0. The id is stored in the savegame before the theme is
    /// applied.
    /// </summary>
    public void ButtonColorTheme()
    {
        Globals.savegame.optionsCurrentColorThemeId++;
        if (Globals.savegame.optionsCurrentColorThemeId >= Globals.gameBehavior.colorThemes.Count)
        {
            Globals.savegame.optionsCurrentColorThemeId = 0;
        }
        Globals.gameBehavior.currentColorTheme = Globals.gameBehavior.colorThemes[Globals.savegame.optionsCurrentColorThemeId];
        UpdateColorTheme();
    }

    /// <summary>
    /// Switches the top menu to the main one and shows it over gameplay; ButtonMenu switches it too
    /// but then transitions from Gameplay to Main.
    /// </summary>
    public void ButtonHome()
    {
        Globals.menuAdminBehavior.SwitchTopMenu(Globals.menuAdminBehavior.topMenuMain);
        Globals.menuAdminBehavior.ShowTopMenu();
    }

    public void ButtonMenu()
    {
        Globals.menuAdminBehavior.SwitchTopMenu(Globals.menuAdminBehavior.topMenuMain);
        Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.Gameplay, MenuAdminBehavior.MenuType.Main);
    }

    public void ButtonClose()
    {
        Globals.menuAdminBehavior.HideTopMenu();
    }

    /// <summary>
    /// Hides the top menu before GeneratePuzzles runs.
    /// </summary>
    public void ButtonGenerate()
    {
        Globals.menuAdminBehavior.HideTopMenu();

        Globals.gameBehavior.GeneratePuzzles();
    }

    /// <summary>
    /// Clears the return-to-gameplay flag so closing the top menu no longer returns here, then
    /// starts the finish animation.
    /// </summary>
    public void DoFinishAnimation(string previousBestTime)
    {
        Globals.returnToGameplayOnClose = false;
        StartCoroutine(PlayFinishAnimations(previousBestTime));
    }

    /// <summary>
    /// Timeline of the finished-puzzle window. Texts start transparent. At 0.5 s the heading
    /// appears and flips through x -1 back to 1 by about 1.41 s. The best time fades in at 1.61 s,
    /// your time at 2.31 s, and the star at 2.81 s. An optional bonus object follows 0.7 s later,
    /// then a possible tip after a further 0.1 s.
    /// </summary>
    IEnumerator PlayFinishAnimations(string previousBestTime)
    {        
        transFinishedPuzzleHeading.gameObject.SetActive(false);
        imageFlyingStar.color = new Color(1, 1, 1, 0);
        textFinishedTime.color = kTools.RGBA(255, 255, 255, 0);
        textFinishedBestTime.color = kTools.RGBA(255, 255, 255, 0);

        // The full clock string is requested (onlyReturnUpdates false, no milliseconds), so the
        // final time is available even if the clock has not changed since Update last ran.
        var theTime = timerGame.GetClockString(onlyReturnUpdates: false, includeMilliseconds: false);
        if (theTime != null)
        {
            textFinishedTime.text = Globals.textManager.GetText("YOUR TIME").Replace("#", theTime);
        }

        // Daily puzzles always show "--:--" as the best time; other games insert previousBestTime.
        if (Globals.gameBehavior.isDailyPuzzle == true)
        {
            textFinishedBestTime.text = Globals.textManager.GetText("BEST TIME").Replace("#", "--:--");
        }
        else
        {
            textFinishedBestTime.text = Globals.textManager.GetText("BEST TIME").Replace("#", previousBestTime);
        }

        // If the formatted best-time text fails IsValidString, it falls back to the "--:--" form.
        if (kTools.IsValidString(textFinishedBestTime.text) == false)
        {
            textFinishedBestTime.text = Globals.textManager.GetText("BEST TIME").Replace("#", "--:--");
        }

        yield return new WaitForSeconds(0.5f);

        transFinishedPuzzleHeading.gameObject.SetActive(true);
        transFinishedPuzzleHeading.DOScale(new Vector3(-1, 1, 1), 0.4f).SetEase(Ease.OutSine);
        yield return new WaitForSeconds(0.41f);
        transFinishedPuzzleHeading.DOScale(new Vector3(1, 1, 1), 0.5f).SetEase(Ease.OutSine);

        yield return new WaitForSeconds(0.7f);
        textFinishedBestTime.DOColor(kTools.RGBA(255, 255, 255, 255), 0.5f);

        yield return new WaitForSeconds(0.7f);
        textFinishedTime.DOColor(kTools.RGBA(255, 255, 255, 255), 0.5f);

        var normal = Globals.goalBehavior.GetGoal("WIN 5 STORED");
        var custom = Globals.goalBehavior.GetGoal("WIN 3 CUSTOM");

        yield return new WaitForSeconds(0.5f);
        // The star starts at 1.8 times its size and fades in while shrinking to 1 with an InExpo
        // ease, so most of the shrink happens near the end of the 0.7 s.
        transStarFlying.localScale = Vector3.one * 1.8f;
        imageFlyingStar.DOColor(new Color(1, 1, 1, 1), 0.5f);
        transStarFlying.DOScale(1, 0.7f).SetEase(Ease.InExpo);

        // The bonus object appears for custom games with hidden answer words, and for hard levels
        // when the savegame option to show answer words on hard levels is off.
        if ((Globals.gameBehavior.isCustomGame == true && Globals.gameBehavior.isShowingAnswerWords == false) ||
            (Globals.gameBehavior.IsHardLevel() == true && Globals.savegame.showAnswerWordsHard == false))
        {
            yield return new WaitForSeconds(0.7f);
            Globals.gameBehavior.goHiddenWordsFinishBonus.SetActive(true);
        }

        yield return new WaitForSeconds(0.1f);
        // The custom-game tip is shown only when both goals exist, the custom goal has no
        // progress, and the stored-win goal's progress is exactly 30 or 60.
        if (normal != null && custom != null)
        {
            if (custom.progress == 0)
            {
                if (normal.progress == 30 || normal.progress == 60)
                {
                    Globals.messageBoxBehavior.Show(
                    MessageBoxBehaviour.MSGBOX_TYPE.OK,
                    Globals.textManager.GetText("TIP TRY CUSTOM"),
                    string.Empty);
                }
            }
        }
    }

    /// <summary>
    /// Advances from the finished window, ignoring presses within 8 seconds of the last accepted
    /// one. Custom games start a new custom game in place. Daily puzzles return to the puzzle list.
    /// Stored levels move to the next level, or to the list after the last level.
    /// </summary>
    public void ButtonFinishedPuzzleNext()
    {
        if ((DateTime.Now - lastTimePressedNextButton) < new TimeSpan(0, 0, 8))
        {
            return;
        }
        lastTimePressedNextButton = DateTime.Now;

        Globals.adminBehavior.StopShowingEarnedStars();
        Globals.gameBehavior.HideFinishedWindow();

        if (Globals.gameBehavior.isCustomGame == true)
        {
            if (NorvitiaAdSystem.Instance != null)
            {
                NorvitiaAdSystem.Instance.HideBannerAd();
            }

            Globals.gameBehavior.StartNewCustomGame();

            Globals.menuAdminBehavior.HideTopMenu();

            Globals.returnToGameplayOnClose = true;

            // The timer is restarted with resetTime true, so the new game counts from zero instead
            // of the previous puzzle's time.
            timerGame.Start(resetTime: true);
        }
        else if (Globals.gameBehavior.isDailyPuzzle == true)
        {
            Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.Puzzles);
        }
        else
        {
            bool startNextLevel = false;
            if (Globals.gameBehavior.IsHardLevel() == true)
            {
                // Hard levels advance while the id is below 899, so finishing level 899 returns to
                // the puzzle list.
                startNextLevel = Globals.gameBehavior.currentPuzzleLevelId < 899;
            }
            else
            {
                // Stored categories advance while the id is below the category's last index.
                // Example: with 20 levels, ids 0 to 18 go to the next level and id 19 returns to
                // the puzzle list.
                startNextLevel = (Globals.gameBehavior.currentPuzzleLevelId <
                    Globals.gameBehavior.storedCategories[Globals.gameBehavior.currentPuzzleCategoryId].levels.Count - 1);
            }

            if (startNextLevel == true)
            {
                if (NorvitiaAdSystem.Instance != null)
                {
                    NorvitiaAdSystem.Instance.HideBannerAd();
                }

                Globals.gameBehavior.currentPuzzleLevelId++;
                Globals.gameBehavior.StartNewStoredGame(Globals.gameBehavior.currentPuzzleCategoryId, Globals.gameBehavior.currentPuzzleLevelId);                

                timerGame.Start(resetTime: true);

                // The word list is scrolled back to its start for the new level, matching what
                // DelayedOnStart does on entry.
                scrollHelperWordlist.scrollArea.Value = 0;
            }
            else
            {
                Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.Puzzles);
            }
        }
        
        // Runs after whichever branch was taken, so the hint button reflects the savedGameplay
        // hint count at that point.
        if (Globals.gameBehavior.isShowingAnswerWords == false && Globals.savegame.savedGameplay.hintsUsed < MAX_HINTS_PER_LEVEL)
        {
            goHintButton.SetActive(true);
        }
        else
        {
            goHintButton.SetActive(false);
        }
    }

    /// <summary>
    /// Asks for confirmation before spending a hint; finished puzzles and used-up hints do nothing.
    /// The question replaces "#" with the hints left. Example: with 1 used it shows 1.
    /// </summary>
    public void ButtonHint()
    {
        if (Globals.gameBehavior.isPuzzleStateFinished == true)
        {
            return;
        }

        if (Globals.savegame.savedGameplay.hintsUsed >= MAX_HINTS_PER_LEVEL)
        {
            return;
        }

        Globals.messageBoxBehavior.Show(
        MessageBoxBehaviour.MSGBOX_TYPE.YES_NO, Globals.textManager.GetText("ASK HINT").Replace("#",
            (MAX_HINTS_PER_LEVEL - Globals.savegame.savedGameplay.hintsUsed).ToString()),
        Globals.textManager.GetText("YES"),
        Globals.textManager.GetText("NO"),
        (result) =>
        {
            // Only a CONFIRM result spends a hint; any other result leaves the count unchanged.
            if (result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
            {
                ShowHint();
            }
        },
        () =>
        {
            // The second callback only hides the message box.
            Globals.messageBoxBehavior.Hide();
        });
    }

    /// <summary>
    /// Reveals one word and then counts the hint. When the count reaches MAX_HINTS_PER_LEVEL the
    /// button is hidden, so ButtonHint cannot be reached again from it.
    /// </summary>
    void ShowHint()
    {
        Globals.gameBehavior.RevealRandomWord();

        Globals.savegame.savedGameplay.hintsUsed++;
        if (Globals.savegame.savedGameplay.hintsUsed >= MAX_HINTS_PER_LEVEL)
        {
            goHintButton.SetActive(false);
        }
    }

    /// <summary>
    /// Closes the finished window and stays on the board, with its own 8-second guard kept
    /// separately from the Next button. Stars and banner ad are hidden, and the selected-word text
    /// is cleared.
    /// </summary>
    public void ButtonFinish_Menu()
    {
        if ((DateTime.Now - lastTimePressedCloseButton) < new TimeSpan(0, 0, 8))
        {
            return;
        }
        lastTimePressedCloseButton = DateTime.Now;

        Globals.adminBehavior.StopShowingEarnedStars();

        if (NorvitiaAdSystem.Instance != null)
        {
            NorvitiaAdSystem.Instance.HideBannerAd();
        }
        Globals.gameBehavior.HideFinishedWindow();
        Globals.gameBehavior.textSelectedWord.text = string.Empty;
    }
}
