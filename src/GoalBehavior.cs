/*
 * Defines the game's fixed set of goals, advances them when a puzzle is won, awards stars for
 * completed ones and queues a sliding banner for each. Init builds the list and then loads saved
 * progress, so the goals exist before Load looks them up. ReportPuzzleWon bumps progress by
 * matching each goal's text ID against patterns built from its own goal value.
 * ProcessCompletedGoals then pays stars into Globals.savegame.score, which star-count goals read
 * as progress, so RegisterNewStars can complete more goals in turn. Every completion feeds
 * RegisterNewBanner, whose coroutine shows queued banners one at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Prime31;
using UnityEngine;
using Norvitia;

public class GoalBehavior : NorvitiaMonoBehaviour
{
    /// <summary>
    /// Goals in the order Init adds them. Star-count goals also sit in starGoals, so the same
    /// objects are updated through both lists.
    /// </summary>
    public List<Goal> goals { get; private set; }
    public Transform transMoveBannerToPosition;
    public Transform transBannersToShow;
    public tk2dTextMesh textBannerDescription;

    /// <summary>
    /// True while a ProcessBanners run is active, which keeps a second run from starting while
    /// banners are queued.
    /// </summary>
    private bool isShowingBanners = false;
    private List<BannerToShow> bannersToShow = new List<BannerToShow>();
    private List<Goal> starGoals = new List<Goal>();

    private void Awake()
    {
        // AddGoal adds to this list, so Init must run after Awake.
        Globals.goalBehavior = this;
        this.goals = new List<Goal>();
    }

    public void Init()
    {
        this.AddGoal(0, "WIN 3 PUZZLES", "grp.wse.win3puzzles", 2, 3, true);
        this.AddGoal(1, "WIN 5 STORED", "grp.wse.win5stored", 2, 5, true);
        this.AddGoal(2, "WIN 3 CUSTOM", "grp.wse.win3custom", 2, 3, true);
        this.AddGoal(3, "WIN 3 DAILY", "grp.wse.win3daily", 3, 3, true);
        this.AddGoal(4, "WIN 3 INVISIBLE", "grp.wse.win3invisible", 4, 3, true);
        this.AddGoal(5, "WIN 10 STORED", "grp.wse.win10stored", 5, 10, true);
        this.AddGoal(6, "WIN 10 CUSTOM", "grp.wse.win10custom", 5, 10, true);
        this.AddGoal(7, "WIN 10 DAILY", "grp.wse.win10daily", 5, 10, true);
        this.AddGoal(8, "WIN 10 INVISIBLE", "grp.wse.win10invisible", 4, 10, true);
        this.AddGoal(9, "WIN 100 PUZZLES", "grp.wse.win100puzzles", 20, 100, true);
        this.AddGoal(10, "WIN 300 PUZZLES", "grp.wse.win300puzzles", 30, 300, true);
        this.AddGoal(11, "WIN 500 PUZZLES", "grp.wse.win500puzzles", 50, 500, true);
        this.AddGoal(12, "GET 25 STARS", "grp.wse.stars25", 5, 25, true);
        this.AddGoal(13, "GET 50 STARS", "grp.wse.stars50", 10, 50, true);
        this.AddGoal(14, "GET 100 STARS", "grp.wse.stars100", 20, 100, true);
        this.AddGoal(15, "GET 250 STARS", "grp.wse.stars250", 40, 250, true);
        this.AddGoal(16, "GET 500 STARS", "grp.wse.stars500", 60, 500, true);
        this.AddGoal(17, "GET 1000 STARS", "grp.wse.stars1000", 80, 1000, true);
        // The goal value here, 1 (and 4 on the next line), is the minute limit ReportPuzzleWon
        // compares against. These text IDs contain no such digit, so their text lookup key is the
        // ID itself.
        this.AddGoal(18, "COMPLETE PUZZLE UNDER X MIN", "grp.wse.puzzlespeed1", 5, 1);
        this.AddGoal(19, "COMPLETE INVISIBLE UNDER X MIN", "grp.wse.invisiblespeed1", 8, 4);
        this.AddGoal(20, "COMPLETE 3 DAILY PUZZLES ROW", "grp.wse.dailyrow3", 5, 3, true);
        this.AddGoal(21, "COMPLETE 7 DAILY PUZZLES ROW", "grp.wse.dailyrow7", 10, 7, true);

        // Runs after every AddGoal because each goal finds its saved values by its internal ID.
        this.Load(Savegame.GoalSaveStringPrefix, NorvitiaSave.SaveType.Local);
    }

    public void ReportGoalsToGameservice()
    {
        for (int i = 0; i < this.goals.Count; i++)
        {
            if (this.goals[i].obtained)
            {
                // An obtained goal reports on the first call and then on every fifth call. A
                // counter of 0 reports and becomes 1, the next four calls raise it to 5, and the
                // call after that reports again and resets it to 1.
                if (this.goals[i].reported == 0 || this.goals[i].reported > 4)
                {
                    KxGameSocial.Instance.ReportAchievement(this.goals[i]);
                    this.goals[i].reported = 0;
                }
                this.goals[i].reported++;
            }
        }
    }

    public Goal GetGoal(string goalID)
    {
        for (int i = 0; i < this.goals.Count; i++)
        {
            // Matches the full text ID exactly and case-sensitively, such as "WIN 3 PUZZLES", and
            // returns null when none matches.
            if (this.goals[i].textID.Equals(goalID))
            {
                return this.goals[i];
            }
        }
        return null;
    }

    public void OnLanguageChanged(int changedFrom, int changedTo)
    {
        for (int i = 0; i < this.goals.Count; i++)
        {
            // Uses the same key as AddGoal: the goal value in the text ID becomes "#", so "WIN 10
            // STORED" looks up "GOAL WIN # STORED".
            this.goals[i].description = Globals.textManager.GetText("GOAL " + this.goals[i].textID.Replace(this.goals[i].goalValue.ToString(), "#").ToUpper(), string.Empty);
        }
    }

    public int ReportPuzzleWon(bool isCustomGame, bool isDailyPuzzle, bool isShowingAnswerWords, int seconds, int levelID)
    {
        for (int i = 0; i < this.goals.Count; i++)
        {
            // The patterns embed the goal's own value, so "WIN 5 STORED" matches only a goal whose
            // goal value is 5. Star goals match none of these and are advanced by RegisterNewStars
            // instead.
            string id = this.goals[i].goalValue.ToString();

            if (this.goals[i].textID.Equals("WIN " + id + " PUZZLES"))
            {
                this.goals[i].progress += 1;
            }
            else if (this.goals[i].textID.Equals("WIN " + id + " STORED"))
            {
                // A stored win is any win that is neither custom nor daily.
                if (!isCustomGame && !isDailyPuzzle)
                {
                    this.goals[i].progress += 1;
                }
            }
            else if (this.goals[i].textID.Equals("WIN " + id + " CUSTOM"))
            {
                if (isCustomGame)
                {
                    this.goals[i].progress += 1;
                }
            }
            else if (this.goals[i].textID.Equals("WIN " + id + " DAILY"))
            {
                if (isDailyPuzzle)
                {
                    this.goals[i].progress += 1;
                }
            }
            else if (this.goals[i].textID.Equals("WIN " + id + " INVISIBLE"))
            {
                if (!isShowingAnswerWords)
                {
                    this.goals[i].progress += 1;
                }
            }
            else if (this.goals[i].textID.Equals("COMPLETE PUZZLE UNDER X MIN"))
            {
                // Done the wrong way on purpose
                if (!this.goals[i].obtained)
                {
                    if (!Globals.gameBehavior.isSmallGame)
                    {
                        // Rounds up to whole minutes: 59 seconds gives 1 and 61 seconds gives 2,
                        // so with a limit of 1 only wins under a minute count. Adding the goal
                        // value to a progress of 0 reaches the target, so one qualifying win
                        // completes the goal.
                        int currentMinutes = Mathf.CeilToInt(seconds / 60f);

                        if (currentMinutes <= this.goals[i].goalValue)
                        {
                            this.goals[i].progress = this.goals[i].progress + this.goals[i].goalValue;
                        }
                    }
                }
            }
            else if (this.goals[i].textID.Equals("COMPLETE INVISIBLE UNDER X MIN"))
            {
                // Done the wrong way on purpose
                if (!this.goals[i].obtained)
                {
                    if (!isShowingAnswerWords)
                    {
                        if (!Globals.gameBehavior.isSmallGame)
                        {
                            // Uses the same rounding as the puzzle speed goal, but counts only
                            // wins without the answer words shown. A limit of 4 allows up to 240
                            // seconds.
                            int currentMinutes = Mathf.CeilToInt(seconds / 60f);

                            if (currentMinutes <= this.goals[i].goalValue)
                            {
                                this.goals[i].progress = this.goals[i].progress + this.goals[i].goalValue;
                            }
                        }
                    }
                }
            }
            else if (isDailyPuzzle && Globals.savegame.lastDailyPuzzleCompleted != levelID && this.goals[i].textID.Equals("COMPLETE " + id + " DAILY PUZZLES ROW"))
            {
                // Runs only for a daily win whose level ID differs from the last completed daily.
                // Progress is set to the updated streak rather than incremented.
                Globals.dailyManager.UpdateDaily(true);
                this.goals[i].progress = Globals.dailyManager.streak;
            }
        }

        // Stars are awarded only after every goal's progress is updated, so several goals
        // finishing on one win are all paid in this single pass.
        return this.ProcessCompletedGoals();
    }

    public int ProcessCompletedGoals()
    {
        int awardedStars = 0;

        for (int i = 0; i < this.goals.Count; i++)
        {
            if (!this.goals[i].obtained)
            {
                if (this.goals[i].CheckJustCompleted())
                {
                    // The reward goes into the saved score at once and a banner is queued. Goals
                    // that are already obtained are skipped, so none pays twice.
                    Globals.savegame.score += this.goals[i].starReward;
                    awardedStars += this.goals[i].starReward;
                    this.goals[i].SetObtained();

                    this.RegisterNewBanner(this.goals[i]);
                }
            }
        }

        if (awardedStars > 0)
        {
            this.RegisterNewStars(awardedStars);
        }

        return awardedStars;
    }

    public void RegisterNewStars(int newStars)
    {
        int awardedStars = newStars;

        // Repeats until a pass awards nothing, because star rewards raise the score and can
        // complete further star goals. If a win brings the score to 25, GET 25 STARS completes and
        // adds 5 to reach 30, and the next pass finds nothing. The loop ends because each goal can
        // complete only once.
        while (awardedStars > 0)
        {
            awardedStars = 0;

            for (int i = 0; i < this.starGoals.Count; i++)
            {
                this.starGoals[i].progress = Globals.savegame.score;

                if (this.starGoals[i].CheckJustCompleted())
                {
                    awardedStars += this.starGoals[i].starReward;
                    Globals.savegame.score += this.starGoals[i].starReward;
                    this.starGoals[i].SetObtained();
                    this.RegisterNewBanner(this.starGoals[i]);
                }
            }
        }
    }

    private void RegisterNewBanner(Goal theGoal)
    {
        BannerToShow banner = new BannerToShow();
        // A "#" in the description is replaced by the goal value, for example 3 for the
        // three-puzzle goal.
        banner.text = theGoal.description.Replace("#", theGoal.goalValue.ToString());
        banner.reward = theGoal.starReward.ToString();

        this.bannersToShow.Add(banner);

        // Only a banner arriving while idle starts the coroutine. Later banners just join the
        // queue, which the running coroutine drains.
        if (!this.isShowingBanners)
        {
            this.isShowingBanners = true;
            this.bannersToShow[0].readyToShow = true;
            this.transBannersToShow.gameObject.SetActive(true);
            this.StartCoroutine(this.ProcessBanners());
        }

        Globals.adminBehavior.AnalyticsLogEvent("Got Achievement", theGoal.gameservicesID);
    }

    private IEnumerator ProcessBanners()
    {
        if (this.bannersToShow.Count > 0)
        {
            // The banner leaves the queue as soon as its text is shown, so Count means banners
            // still waiting.
            this.textBannerDescription.text = this.bannersToShow[0].text;
            this.bannersToShow.RemoveAt(0);

            // The banner slides in over 0.5 s and the 5.5 s wait covers that plus its display
            // time. It then slides out over 0.5 s, and the 0.7 s wait lets that finish, about 6.2
            // s per banner.
            this.transBannersToShow.DOLocalMoveY(-68f, 0.5f).SetEase(Ease.OutSine).SetAutoKill(true);
            yield return new WaitForSeconds(5.5f);

            this.transBannersToShow.DOLocalMoveY(68f, 0.5f).SetEase(Ease.InSine).OnComplete(() =>
            {
                if (this.bannersToShow.Count > 0)
                {
                    this.bannersToShow[0].readyToShow = true;
                }
            }).SetAutoKill(true);
            yield return new WaitForSeconds(0.7f);

            if (this.bannersToShow.Count > 0)
            {
                // A fresh coroutine shows the next banner, and isShowingBanners stays true across
                // the handover.
                this.StartCoroutine(this.ProcessBanners());
                yield return null;
            }
            else
            {
                // Cleared only when the queue is empty, so the next RegisterNewBanner starts a new
                // run.
                this.isShowingBanners = false;
                this.transBannersToShow.gameObject.SetActive(false);
            }
        }
    }

    private Goal AddGoal(int ID, string textID, string gameservicesID, int starReward, int theGoalValue = 0, bool showProgress = false, int hiddenGoalApearValue = 0)
    {
        Goal theGoal = new Goal();
        theGoal._internalID = ID;
        theGoal.textID = textID;
        theGoal.gameservicesID = gameservicesID;
        // Replacing the goal value's digits with "#" lets goals that differ only in count share
        // one text: "WIN 3 PUZZLES" and "WIN 100 PUZZLES" both look up "GOAL WIN # PUZZLES".
        theGoal.description = Globals.textManager.GetText("GOAL " + textID.Replace(theGoalValue.ToString(), "#").ToUpper(), string.Empty);
        theGoal.goalValue = theGoalValue;
        theGoal.starReward = starReward;
        theGoal.showProgress = showProgress;
        theGoal.hiddenGoalAppearValue = hiddenGoalApearValue;
        theGoal.obtained = false;
        theGoal.progress = 0;
        this.goals.Add(theGoal);

        // Only IDs of the form "GET N STARS", with N equal to the goal value, join starGoals.
        if (theGoal.textID.Equals("GET " + theGoalValue.ToString() + " STARS"))
        {
            this.starGoals.Add(theGoal);
        }

        return theGoal;
    }

    public void Save(string prefix)
    {
        for (int i = 0; i < this.goals.Count; i++)
        {
            this.goals[i].Save(prefix);
        }
    }

    public void Load(string prefix, NorvitiaSave.SaveType saveType)
    {
        for (int i = 0; i < this.goals.Count; i++)
        {
            this.goals[i].Load(prefix, saveType);
        }

        // Star goal progress from the save is then replaced with the current score.
        this.UpdateStarGoals();
    }

    public void UpdateStarGoals()
    {
        for (int i = 0; i < this.starGoals.Count; i++)
        {
            // A score of 0 leaves the loaded progress as it is.
            if (Globals.savegame.score > 0)
            {
                this.starGoals[i].progress = Globals.savegame.score;
            }
        }
    }

}
