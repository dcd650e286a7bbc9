/*
 * Builds and refreshes the goals screen. On each opening it first updates the progress of the
 * daily-streak goals, then fills one row per goal from the shared goal list and shows the player's
 * star total. Rows are spawned from a pool only on the first opening and stored on each goal, so
 * later openings rewrite the texts and star sprites of the same rows. Scrollbar setup is split:
 * the wheel step is set when the transition starts, and the masks, content length and fade-in are
 * applied once it ends.
 */
using UnityEngine;
using PathologicalGames;

public class MenuGoals : MenuBaseBehavior
{
    public tk2dUIScrollableArea scrollArea;
    public Transform prefabGoalItem;
    public ScrollHelperBehavior scrollHelper;
    public tk2dTextMesh textYourStars;
    public GameObject goButtonGamecenter;
    public GuiAnchor anchorStarOnTop;
    public SpawnPool poolGoalItems;
    public tk2dUIScrollbar scrollbar;
    /// <summary>
    /// Set after the first fill. While it is true, OnTransitionToStart reuses the row stored on
    /// each goal instead of spawning a new one.
    /// </summary>
    bool filledScrollArea = false;
    /// <summary>
    /// Sprite ids are looked up once in Awake and reused for every row's star.
    /// </summary>
    int spriteIdObtained = 0, spriteIdNotObtained = 0;

    void Awake()
    {
        spriteIdObtained = Globals.adminBehavior.scMain.GetSpriteIdByName("StarSmallOn");
        spriteIdNotObtained = Globals.adminBehavior.scMain.GetSpriteIdByName("StarSmallOff");
    }

    public override void OnBackButtonPressed()
    {
        if (Globals.messageBoxBehavior.isActive) return;
        Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.Goals, MenuAdminBehavior.MenuType.Options, 0.0f);
    }

    public override void OnMenuButtonPressed()
    {
        if (Globals.messageBoxBehavior.isActive) return;

    }

    void ButtonGamecenter()
    {

    }

    void ButtonBack()
    {
        OnBackButtonPressed();
    }

    public override void OnTransitionToStart(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to)
    {
        // Runs before the rows are filled, so the two streak goals already hold the current streak
        // when their progress text is written below.
        CheckDailyStreak();

        Transform trans = scrollArea.contentContainer.transform;

        for (int i = 0; i < Globals.goalBehavior.goals.Count; i++)
        {
            Goal goal = Globals.goalBehavior.goals[i];
            if (!filledScrollArea)
            {
                Transform obj = poolGoalItems.Spawn(prefabGoalItem);
                obj.parent = trans;
                // Rows stack downward 90 units apart, so goal 3 sits at y = -270. The small
                // negative z places them just in front of the container.
                obj.localPosition = new Vector3(0.0f, -i * 90.0f, -0.01f);
                obj.localScale = Vector3.one;
                goal.goalItem = obj.GetComponent<GoalItem>();
            }

            // The "#" in a description becomes the goal's target value. Commit is needed before
            // the text mesh shows the new string.
            goal.goalItem.textGoalDescription.text = goal.description.Replace("#", goal.goalValue.ToString());
            goal.goalItem.textGoalDescription.Commit();

            goal.goalItem.textGoalReward.text = Globals.textManager.GetText("GOAL REWARD", string.Empty).Replace("#", goal.starReward.ToString());
            goal.goalItem.textGoalReward.Commit();

            if (goal.obtained)
            {
                goal.goalItem.spriteObtained.color = Color.white;
                goal.goalItem.spriteObtained.SetSprite(spriteIdObtained);
            }
            else
            {
                // Only the sprite changes here; the row's color is left as it was.
                goal.goalItem.spriteObtained.SetSprite(spriteIdNotObtained);
            }

            if (goal.showProgress)
            {
                // For example, progress 2 toward a goal value of 7 reads "2 / 7".
                goal.goalItem.textGoalProgress.text = goal.progress + " / " + goal.goalValue;
            }
            else
            {
                goal.goalItem.textGoalProgress.text = string.Empty;
            }
            goal.goalItem.textGoalProgress.Commit();   
        }

        textYourStars.text = Globals.textManager.GetText("YOUR STARS", string.Empty).Replace("#", Globals.savegame.score.ToString());
        textYourStars.Commit();

        // Set after the loop, so every goal is already linked to its row before later openings
        // skip spawning.
        filledScrollArea = true;
        goButtonGamecenter.SetActive(false);
        anchorStarOnTop.Setup();

        // The wheel step is a fraction of the content length: 26 units over a 2600-unit list gives
        // 0.01.
        scrollbar.WITHOUT_SCROLLBAR_FIXED_SCROLL_WHEEL_PERCENT = 26.0f / scrollArea.ContentLength;
    }

    private void CheckDailyStreak()
    {
        Globals.dailyManager.UpdateDaily(false);

        Goal goalDailyLevels = Globals.goalBehavior.GetGoal("COMPLETE 3 DAILY PUZZLES ROW");
        // Both streak goals take the same streak value, and a goal that is not found is skipped.
        if (goalDailyLevels != null) goalDailyLevels.progress = Globals.dailyManager.streak;
        goalDailyLevels = Globals.goalBehavior.GetGoal("COMPLETE 7 DAILY PUZZLES ROW");
        if (goalDailyLevels != null) goalDailyLevels.progress = Globals.dailyManager.streak;
    }

    public override void OnTransitionToEnd(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to)
    {
        // This setup runs only after the transition has finished.
        scrollHelper.SetupMasksAndScrollbar(120.0f);
        scrollHelper.SetupContentLength(25.0f);
        scrollHelper.FadeInScrollbar(1.5f);
    }

    void OnScrollBarScrolling()
    {
        scrollHelper.FadeInScrollbar(1.5f);
    }
}
