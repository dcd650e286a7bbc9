/*
 * Options screen that copies the saved settings into its toggles and texts on each opening. Each
 * toggle press writes its value straight back to the save data. Changing the language needs one
 * yes/no confirmation per instance; after that, the arrow buttons switch languages directly, and
 * each switch refreshes the color-theme name in the new language. The reset action clears every
 * completion record after a confirmation, and leaving the menu saves all settings.
 */
using UnityEngine;

public class MenuOptions : MenuBaseBehavior
{
    public tk2dTextMesh textLanguage;
    public tk2dTextMesh textColorTheme;
    public tk2dUIToggleButton toggleShowTimer, toggleNotifications, toggleShowColorButton, toggleGameCenter;
    public tk2dUIToggleButton toggleFlashSelection;
    public ScrollHelperBehavior scrollHelper;
    public GameObject goGameCenter;
    public Transform transButtonReset;
    /// <summary>
    /// Becomes true after the first confirmed language change and is not reset, so later arrow
    /// presses skip the dialog.
    /// </summary>
    bool askedChangeLanguage;
    static System.Action<MessageBoxBehaviour.MSGBOX_RESULT> dg;

    void Awake()
    {
        // The Game Center object is switched on here only on the two Mac platform types.
        if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore || NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacSteam)
        {
            goGameCenter.SetActive(true);
        }
    }

    public override void OnBackButtonPressed()
    {
        if (Globals.messageBoxBehavior.isActive) return;
        // When options were opened from gameplay, back returns there instead of going to the main
        // menu.
        if (Globals.returnToGameplayOnClose)
        {
            Globals.menuAdminBehavior.DoReturnToGameplay();
            return;
        }
        Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.Options, MenuAdminBehavior.MenuType.Main, 0);
    }

    public override void OnMenuButtonPressed()
    {
        if (Globals.messageBoxBehavior.isActive) return;

    }

    public override void OnTransitionFromStart(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to)
    {
        // Saves when the transition away from this menu starts, so toggle changes are written on
        // every exit.
        Globals.saveManager.Save(true);
    }

    public override void OnTransitionToStart(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to)
    {
        Globals.menuAdminBehavior.ShowTopMenu();

        textLanguage.text = Globals.languageManager.GetLanguageNativeName(Globals.savegame.langId);
        // The theme name is looked up by the saved theme index, which the theme arrows keep within
        // the theme list.
        textColorTheme.text = Globals.textManager.GetText(Globals.gameBehavior.colorThemes[Globals.savegame.optionsCurrentColorThemeId].textID, string.Empty);

        toggleShowTimer.IsOn = Globals.savegame.optionsShowTimer;
        toggleNotifications.IsOn = Globals.savegame.optionsEnableNotifications;
        toggleGameCenter.IsOn = Globals.savegame.optionsGameCenter;
        toggleFlashSelection.IsOn = Globals.savegame.optionsEnableFlashSelection;


        scrollHelper.SetupMasksAndScrollbar(0.0f);
        scrollHelper.SetupContentLength(0.0f);
        scrollHelper.FadeInScrollbar(1.5f);
    }

    void OnScrollBarScrolling()
    {
        scrollHelper.FadeInScrollbar(2.0f);
    }

    void ButtonLanguagePrev()
    {
        if (!askedChangeLanguage)
        {
            // Both arrows open the same dialog, and a confirmed reply always moves to the next
            // language, even when the back arrow was pressed.
            Globals.messageBoxBehavior.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO, Globals.textManager.GetText("CHANGE LANGUAGE"), Globals.textManager.GetText("Yes"), Globals.textManager.GetText("No"), MessageBoxChangeLanguageReply);
        }
        else
        {
            PrevLanguage();
        }
    }

    void ButtonLanguageNext()
    {
        if (!askedChangeLanguage)
        {
            Globals.messageBoxBehavior.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO, Globals.textManager.GetText("CHANGE LANGUAGE"), Globals.textManager.GetText("Yes"), Globals.textManager.GetText("No"), MessageBoxChangeLanguageReply);
        }
        else
        {
            NextLanguage();
        }
    }

    void ButtonHelp()
    {
        // The help page opens only after the player confirms, and the click is logged as an
        // analytics event first.
        Globals.messageBoxBehavior.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO, Globals.textManager.GetText("ASK OPEN BROWSER"), string.Empty, string.Empty,
                    delegate(MessageBoxBehaviour.MSGBOX_RESULT res)
                    {
                        if (res == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
                        {
                            Globals.adminBehavior.AnalyticsLogEvent("Clicked Link", "Help");
                            Application.OpenURL("http://www.games.example/wordsearchepic/faq.php");
                        }
                    });
    }

    void ButtonGoals()
    {
        Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.Goals, 0.0f);
    }

    void ButtonCredits()
    {
        Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.Credits, 0.0f);
    }

    public void MessageBoxChangeLanguageReply(MessageBoxBehaviour.MSGBOX_RESULT result)
    {
        if (result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
        {
            // Set before switching, so later arrow presses change the language without asking.
            askedChangeLanguage = true;
            NextLanguage();
        }
    }

    void NextLanguage()
    {
        Globals.languageManager.SelectNextLanguage();
        textLanguage.text = Globals.languageManager.GetLanguageNativeName();
        // Commit pushes the new name to the text mesh; the theme name is then re-fetched in the
        // new language.
        textLanguage.Commit();
        UpdateDynamicFields();
    }

    void PrevLanguage()
    {
        Globals.languageManager.SelectPrevLanguage();
        textLanguage.text = Globals.languageManager.GetLanguageNativeName();
        textLanguage.Commit();
        UpdateDynamicFields();
    }

    void UpdateDynamicFields()
    {
        // Re-fetches the theme name so it shows in the newly selected language.
        textColorTheme.text = Globals.textManager.GetText(Globals.gameBehavior.colorThemes[Globals.savegame.optionsCurrentColorThemeId].textID, string.Empty);
    }

    public void ButtonToggleShowTimer()
    {
        Globals.savegame.optionsShowTimer = toggleShowTimer.IsOn;
        // The gameplay menu may not exist yet. When it does, its timer is shown or hidden at once.
        if (Globals.menuGameplay != null)
            Globals.menuGameplay.textTimer.gameObject.SetActive(Globals.savegame.optionsShowTimer);
    }

    public void ButtonToggleShowColorButton()
    {
    }

    public void ButtonToggleNotifications()
    {
        Globals.savegame.optionsEnableNotifications = toggleNotifications.IsOn;
    }

    public void ButtonToggleFlashSelection()
    {
        Globals.savegame.optionsEnableFlashSelection = toggleFlashSelection.IsOn;
    }

    public void ButtonToggleGameCenter()
    {
        Globals.savegame.optionsGameCenter = toggleGameCenter.IsOn;
    }

    void ButtonResetPuzzles()
    {
        // ResetPuzzles receives the player's answer from the dialog.
        Globals.messageBoxBehavior.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO, Globals.textManager.GetText("RESET PUZZLES DESC"), string.Empty, string.Empty, res => ResetPuzzles(res));
    }

    void ResetPuzzles(MessageBoxBehaviour.MSGBOX_RESULT res)
    {
        if (res == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
        {
            // Null or empty lists are skipped, and every completion flag of every category is set
            // to false in place.
            if (Globals.savegame.completedCategories != null && Globals.savegame.completedCategories.Count > 0)
            {
                for (int i = 0; i < Globals.savegame.completedCategories.Count; i++)
                {
                    if (Globals.savegame.completedCategories[i].levelsCompleted != null && Globals.savegame.completedCategories[i].levelsCompleted.Length > 0)
                    {
                        for (int j = 0; j < Globals.savegame.completedCategories[i].levelsCompleted.Length; j++)
                        {
                            Globals.savegame.completedCategories[i].levelsCompleted[j] = false;
                        }
                    }
                }
            }
            // The hard levels keep their two stars in separate bit sets, and both sets are
            // cleared.
            Globals.savegame.bsHardLevelsStar1.SetAllBits(false);
            Globals.savegame.bsHardLevelsStar2.SetAllBits(false);
            Globals.savegame.ResetCompletedLevels();
            // Saved at once, so the reset is stored even if the player stays on this menu.
            Globals.saveManager.Save(true);
        }
    }

    public void ButtonColorThemeNext()
    {
        Globals.savegame.optionsCurrentColorThemeId++;
        // Wraps past the last theme back to 0. With 4 themes, 3 + 1 becomes 0.
        if (Globals.savegame.optionsCurrentColorThemeId >= Globals.gameBehavior.colorThemes.Count) Globals.savegame.optionsCurrentColorThemeId = 0;

        textColorTheme.text = Globals.textManager.GetText(Globals.gameBehavior.colorThemes[Globals.savegame.optionsCurrentColorThemeId].textID, string.Empty);
        // The chosen theme becomes the current theme at once, not only when the menu closes.
        Globals.gameBehavior.currentColorTheme = Globals.gameBehavior.colorThemes[Globals.savegame.optionsCurrentColorThemeId];
    }

    public void ButtonColorThemePrev()
    {
        Globals.savegame.optionsCurrentColorThemeId--;
        // Wraps below 0 to the last theme. With 4 themes, 0 - 1 becomes 3.
        if (Globals.savegame.optionsCurrentColorThemeId < 0) Globals.savegame.optionsCurrentColorThemeId = Globals.gameBehavior.colorThemes.Count - 1;

        textColorTheme.text = Globals.textManager.GetText(Globals.gameBehavior.colorThemes[Globals.savegame.optionsCurrentColorThemeId].textID, string.Empty);
        Globals.gameBehavior.currentColorTheme = Globals.gameBehavior.colorThemes[Globals.savegame.optionsCurrentColorThemeId];
    }
}
