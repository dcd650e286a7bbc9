/*
 * Builds and refreshes the puzzle pack menu. On the first successful call, MakeMenu empties the
 * button pool, orders packs by their localised display text, spawns a daily button, a hard-puzzles
 * button and one button per available pack stacked downward, then sets up scrolling. On every call
 * it refreshes completion labels, stars and the daily label. OnTransitionToStart calls MakeMenu
 * each time the menu opens. Each button carries an index that OnClickedCategoryButton routes: the
 * daily constant, the hard constant, or a position in storedCategories.
 */
using UnityEngine;
using System.Xml.Serialization;
using System;
using Norvitia;

public class MenuPuzzles : MenuBaseBehavior
{
    public ScrollHelperBehavior scrollHelper;
    public GameObject prefabButtonPuzzlePack;
    public Transform transScrollContent;
    public PathologicalGames.SpawnPool poolCategories;
    /// <summary>
    /// Set during the build; each later MakeMenu call updates its completion label.
    /// </summary>
    public CategoryItemBehavior itemDailyPuzzle;
    public tk2dUIScrollbar scrollbar;
    public tk2dUIScrollableArea scrollArea;
    public GameObject prefabHardPuzzlesButton;
    
    /// <summary>
    /// Not serialized, so it starts false each session. It is set only after a full build succeeds;
    /// once it is true, MakeMenu skips the build and only refreshes labels.
    /// </summary>
    [NonSerialized]
    public bool hasMadeMenu = false;

    
    void Start()
    {
    
    }

    // Function to make the puzzles menu
    void MakeMenu()
    {
        if (!hasMadeMenu)
        {
            try
            {
                // Returns any buttons already spawned from this pool, so a rebuild after a failed
                // attempt starts from an empty list.
                if (poolCategories != null && poolCategories.Count > 0)
                {
                    poolCategories.DespawnAll();
                }

                //sort alphabetically by category name

                int[] indexSortArray = new int[Globals.gameBehavior.storedCategories.Count];

                // Each pass starts with no pick (-1), so any name can be the first candidate.
                string prevCategoryName = string.Empty;
                int currCatIndex = -1;

                // Selection sort by display text. Each pass picks the smallest name that comes
                // after the one picked before, which costs O(n^2) text lookups. Packs with the
                // same display name are taken in list order.
                for (int i = 0; i < indexSortArray.Length; i++)
                {
                    for (int j = 0; j < Globals.gameBehavior.storedCategories.Count; j++)
                    {
                        string cat = Globals.textManager.GetText(Globals.gameBehavior.storedCategories[j].categoryID.Trim(), "");

                        // Example with texts B, A, B: pass 0 picks A (index 1). Pass 1 picks index
                        // 0, the first B. Pass 2 rejects index 0 because it is not after index 0,
                        // and picks index 2, giving the order 1, 0, 2.
                        if (currCatIndex == -1 || cat.CompareTo(prevCategoryName) < 0)
                        {
                            // Requiring a greater name than the previous pick, or the same name
                            // further down the list, keeps a pack from being chosen twice.
                            int order = (i == 0) ? 1 : cat.CompareTo(Globals.textManager.GetText(Globals.gameBehavior.storedCategories[indexSortArray[i - 1]].categoryID.Trim(), ""));
                            if (order > 0 || (order == 0 && j > indexSortArray[i - 1]))
                            {
                                prevCategoryName = cat;
                                currCatIndex = j;
                            }
                        }
                    }

                    indexSortArray[i] = currCatIndex;
                    // Clears the pick for the next pass.
                    currCatIndex = -1;
                }

                // Only logs; the build goes on whatever the count.
                if (Globals.gameBehavior.storedCategories.Count > 100)
                {
                    Debug.Log("More than 100 categories. Make sure to update the capacity for the pool.");
                }

                // The first button is the daily puzzle, placed at y = 0.
                var tPc = poolCategories.Spawn(prefabButtonPuzzlePack);

                tPc.SetParent(transScrollContent);

                
                var catItemBehavior = tPc.gameObject.GetComponent<CategoryItemBehavior>();

                catItemBehavior.textItem.text = Globals.textManager.GetText("BTN DAILY PUZZLE", "");
             
                float buttonHeight = catItemBehavior.GetComponent<tk2dSlicedSprite>().dimensions.y;
                
                catItemBehavior.trans.localPosition = new Vector3(0.0f, 0.0f);
                
                // Click routing uses this constant rather than a pack index.
                catItemBehavior.index = GameBehavior.DailyPuzzleCategory;
                catItemBehavior.imageBackground.color = kTools.RGBA(60, 60, 60, 255);
                
                itemDailyPuzzle = catItemBehavior;


                // The second button opens the hard puzzles, one button height below the daily
                // button.
                tPc = poolCategories.Spawn(prefabButtonPuzzlePack);

                tPc.SetParent(transScrollContent);


                catItemBehavior = tPc.gameObject.GetComponent<CategoryItemBehavior>();

                catItemBehavior.textItem.text = Globals.textManager.GetText("BTN HARD PUZZLE", "");

                // This height is read from the hard button's sprite and also spaces every pack
                // button below it.
                buttonHeight = catItemBehavior.GetComponent<tk2dSlicedSprite>().dimensions.y;

                catItemBehavior.trans.localPosition = new Vector3(0.0f, -buttonHeight);

                catItemBehavior.index = GameBehavior.HardLevelCategory;
                catItemBehavior.imageBackground.color = kTools.RGBA(60, 60, 60, 255);

                {
                    // For each hard level index from -1 up to NumHardLevels - 1, each of the two
                    // SetLevelAsCompleted queries that returns true adds one.
                    float amountDone = 0;
                    for (int ld = -1; ld < Globals.NumHardLevels; ld++)
                    {
                        if (Globals.savegame.SetLevelAsCompleted("PZ HARDLEVELS", ld, true, false))
                        {
                            amountDone += 1.0f;
                        }

                        if (Globals.savegame.SetLevelAsCompleted("PZ HARDLEVELS", ld, true, true))
                        {
                            amountDone += 1.0f;
                        }
                    }

                    // Scales the count against 15 × 120 = 1800, so 900 hits give 50, shown as 50%.
                    amountDone = (amountDone / (15f * 120f)) * 100f;

                    // Keeps an unfinished total from showing 100: 99.4 would ceil to 100, so it is
                    // set to 99.
                    if (Mathf.CeilToInt(amountDone) == 100 && amountDone < 100)
                    {
                        amountDone = 99;
                    }

                    // Caps the value when the count is above 1800.
                    if (amountDone > 100f)
                    {
                        amountDone = 100f;
                    }

                    
                    catItemBehavior.textCompletion.text = Mathf.CeilToInt(amountDone) + "%";
                }


                // Counts only the buttons actually placed, so skipped packs leave no gap in the
                // list.
                int itemIndex = 0;

                for (int i = 0; i < Globals.gameBehavior.storedCategories.Count; i++)
                {
                    // Walks packs in sorted order; j is the pack's position in storedCategories.
                    int j = indexSortArray[i];

                    // Unavailable packs get no button, so this loop does not set their
                    // itemBehavior.
                    if (!Globals.gameBehavior.CheckCategoryAvailability(Globals.gameBehavior.storedCategories[j].categoryHashID))
                    {
                        continue;
                    }

                    bool isNewItem = false;


                    int cType = Globals.gameBehavior.GetCategoryType(Globals.gameBehavior.storedCategories[j].categoryHashID);

                    // Packs of a type other than 0 or 1 carry the new tag until any of their
                    // levels reports completed.
                    if (cType != 0 &&
                        cType != 1)
                    {
                        isNewItem = true;

                        for (int k = 0; k < Globals.gameBehavior.storedCategories[j].levels.Count; k++)
                        {
                            if (Globals.savegame.SetLevelAsCompleted(Globals.gameBehavior.storedCategories[j].categoryID, k, true, false))
                            {
                                isNewItem = false;
                                break;
                            }
                        }
                    }


                    tPc = poolCategories.Spawn(prefabButtonPuzzlePack);

                    tPc.SetParent(transScrollContent);

                    catItemBehavior = tPc.gameObject.GetComponent<CategoryItemBehavior>();

                    catItemBehavior.textItem.text = Globals.textManager.GetText(Globals.gameBehavior.storedCategories[j].categoryID.Trim(), "");

                    if (isNewItem)
                    {
                        catItemBehavior.textItem.text += " (^cFF0Fnew^cFFFF)";
                    }

                    // Pack buttons start two heights down, below the daily and hard buttons. The
                    // third placed pack (itemIndex 2) sits at -(2 + 2) × buttonHeight.
                    catItemBehavior.trans.localPosition = new Vector3(0.0f, -((itemIndex + 2) * buttonHeight));
                    
                    // Stores the storedCategories position, which OnClickedCategoryButton checks
                    // against the list length.
                    catItemBehavior.index = j;
                    catItemBehavior.imageBackground.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);

                    // Links the pack to its button so the refresh loop below can update it.
                    Globals.gameBehavior.storedCategories[j].itemBehavior = catItemBehavior;

                    itemIndex++;
                }

                scrollHelper.SetupMasksAndScrollbar(0);
                scrollHelper.SetupContentLength(0);
                scrollHelper.FadeInScrollbar(2.0f);

                hasMadeMenu = true;
            }
            catch (Exception ex)
            {
                // Any failure while building is logged and swallowed. hasMadeMenu stays false, so
                // the next visit builds the menu again.
                Debug.Log("MenuPuzzles.MakeMenu() Exception!");
                NorvitiaExceptionHandler.Instance.CrashLog("MenuPuzzles.MakeMenu() Exception! " + ex.Message, ex.StackTrace, "");
            }
        }

        // Runs on every call, whether or not a build happened here. It refreshes the completion
        // text and star of each pack that has an itemBehavior.
        for (int i = 0; i < Globals.gameBehavior.storedCategories.Count; i++)
        {
            if (Globals.gameBehavior.storedCategories[i].itemBehavior != null)
            {
                int rate = GetCompletionRate(i);

                Globals.gameBehavior.storedCategories[i].itemBehavior.textCompletion.gameObject.SetActive(true);

                // The # in the localised CAT DONE text is replaced by the rate.
                Globals.gameBehavior.storedCategories[i].itemBehavior.textCompletion.text = Globals.textManager.GetText("CAT DONE", "").Replace("#", rate.ToString());
                
                // The star shows only at exactly 100, which GetCompletionRate returns only when
                // every level counts as completed.
                if (rate == 100)
                {
                    Globals.gameBehavior.storedCategories[i].itemBehavior.goLittleStar.SetActive(true);
                }
                else
                {
                    Globals.gameBehavior.storedCategories[i].itemBehavior.goLittleStar.SetActive(false);
                }
            }
        }

        
        // Hides the daily label once today's puzzle is done; otherwise it shows the DAILY NEW
        // text.
        if (Globals.dailyManager.HasCompletedTodaysPuzzle())
        {
            itemDailyPuzzle.textCompletion.gameObject.SetActive(false);
        }
        else
        {
            itemDailyPuzzle.textCompletion.gameObject.SetActive(true);
            itemDailyPuzzle.textCompletion.text = Globals.textManager.GetText("DAILY NEW", "");
        }
        

        // Resets the scrollbar value to 0 each time the menu is made.
        scrollHelper.scrollArea.scrollBar.Value = 0.0f;
        // Sets the wheel step relative to the content length: a content length of 260 gives 0.1.
        scrollbar.WITHOUT_SCROLLBAR_FIXED_SCROLL_WHEEL_PERCENT = 26.0f / scrollArea.ContentLength;
    }

    // Get completion rate for a pack
    int GetCompletionRate(int index)
    {
        int amountDone = 0;

        // Counts the levels whose SetLevelAsCompleted query returns true. The division below is
        // integer, so 2 of 3 gives 66, and 100 comes only when all levels count.
        for (int i = 0; i < Globals.gameBehavior.storedCategories[index].levels.Count; i++)
        {
            if (Globals.savegame.SetLevelAsCompleted(Globals.gameBehavior.storedCategories[index].categoryID, i, true, false))
            {
                amountDone++;
            }
        }

        // Example: 3 of 5 levels done gives 60.
        return (amountDone * 100) / Globals.gameBehavior.storedCategories[index].levels.Count;
    }

    /// <summary>
    /// Shows the scrollbar again while scrolling, with the same 2.0 argument used after the build.
    /// </summary>
    void OnScrollBarScrolling()
    {
        scrollHelper.FadeInScrollbar(2.0f);
    }

    // Called right when switching to this menu
    public override void OnTransitionToStart(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to)
    {
        Globals.menuAdminBehavior.ShowTopMenu();

        // Builds on the first open and refreshes labels on every open.
        MakeMenu();
    }

    // Called after switching to this menu
    public override void OnTransitionToEnd(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to)
    {
        Globals.menuAdminBehavior.PreLoadMenus();
    }

    // Called when the buttons are clicked
    public void OnClickedCategoryButton(int index)
    {
        if (index == GameBehavior.DailyPuzzleCategory)
        {
            // Starts the gameplay transition and hides the top menu before starting the daily
            // game.
            Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.Gameplay, 0f);
            Globals.menuAdminBehavior.HideTopMenu();

            int todaysPuzzleIndex = GetTodaysDailyPuzzle();

            Debug.Log("Today's daily: " + todaysPuzzleIndex);

            Globals.gameBehavior.StartNewStoredGame(GameBehavior.DailyPuzzleCategory, todaysPuzzleIndex);
        }
        else if (index == GameBehavior.HardLevelCategory)
        {
            Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.HardPuzzles, 0f);
        }
        else
        {
            // Pack indices must be valid positions in storedCategories; any other value is logged
            // and ignored.
            if (index < 0 || index >= Globals.gameBehavior.storedCategories.Count)
            {
                Debug.Log("OnClickedPlayButton() - Warning: invalid puzzle set ID: " + index);

                return;
            }

            // Opens the chosen pack at level 0.
            Globals.gameBehavior.currentPuzzleLevelId = 0;
            Globals.gameBehavior.currentPuzzleCategoryId = index;

            Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.Puzzles, MenuAdminBehavior.MenuType.Category, 0f);
        }
    }

    int GetTodaysDailyPuzzle()
    {
        int day = System.DateTime.Now.DayOfYear;

        // Folds the day of year (1–366) into 1–180, then makes it zero-based. Day 200 gives 19,
        // day 366 gives 5 and day 180 gives 179.
        while (day > 180)
        {
            day -= 180;
        }

        return day - 1;
    }

    public override void OnBackButtonPressed()
    {
        // Back is ignored while a message box is open.
        if (Globals.messageBoxBehavior.isActive)
        {
            return;
        }

        // When returnToGameplayOnClose is set, goes straight back to gameplay; otherwise
        // transitions to the main menu.
        if (Globals.returnToGameplayOnClose)
        {
            Globals.menuAdminBehavior.DoReturnToGameplay();
        }
        else
        {
            Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.Puzzles, MenuAdminBehavior.MenuType.Main, 0f);
        }
    }

    public override void OnMenuButtonPressed()
    {
        if (Globals.messageBoxBehavior.isActive)
        {
            return;
        }
    }
}
