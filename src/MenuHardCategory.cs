/*
 * Lists the levels of one hard-level block, chosen earlier by MenuHardPuzzles through its
 * subgroupIndex. Each opening spawns one row per level from a pool. It sets the row's two star
 * sprites from the save data and writes its label and best time. Rows are stacked by the height of
 * the first row's sprite. Leaving the menu despawns every row, so the next opening builds the list
 * again. A clicked row starts the stored hard game for that row's zero-based index.
 */
using UnityEngine;
using PathologicalGames;

public class MenuHardCategory : MenuBaseBehavior
{
    public ScrollHelperBehavior scrollHelper;
    public GameObject prefabPuzzleItem;
    public Transform transContents;
    public SpawnPool poolLevels;
    public tk2dTextMesh textCategoryHeader;
    /// <summary>
    /// A value of -1 means the ids have not been looked up yet; the lookup happens on the first
    /// opening.
    /// </summary>
    int idStarImageOn = -1, idStarImageOff = -1;

    public override void OnTransitionToStart(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to)
    {
        Globals.menuAdminBehavior.ShowTopMenu();

        if(idStarImageOn == -1)
        {
            idStarImageOn = Globals.adminBehavior.scMain.GetSpriteIdByName("StarSmallOn");
            idStarImageOff = Globals.adminBehavior.scMain.GetSpriteIdByName("StarSmallOff");
        }

        // These indexes are one-based and the end is exclusive. For example, block 1 with 20
        // levels per pack starts at 21 and stops before 41.
        int indexToStartFrom = (Globals.menuHardPuzzles.subgroupIndex * Globals.LevelsPerPack) + 1;
        int indexToEndAt = (Globals.menuHardPuzzles.subgroupIndex + 1) * Globals.LevelsPerPack;
        indexToEndAt += 1;
        // The end is clamped to the stored level count plus one, so the last, shorter block does
        // not run past the list.
        if (indexToEndAt > (Globals.gameBehavior.storedHardLevels.levels.Count + 1)) indexToEndAt = Globals.gameBehavior.storedHardLevels.levels.Count + 1;

        try
        {
            float height = 0.0f;

            for (int i = 0; i < (indexToEndAt - indexToStartFrom); i++)
            {
                // The loop also stops once the zero-based index reaches the number of hard levels.
                if ((indexToStartFrom + i - 1) >= Globals.NumHardLevels) break;

                Transform spawnTrans = poolLevels.Spawn(prefabPuzzleItem);
                LevelItemBehavior levelItem = spawnTrans.gameObject.GetComponent<LevelItemBehavior>();
                // A height of zero means no row has been measured yet, so only the first spawned
                // row sets the spacing.
                if (height == 0.0f)
                {
                    height = spawnTrans.gameObject.GetComponent<tk2dSlicedSprite>().dimensions.y;
                }

                // The return value decides each star. The call with false drives the first star,
                // and the call with true drives the second, hard star.
                if (Globals.savegame.SetLevelAsCompleted("PZ HARDLEVELS", indexToStartFrom - 1 + i, true, false)) levelItem.imageStar.SetSprite(idStarImageOn); else levelItem.imageStar.SetSprite(idStarImageOff);
                if (Globals.savegame.SetLevelAsCompleted("PZ HARDLEVELS", indexToStartFrom - 1 + i, true, true)) levelItem.imageStar2Hard.SetSprite(idStarImageOn); else levelItem.imageStar2Hard.SetSprite(idStarImageOff);

                levelItem.trans.SetParent(transContents);
                // With a row height of 60, the third row (i = 2) lands at y = -120.
                levelItem.trans.localPosition = new Vector3(0.0f, -(i * height), 0.0f);
                levelItem.textItem.text = Globals.textManager.GetText("PUZZLE ITEM", string.Empty).Replace("#", (indexToStartFrom + i).ToString());
                // The stored time is shown as a clock string; an unplayed level has time 0 and
                // reads --:-- instead.
                int bestTime = Globals.savegame.storedLevelTimesHard.GetTime(GameBehavior.HardLevelCategory, indexToStartFrom - 1 + i);
                levelItem.textTime.text = Globals.textManager.GetText("PUZZLE TIME", string.Empty).Replace("#", bestTime > 0 ? Norvitia.KTimer.SecondsToClockString(bestTime, false, false, false, false) : "--:--");
                // Stored zero-based, so it is one less than the number in the label. It is the
                // index OnClickedPuzzleItem receives.
                levelItem.index = indexToStartFrom + i - 1;
                levelItem.imageBackground.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
            }

            scrollHelper.SetupMasksAndScrollbar(0.0f);
            scrollHelper.SetupContentLength(0.0f);
            scrollHelper.FadeInScrollbar(2.0f);
            // Scrolls the rebuilt list back to the top on every opening.
            scrollHelper.scrollArea.scrollBar.Value = 0.0f;

            textCategoryHeader.text = Globals.textManager.GetText("HARD LEVELS HEADING", string.Empty);
        }
        catch (System.Exception ex)
        {
            // If an exception is thrown, it is logged and reported, and any rows already spawned
            // stay in place.
            Debug.Log("MenuCategory.OnTransitionToStart() " + ex.ToString());
            NorvitiaExceptionHandler.Instance.CrashLog("MenuCategory.OnTransitionToStart() Exception! " + ex.Message, ex.StackTrace, string.Empty);
        }
    }

    public override void OnTransitionFromEnd(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to)
    {
        // Pairs with the spawning in OnTransitionToStart, so rows do not pile up across openings.
        poolLevels.DespawnAll();
    }

    public void OnClickedPuzzleItem(int index)
    {
        Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.Gameplay, 0.0f);
        Globals.menuAdminBehavior.HideTopMenu();
        Globals.gameBehavior.StartNewStoredGame(GameBehavior.HardLevelCategory, index);
    }

    public override void OnBackButtonPressed()
    {
        if (Globals.messageBoxBehavior.isActive) return;
        Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.HardPuzzles, 0.0f);
    }

    public override void OnMenuButtonPressed()
    {
        if (Globals.messageBoxBehavior.isActive) return;

    }

    void OnScrollBarScrolling()
    {
        scrollHelper.FadeInScrollbar(2.0f);
    }
}
