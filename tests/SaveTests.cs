/*
 * Tests the save layer: values saved to PlayerPrefs and loaded again, best times from an older
 * save with fewer categories, local and cloud copies merged by a chosen rule, and the bit store's
 * save string. NewProcess resets the player and builds new daily and save managers, so a later
 * load reads what was saved rather than what is held in memory.
 */
using Norvitia;
using UnityEngine;
using Xunit;

public class SaveTests
{
    static void NewProcess()
    {
        Player.Reset(typeof(Globals).Assembly);
        Globals.dailyManager = new DailyManager();
        Globals.saveManager = new NorvitiaSaveManager();
    }

    [Fact]
    public void SavedValuesComeBackEncryptedFromPlayerPrefs()
    {
        TestGame.NewUser();
        NewProcess();
        Globals.saveManager.Load(NorvitiaSave.SaveType.Local);
        Globals.savegame.score = 42;
        Globals.savegame.pack1 = true;
        Globals.savegame.langId = 2;
        Globals.savegame.usedCustomWords.Enqueue("TIGER");
        Globals.saveManager.Save(false);

        // The raw stored string must not show the key name as plain text, so the saved data is
        // encrypted.
        Assert.DoesNotContain("s.score", PlayerPrefs.GetString(NorvitiaSaveManager.SAVE_KEY));

        NewProcess();
        Globals.saveManager.Load(NorvitiaSave.SaveType.Local);
        Assert.Equal(42, Globals.savegame.score);
        Assert.True(Globals.savegame.pack1);
        // pack2 was never set, so it comes back as its default, false.
        Assert.False(Globals.savegame.pack2);
        Assert.Equal(2, Globals.savegame.langId);
        Assert.Equal(new[] { "TIGER" }, Globals.savegame.usedCustomWords.ToArray());
    }

    [Fact]
    public void BestTimesFromASaveWithFewerCategoriesAreSavedWithAllOfThem()
    {
        TestGame.LaunchToMainMenu();
        Player.Quit();
        // Writes a best-times entry with only the ANIMALS category after quitting, so the next
        // launch starts from it.
        NorvitiaSave.SetString("s.scd.lt", "PZ ANIMALS,5,0,0,0,0,");
        Globals.saveManager.SaveItems(false);
        TestGame.Launch();
        // GetTime(0, 0) reads the first level of the first category, the 5 from that entry.
        Assert.Equal(5, Globals.savegame.storedLevelTimes.GetTime(0, 0));

        TestGame.Relaunch();
        // After another launch, the saved string keeps the ANIMALS times and adds FRUITS with
        // zeros.
        Assert.StartsWith("PZ ANIMALS,5,0,0,0,0,PZ FRUITS,0,0,0,0,0,", NorvitiaSave.GetString("s.scd.lt", string.Empty));
    }

    [Fact]
    public void CloudCopyMergesByTheRuleAsked()
    {
        NewProcess();
        Globals.saveManager.AddSavegameItem(new SavegameItem("k", 5L), NorvitiaSave.SaveType.Local);
        Globals.saveManager.AddSavegameItem(new SavegameItem("k", 9L), NorvitiaSave.SaveType.Cloud);
        Globals.saveManager.AddSavegameItem(new SavegameItem("b", false), NorvitiaSave.SaveType.Local);
        Globals.saveManager.AddSavegameItem(new SavegameItem("b", true), NorvitiaSave.SaveType.Cloud);

        // Local holds 5 and cloud holds 9: Highest gives 9, Lowest gives 5, and a plain read gives
        // the local 5.
        Assert.Equal(9, NorvitiaSave.GetInt("k", 0, NorvitiaSave.SaveType.Cloud, NorvitiaSave.OverwriteWith.Highest));
        Assert.Equal(5, NorvitiaSave.GetInt("k", 0, NorvitiaSave.SaveType.Cloud, NorvitiaSave.OverwriteWith.Lowest));
        Assert.Equal(5, NorvitiaSave.GetInt("k"));
        // With no copy of the key, the default 7 comes back.
        Assert.Equal(7, NorvitiaSave.GetInt("missing", 7, NorvitiaSave.SaveType.Cloud, NorvitiaSave.OverwriteWith.Highest));
        // For bools, Highest prefers true and Lowest prefers false.
        Assert.True(NorvitiaSave.GetBool("b", false, NorvitiaSave.SaveType.Cloud, NorvitiaSave.OverwriteWith.Highest));
        Assert.False(NorvitiaSave.GetBool("b", false, NorvitiaSave.SaveType.Cloud, NorvitiaSave.OverwriteWith.Lowest));
    }

    [Fact]
    public void BestTimesMergeKeepsTheFastestTimeOfEachLevel()
    {
        NewProcess();
        Savegame.StoredLevelTimes times = Globals.savegame.storedLevelTimes;

        // For each level, 0 means no time and the smaller nonzero time wins: 0 and 25 give 25, 40
        // and 50 give 40, 30 and 0 give 30.
        Assert.Equal("PZ A,25,40,30,0,0,", times.SpecialMergeFunction("PZ A,0,40,30,0,0,", "PZ A,25,50,0,0,0,"));
        // A broken copy loses to the longer string.
        Assert.Equal("PZ A,25,50,0,0,0,", times.SpecialMergeFunction("PZ A,1,", "PZ A,25,50,0,0,0,"));
        // An empty copy yields the other copy unchanged.
        Assert.Equal("PZ A,1,2,3,4,5,", times.SpecialMergeFunction(string.Empty, "PZ A,1,2,3,4,5,"));
    }

    [Fact]
    public void BitStoreSaveStringRoundTrips()
    {
        BitStore bits = new BitStore(64);
        bits.SetBit(37, true);
        bits.SetBit(100, true);
        // Each number is a 32-bit group. Bit 37 is bit 5 of group 1, which gives 32. Bit 100 is
        // bit 4 of group 3, which gives 16. So setting a bit past the 64 asked for still gets
        // saved.
        Assert.Equal("0,32,0,16,", bits.GetSaveString());

        BitStore loaded = new BitStore(64);
        loaded.LoadSaveString(bits.GetSaveString());
        Assert.True(loaded.GetBit(37));
        Assert.True(loaded.GetBit(100));
        Assert.False(loaded.GetBit(36));
        // Reading a bit beyond the stored groups gives false.
        Assert.False(loaded.GetBit(5000));
    }
}
