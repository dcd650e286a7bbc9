/*
 * Builds the hard-puzzles menu: one button per block of hard levels. Each button shows its level
 * range and a completion percentage counted from both stars of every level in the range. The list
 * is built on the first opening that succeeds and is kept after that. Clicking a button stores its
 * index in subgroupIndex and moves to the hard-category menu, which reads that field to decide
 * which levels to list.
 */
using UnityEngine;
using PathologicalGames;

public class MenuHardPuzzles : MenuBaseBehavior
{
    [System.NonSerialized]
    public int subgroupIndex;
    public ScrollHelperBehavior scrollHelper;
    public GameObject prefabButtonPuzzlePack;
    public Transform transScrollContent;
    public SpawnPool poolCategories;
    public tk2dUIToggleButton toggleShowWords;
    [System.NonSerialized]
    public bool hasMadeMenu;
    /// <summary>
    /// Used both to count the buttons and as the per-block divisor of the completion percentage.
    /// </summary>
    public const int LevelsInSubgroup = 100;

    void MakeMenu()
    {
        if (!hasMadeMenu)
        {
            try
            {
                // The toggle shows the inverse of the saved flag, and ButtonToggleShowWords
                // inverts it back when storing.
                toggleShowWords.IsOn = !Globals.savegame.showAnswerWordsHard;

                // For example, 250 hard levels give CeilToInt(2.5) = 3 buttons. Zero levels still
                // give one button.
                int count = Mathf.CeilToInt((float)Globals.NumHardLevels / LevelsInSubgroup);
                if (count == 0) count = 1;

                if (poolCategories != null && poolCategories.Count > 0)
                    poolCategories.DespawnAll();

                int subIndex = 0;

                float height = 0.0f;
                for (int i = 0; i < count; i++)
                {
                    Transform obj = poolCategories.Spawn(prefabButtonPuzzlePack);
                    obj.SetParent(transScrollContent);
                    CategoryItemBehavior beh = obj.GetComponent<CategoryItemBehavior>();
                    if (i == 0)
                    {
                        height = beh.GetComponent<tk2dSlicedSprite>().dimensions.y;
                    }
                    // The first row is placed one row height below the container, at -height, and
                    // each later row one height further down.
                    beh.trans.localPosition = new Vector3(0.0f, -((i + 1) * height));
                    int levelIndexStart = subIndex * Globals.LevelsPerPack + 1;
                    int levelIndexEnd = levelIndexStart + Globals.LevelsPerPack - 1;
                    // Clamps the last block's range to the real level count, so a last label could
                    // read 201 - 250.
                    if (levelIndexEnd > Globals.NumHardLevels) levelIndexEnd = Globals.NumHardLevels;
                    beh.textItem.text = Globals.textManager.GetText("HARD LEVELS", string.Empty).Replace("#", levelIndexStart + " - " + levelIndexEnd);
                    beh.index = subIndex;
                    subIndex++;

                    float percentageCompletion = 0;

                    // p runs over zero-based indexes. Each level can add up to two, one for each
                    // star.
                    for (int p = levelIndexStart - 1; p < levelIndexEnd; p++)
                    {
                        if (Globals.savegame.SetLevelAsCompleted("PZ HARDLEVELS", p, true, false))
                        {
                            percentageCompletion++;
                        }
                        if (Globals.savegame.SetLevelAsCompleted("PZ HARDLEVELS", p, true, true))
                        {
                            percentageCompletion++;
                        }
                    }

                    // IMPORTANT, we now need both stars in hard mode, so now we can only get 99% instead of 100% completion
                    // this is not pretty, but since this class is to specific to be generic, it will be okay
                    percentageCompletion = percentageCompletion / (LevelsInSubgroup * 2) * 100.0f; // 200
                    // The divisor is always 200, so 199 stars give 99.5, which CeilToInt would
                    // show as 100. This line holds the value at 99 until the full 200 is reached.
                    if (Mathf.CeilToInt(percentageCompletion) == LevelsInSubgroup && percentageCompletion < 100.0f) percentageCompletion = 99.0f;
                    beh.textCompletion.text = Mathf.CeilToInt(percentageCompletion) + "%";
                }

                scrollHelper.SetupMasksAndScrollbar(0.0f);
                scrollHelper.SetupContentLength(0.0f);
                scrollHelper.FadeInScrollbar(2.0f);
                scrollHelper.scrollArea.scrollBar.Value = 0.0f;
                hasMadeMenu = true;
            }
            catch (System.Exception ex)
            {
                Debug.Log("MenuPuzzles.MakeMenu() Exception!");
                NorvitiaExceptionHandler.Instance.CrashLog("MenuPuzzles.MakeMenu() Exception! " + ex.Message, ex.StackTrace, string.Empty);
            }
        }
    }

    void ButtonToggleShowWords()
    {
        // Stores the inverse of the toggle, matching how MakeMenu sets it.
        Globals.savegame.showAnswerWordsHard = !toggleShowWords.IsOn;
    }

    int GetCompletionRate(int index)
    {
        int count = 0;

        for (int i = 0; i < Globals.gameBehavior.storedCategories[index].levels.Count; i++)
        {
            if (Globals.savegame.SetLevelAsCompleted(Globals.gameBehavior.storedCategories[index].categoryID, i, true, false)) count++;
        }

        // The multiplication runs first and the two LevelsInSubgroup factors then cancel, so the
        // result is the completed count times 20. For example, 3 levels give 60.
        return count * 20 * LevelsInSubgroup / LevelsInSubgroup;
    }

    void OnScrollBarScrolling()
    {
        scrollHelper.FadeInScrollbar(2.0f);
    }

    public override void OnTransitionToStart(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to)
    {
        Globals.menuAdminBehavior.ShowTopMenu();
        MakeMenu();
    }

    public override void OnTransitionToEnd(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to)
    {
        // Runs once the transition into this menu has finished.
        Globals.menuAdminBehavior.PreLoadMenus();
    }

    public void OnClickedDailyPuzzle()
    {
        Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.Gameplay, 0.0f);
        Globals.menuAdminBehavior.HideTopMenu();
        int todaysDaily = GetTodaysDailyPuzzle();
        Debug.Log("Today's daily: " + todaysDaily);
    }

    public void OnClickedCategoryButton(int groupIndex)
    {
        // Stored before the transition, so MenuHardCategory reads the new block when it opens.
        subgroupIndex = groupIndex;
        Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.HardPuzzles, MenuAdminBehavior.MenuType.HardCategory, 0.0f);
    }

    int GetTodaysDailyPuzzle()
    {
        // The day of year is folded into 1..180 and then shifted to 0..179. For example, day 200
        // gives 19 and day 366 gives 5.
        int doy = System.DateTime.Now.DayOfYear;
        while (doy > 180) doy -= 180;
        return doy - 1;
    }

    public override void OnBackButtonPressed()
    {
        if (Globals.messageBoxBehavior.isActive) return;
        Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.Puzzles, 0.0f);
    }

    public override void OnMenuButtonPressed()
    {
        if (Globals.messageBoxBehavior.isActive) return;

    }
}
