/*
 * Tracks a win streak for a once-a-day puzzle, kept as a day number and a count and saved through
 * NorvitiaSave under keys built from the caller's prefix. UpdateDaily compares today's day number
 * with the last winning day to extend, restart or clear the streak.
 */
using UnityEngine;
using System;

namespace Norvitia
{
    public class DailyManager
    {
        public int streak { get; private set; }
        DateTime startDate = new DateTime(2016, 1, 1);
        /// <summary>
        /// Whole days since the fixed start date, truncated by the int cast, so the number rises by
        /// one at each local midnight.
        /// </summary>
        int today { get { return (int)(DateTime.Now - startDate).TotalDays; } }
        int lastDay = 0;

        public DailyManager()
        {
            
        }

        public void Save(string prefix)
        {
            NorvitiaSave.SetInt(prefix + ".daily." + nameof(lastDay), lastDay, true);
            NorvitiaSave.SetInt(prefix + ".daily." + nameof(streak), streak, true);
        }

        public bool HasCompletedTodaysPuzzle()
        {
            return today == lastDay;
        }

        public void Load(string prefix, NorvitiaSave.SaveType saveType)
        {
            lastDay = NorvitiaSave.GetInt(prefix + ".daily." + nameof(lastDay), 0, saveType, NorvitiaSave.OverwriteWith.Highest);
            streak = NorvitiaSave.GetInt(prefix + ".daily." + nameof(streak), 0, saveType, NorvitiaSave.OverwriteWith.Highest);
        }

        public void UpdateDaily(bool isReportingWin)
        {
            // A gap of two or more days breaks the streak. For example, lastDay 10 and today 12
            // gives 2, so a win restarts the streak at 1 and a loss clears it.
            if (today - lastDay > 1)
            {
                if (isReportingWin)
                    streak = 1;
                else
                    streak = 0;
            }
            else if (today - lastDay == 1 && isReportingWin)
                streak++;
            // Only a win marks today as done, so a later report on the same day (difference 0)
            // leaves the streak as it is.
            if (isReportingWin)
                lastDay = today;
        }
    }
}
