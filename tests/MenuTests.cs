/*
 * Checks the main menu and its screens by tapping buttons through TestGame, then asserting the
 * menu type, savegame flags, the shared log text and the store and ad state. Several tests
 * relaunch partway through to see what persists. The purchase tests use
 * UnityPurchasing.MarkPaidForTest and the UNITY_WWW_ROOT variable to switch between the unpaid,
 * paid, online and offline cases.
 */
using Prime31;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class MenuTests
{
    [Fact]
    public void FirstLaunchPlaysTheTutorialAndALaterLaunchOpensTheMainMenu()
    {
        TestGame.NewUser();
        TestGame.Launch();
        Assert.Equal(MenuAdminBehavior.MenuType.Gameplay, TestGame.Menu);
        // A new user lands in gameplay on category 0 with the tutorial flag set, not on the main
        // menu.
        Assert.Equal(0, Globals.gameBehavior.currentPuzzleCategoryId);
        Assert.True(Globals.gameBehavior.showTutorial > 0);
        Assert.Contains("NorvitiaPlatform", TestGame.log.ToString());
        // Three notifications are scheduled on the first launch. After the relaunch notification 1
        // has been cancelled, yet the count is three again.
        Assert.Equal(3, EtceteraAndroid.scheduledNotifications.Count);
        Assert.Equal(1, Globals.savegame.daysPlayed);

        // The tutorial puzzle is solved and left before relaunching, and the relaunch then opens
        // the main menu without raising daysPlayed.
        TestGame.Tap("ButtonSolve");
        TestGame.Tap("ButtonMenu");
        TestGame.Relaunch();
        Assert.Equal(MenuAdminBehavior.MenuType.Main, TestGame.Menu);
        Assert.Equal(1, Globals.savegame.daysPlayed);
        // The platform line is logged on the first launch only.
        Assert.DoesNotContain("NorvitiaPlatform", TestGame.log.ToString());
        Assert.Contains("notification 1 cancelled", TestGame.log.ToString());
        Assert.Equal(3, EtceteraAndroid.scheduledNotifications.Count);
    }

    [Fact]
    public void LanguageChangeAsksOnceAndRelabelsTheGame()
    {
        TestGame.LaunchToMainMenu();
        TestGame.Tap("MenuButtonOptions");
        // The heading is looked up in the localized-text list by its text ID, so its text follows
        // the current language.
        tk2dTextMesh heading = TextManager.ListLocalizeText.Find(t => t.TextID == "OPTIONS").GetComponent<tk2dTextMesh>();
        Assert.Equal("Options", heading.text);

        // The first language change asks for confirmation and moves langId to 2. The next change,
        // from 2, goes back to 1 with no box.
        TestGame.Tap("ButtonLanguageNext");
        Assert.True(Globals.messageBoxBehavior.isActive);
        TestGame.Tap("ButtonConfirm");
        Assert.Equal(2, Globals.savegame.langId);
        Assert.Equal("Norsk", Globals.menuOptions.textLanguage.text);
        Assert.NotEqual("Options", heading.text);

        TestGame.Tap("ButtonLanguageNext");
        Assert.False(Globals.messageBoxBehavior.isActive);
        Assert.Equal(1, Globals.savegame.langId);
        Assert.Equal("Options", heading.text);
    }

    [Fact]
    public void ResetAndHelpAskFirst()
    {
        TestGame.LaunchToMainMenu();
        // The return value of SetLevelAsCompleted serves as the probe of saved progress. It is
        // true before the reset and after a cancelled one, and false once the reset is confirmed.
        Assert.True(Globals.savegame.SetLevelAsCompleted("PZ ANIMALS", 0, true));
        TestGame.Tap("MenuButtonOptions");

        TestGame.Tap("ButtonResetPuzzles");
        TestGame.Tap("ButtonCancel");
        Assert.True(Globals.savegame.SetLevelAsCompleted("PZ ANIMALS", 0, true));
        TestGame.Tap("ButtonResetPuzzles");
        TestGame.Tap("ButtonConfirm");
        Assert.False(Globals.savegame.SetLevelAsCompleted("PZ ANIMALS", 0, true));

        // The help page opens only after the confirm box, so the log must not hold OpenURL until
        // ButtonConfirm is tapped.
        TestGame.Tap("Options/ButtonHelp");
        Assert.DoesNotContain("OpenURL", TestGame.log.ToString());
        TestGame.Tap("ButtonConfirm");
        Assert.Contains("OpenURL: http://www.games.example/" + Globals.GAMEID + "/faq.php", TestGame.log.ToString());

        TestGame.Tap("ButtonCredits");
        Assert.Equal(MenuAdminBehavior.MenuType.Credits, TestGame.Menu);
        // Escape from Credits returns to Options, the screen Credits was opened from.
        TestGame.Key(KeyCode.Escape);
        Assert.Equal(MenuAdminBehavior.MenuType.Options, TestGame.Menu);
    }

    [Fact]
    public void GoalsShowABannerWhenReachedAndAreListedOnTheGoalsScreen()
    {
        TestGame.NewUser();
        TestGame.Launch();
        TestGame.Tap("ButtonSolve");
        Assert.True(Globals.goalBehavior.transBannersToShow.gameObject.activeSelf);
        // The first solve also reaches the under-one-minute goal, so the score is the puzzle's one
        // star plus that goal's starReward.
        Assert.Equal("Complete a puzzle in under 1 minute(s)", Globals.goalBehavior.textBannerDescription.text);
        Assert.Equal(1 + Globals.goalBehavior.GetGoal("COMPLETE PUZZLE UNDER X MIN").starReward, Globals.savegame.score);
        TestGame.Tap("ButtonMenu");
        TestGame.Tap("MenuButtonOptions");
        TestGame.Tap("ButtonGoals");
        Assert.Equal(MenuAdminBehavior.MenuType.Goals, TestGame.Menu);

        Goal winThree = Globals.goalBehavior.GetGoal("WIN 3 PUZZLES");
        Assert.Equal("Complete 3 puzzles", winThree.goalItem.textGoalDescription.text);
        // WIN 3 PUZZLES counts the one solve so far.
        Assert.Equal("1 / 3", winThree.goalItem.textGoalProgress.text);
        Assert.Contains("2", winThree.goalItem.textGoalReward.text);
        // Every goal's description must be filled in, with no '#' left in it.
        foreach (Goal goal in Globals.goalBehavior.goals)
        {
            Assert.NotEqual(string.Empty, goal.goalItem.textGoalDescription.text);
            Assert.DoesNotContain("#", goal.goalItem.textGoalDescription.text);
        }

        TestGame.Key(KeyCode.Escape);
        Assert.Equal(MenuAdminBehavior.MenuType.Options, TestGame.Menu);
    }

    [Fact]
    public void UpgradeFailsUnpaidOrOfflineAndUnlocksAPaidPack()
    {
        TestGame.LaunchToMainMenu();
        // The upgrade button's row sits at y -280 before buying, and at -380 after a relaunch once
        // a pack is bought.
        Assert.Equal(-280f, Globals.menuMain.goButtonUpgrade.transform.parent.localPosition.y);
        TestGame.Tap("MenuButtonUpgrade");
        Assert.Equal("Buy $1.99", Globals.menuUpgrade.textBuyButton1.text);

        // A spin stopped and started again within one frame still turns once a second.
        ProgressButton spin = Globals.menuUpgrade.progressIcon;
        spin.StartProgress();
        spin.StopProgress();
        spin.StartProgress();
        Player.Step();
        Quaternion before = spin.transProgressSprite.localRotation;
        Player.Step();
        Quaternion after = spin.transProgressSprite.localRotation;
        // For a rotation about z, Atan2(z, w) gives half the angle, so the difference times 360/π
        // is the turn in degrees. One step must turn -12 degrees: half-angles 0 and -π/30 give
        // exactly -12.
        Assert.Equal(-12f, (System.MathF.Atan2(after.z, after.w) - System.MathF.Atan2(before.z, before.w)) * 360f / System.MathF.PI, 1);
        spin.StopProgress();

        TestGame.GoOnline();
        // Online but not paid: the purchase fails and pack1 stays false.
        TestGame.Tap("ButtonBuyPack1");
        Assert.True(Globals.messageBoxBehavior.isActive);
        Assert.StartsWith("Purchase failed", Globals.messageBoxBehavior.textMessage.text);
        TestGame.Tap("ButtonOK");
        Assert.False(Globals.savegame.pack1);

        UnityPurchasing.MarkPaidForTest(NorvitiaIapSystem.ITEM_PACK1);
        // Clearing UNITY_WWW_ROOT takes the game offline, so even a paid pack reports no internet
        // and stays locked.
        System.Environment.SetEnvironmentVariable("UNITY_WWW_ROOT", null);
        TestGame.Tap("ButtonBuyPack1");
        Assert.Equal(Globals.textManager.GetText("INTERNET UNAVAILABLE"), Globals.messageBoxBehavior.textMessage.text);
        TestGame.Tap("ButtonOK");
        Assert.False(Globals.savegame.pack1);

        TestGame.GoOnline();
        TestGame.Tap("ButtonBuyPack1");
        // Buying pack1 also sets xeno, hides the banner and leaves the puzzle menu's hasMadeMenu
        // false, while pack2 stays locked.
        Assert.True(Globals.savegame.pack1);
        Assert.False(Globals.savegame.pack2);
        Assert.True(Globals.savegame.xeno);
        Assert.False(NorvitiaAdSystem.Instance.isShowingBanner);
        Assert.False(Globals.menuPuzzles.hasMadeMenu);
        TestGame.Tap("ButtonOK");
        Assert.Equal(MenuAdminBehavior.MenuType.Main, TestGame.Menu);

        TestGame.Relaunch();
        Assert.Equal(-380f, Globals.menuMain.goButtonUpgrade.transform.parent.localPosition.y);
    }

    [Fact]
    public void RestoreOnIosFindsOnlyPaidPacks()
    {
        TestGame.NewUser();
        // Restore is checked on iOS, where the upgrade screen shows a restore button.
        TestGame.Launch(NorvitiaPlatform.PlatformType.iOS);
        TestGame.Tap("ButtonSolve");
        TestGame.Tap("ButtonMenu");
        TestGame.Tap("MenuButtonUpgrade");
        Assert.True(Globals.menuUpgrade.goButtonRestore.activeSelf);

        TestGame.Tap("ButtonRestore");
        Assert.Equal("No purchases to restore were found.", Globals.messageBoxBehavior.textMessage.text);
        TestGame.Tap("ButtonOK");
        Assert.False(Globals.savegame.pack2);

        // With only pack2 marked paid, restore unlocks pack2 and leaves pack1 locked.
        UnityPurchasing.MarkPaidForTest(NorvitiaIapSystem.ITEM_PACK2);
        TestGame.Tap("ButtonRestore");
        Assert.Equal(Globals.textManager.GetText("restore complete"), Globals.messageBoxBehavior.textMessage.text);
        Assert.True(Globals.savegame.pack2);
        Assert.False(Globals.savegame.pack1);
    }

    [Fact]
    public void EscapeGoesBackAndQuitsFromTheMainMenu()
    {
        TestGame.LaunchToMainMenu();
        TestGame.Tap("MenuButtonOptions");
        TestGame.Key(KeyCode.Escape);
        Assert.Equal(MenuAdminBehavior.MenuType.Main, TestGame.Menu);
        Assert.False(Player.HasQuit);
        // Escape on the main menu quits instead of going back.
        TestGame.Key(KeyCode.Escape);
        Assert.True(Player.HasQuit);
    }

    [Fact]
    public void BannerShowsOnMenusOnlyForPlayersWhoGetAds()
    {
        TestGame.LaunchToMainMenu();
        // groupShowAds is set after launch, and the next menu change already shows the banner.
        Globals.savegame.groupShowAds = 1;
        TestGame.Tap("MenuButtonOptions");
        Assert.True(NorvitiaAdSystem.Instance.isShowingBanner);
        TestGame.Tap("MenuButtonPuzzles");
        // The daily puzzle is started by tapping its item directly, and once in gameplay the
        // banner is hidden.
        Globals.menuPuzzles.itemDailyPuzzle.uiItem.Tap();
        Player.Run(1f);
        Assert.False(NorvitiaAdSystem.Instance.isShowingBanner);

        TestGame.Tap("ButtonMenu");
        Assert.True(NorvitiaAdSystem.Instance.isShowingBanner);
        // With groupShowAds 0, the next menu change removes the banner.
        Globals.savegame.groupShowAds = 0;
        TestGame.Tap("MenuButtonOptions");
        Assert.False(NorvitiaAdSystem.Instance.isShowingBanner);
    }
}
