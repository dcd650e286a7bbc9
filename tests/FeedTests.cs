using System;
using System.IO;
using UnityEngine;
using Xunit;

public class FeedTests
{
    static string feedFile;

    /// <summary>
    /// A new user whose web holds the Google Play feed file of the given blocks (after the brand line).
    /// </summary>
    static void NewUserWithFeed(string blocks)
    {
        TestGame.NewUser();
        Uri feedUrl = new Uri(NorvitiaNetwork.FEED_URL_PREFIX + "android_feed.txt");
        feedFile = Path.Combine(TestGame.GoOnline(), feedUrl.Host, feedUrl.AbsolutePath.TrimStart('/'));
        Directory.CreateDirectory(Path.GetDirectoryName(feedFile));
        WriteFeed(blocks);
    }

    static void WriteFeed(string blocks)
    {
        File.WriteAllText(feedFile, "Game feed\r\n" + blocks);
    }

    static MessageBoxBehaviour Box
    {
        get { return Globals.messageBoxBehavior; }
    }

    static bool RateBoxShown
    {
        get { return Box.isActive && Box.GoRate.activeSelf; }
    }

    /// <summary>
    /// Starts a custom game from the gameplay menu and solves it, count times; the last finished
    /// puzzle then stays on screen long enough for a rate box to appear.
    /// </summary>
    static void FinishNewPuzzles(int count)
    {
        for (int i = 0; i < count; i++)
        {
            TestGame.Tap("ButtonGenerate");
            TestGame.Tap("ButtonSolve");
        }
        Player.Run(1.5f);
    }

    static bool PuzzleListShows(string categoryId)
    {
        string name = Globals.textManager.GetText(categoryId, "");
        Transform content = Globals.menuPuzzles.transScrollContent;
        for (int i = 0; i < content.childCount; i++)
        {
            Transform item = content.GetChild(i);
            if (item.gameObject.activeSelf && item.GetComponent<CategoryItemBehavior>().textItem.text.StartsWith(name))
            {
                return true;
            }
        }
        return false;
    }

    [Fact]
    public void FeedOptionsAreSavedAndANewUpdateIsAnnouncedOnce()
    {
        NewUserWithFeed("[options]\r\nshowrating=1;\r\nupdatecheck=20;\r\n");
        TestGame.Launch();
        Assert.Equal(1, OnlineOptions.showrating);
        Assert.Equal(20, OnlineOptions.updatecheck);
        Assert.True(Box.isActive);
        Assert.Equal(Globals.textManager.GetText("MESSAGE NEW UPDATE"), Box.textMessage.text);
        TestGame.Tap("ButtonOK");

        // Within the hour a resume downloads nothing.
        WriteFeed("[options]\nupdatecheck=21;\n");
        Player.Pause(false);
        Player.Run(2f);
        Assert.Equal(20, OnlineOptions.updatecheck);
        Assert.False(Box.isActive);

        // The next launch reads the same value again: no second message.
        WriteFeed("[options]\nupdatecheck=20;\n");
        TestGame.Relaunch();
        Assert.False(Box.isActive);
        Assert.Equal(2, PlayerPrefs.GetInt(NorvitiaNetwork.KEY_ADSCHECKUSAGE));

        // No feed: the saved options stay and nothing is processed.
        File.Delete(feedFile);
        TestGame.Relaunch();
        Assert.Equal(1, OnlineOptions.showrating);
        Assert.Equal(20, OnlineOptions.updatecheck);
        Assert.False(Box.isActive);
        Assert.Equal(2, PlayerPrefs.GetInt(NorvitiaNetwork.KEY_ADSCHECKUSAGE));
    }

    [Fact]
    public void ForcedUpdateFromVersion19AsksToUpgradeAndOkQuits()
    {
        NewUserWithFeed("[options]\nforceUpdateVersion=18;\n");
        TestGame.Launch();
        Assert.False(Box.isActive);

        // The new-version message of the same feed doesn't replace the forced update.
        WriteFeed("[options]\nforceUpdateVersion=19;updatecheck=20;\n");
        TestGame.Relaunch();
        Assert.True(Box.isActive);
        Assert.Equal(Globals.textManager.GetText("MUST UPGRADE GAME"), Box.textMessage.text);
        Assert.False(Player.HasQuit);
        TestGame.Tap("ButtonOK");
        Assert.True(Player.HasQuit);
    }

    [Fact]
    public void RateBoxComesOnTheSixthFinishedPuzzleAndAnswersAreKept()
    {
        NewUserWithFeed("[options]\nshowrating=1;\n");
        TestGame.Launch();
        TestGame.Tap("ButtonSolve");
        FinishNewPuzzles(4);
        Assert.False(Box.isActive);
        FinishNewPuzzles(1);
        Assert.True(RateBoxShown);

        TestGame.Tap("ButtonRateMaybe");
        Assert.False(Box.isActive);
        FinishNewPuzzles(5);
        Assert.False(Box.isActive);
        FinishNewPuzzles(1);
        Assert.True(RateBoxShown);

        TestGame.Tap("ButtonRateNo");
        FinishNewPuzzles(7);
        Assert.False(Box.isActive);

        // Without showrating=1 the puzzles count but no box shows; once the feed sends it, the next
        // one asks. Yes unlocks the type-1 category in the already built puzzle list.
        NewUserWithFeed("[options]\nshowrating=0;\n");
        TestGame.Launch();
        TestGame.Tap("ButtonSolve");
        FinishNewPuzzles(5);
        Assert.False(Box.isActive);
        WriteFeed("[options]\nshowrating=1;\n");
        TestGame.Relaunch();
        TestGame.Tap("MenuButtonPuzzles");
        Assert.False(PuzzleListShows("PZ BIRDS"));
        TestGame.Tap("MenuButtonCustom");
        TestGame.Tap("Custom/ButtonPlay");
        TestGame.Tap("ButtonSolve");
        Player.Run(1.5f);
        Assert.True(RateBoxShown);

        TestGame.Tap("ButtonRateYes");
        Player.Run(1.5f);
        Assert.True(Globals.savegame.hasRated);
        Assert.Contains("OpenURL: " + NorvitiaNetwork.ASKRATE_URL_ANDROID, TestGame.log.ToString());
        TestGame.Tap("ButtonOK");
        TestGame.Tap("ButtonMenu");
        TestGame.Tap("MenuButtonPuzzles");
        Assert.True(PuzzleListShows("PZ BIRDS"));
    }

    [Fact]
    public void HouseAdsReachTheirComponentsFromTheSixthFeedWithMoreThan12Puzzles()
    {
        NewUserWithFeed("[options]\nshowrating=0;\n[House Interstitial]\nad one\nad two\n[banners]\nbanner one\n");
        TestGame.Launch();
        Globals.savegame.numPuzzlesCompleted = 13;
        for (int feeds = 2; feeds <= 5; feeds++)
        {
            TestGame.Relaunch();
        }
        Assert.Empty(Globals.adminBehavior.norvitiaInterstitial.entries);
        Assert.Empty(Globals.adminBehavior.norvitiaBanner.entries);

        TestGame.Relaunch();
        Assert.Equal(new[] { "ad one", "ad two" }, Globals.adminBehavior.norvitiaInterstitial.entries);
        Assert.Equal(new[] { "banner one" }, Globals.adminBehavior.norvitiaBanner.entries);

        Globals.savegame.numPuzzlesCompleted = 12;
        TestGame.Relaunch();
        Assert.Empty(Globals.adminBehavior.norvitiaInterstitial.entries);
    }
}
