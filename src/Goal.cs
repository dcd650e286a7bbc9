using Prime31;
using UnityEngine;
using Norvitia;

/// <summary>
/// One achievement's state; obtained, progress and reported are persisted under its _internalID.
/// </summary>
public class Goal
{
    public string textID = string.Empty;
    public string gameservicesID = string.Empty;
    public string description = string.Empty;
    public int goalValue; // this could eg be "Win 5 x # Puzzles"
    public int hiddenGoalAppearValue = -1;
    public bool obtained = false; // When the user completes the Goal
    public int starReward; // How many stars you get for completing this goal
    public bool showProgress; // Show progress bar in the STATS screen
    public int progress; // For showProgress, how far we are in that level
    public GoalItem goalItem; // Reference to the visual goal item
    public int reported;
    public int _internalID = -1;

    public Goal()
    {
    }

    /// <summary>
    /// Completion is reported once: after SetObtained this always returns false.
    /// </summary>
    public bool CheckJustCompleted() // call this for updating progress
    {
        if (this.obtained) // Already completed
        {
            return false;
        }
        else
        {
            return (this.progress >= this.goalValue);
        }
    }

    public void SetObtained()
    {
        this.obtained = true;
    }

    public void Save(string prefix)
    {
        string theGoalPrefix = prefix + this._internalID.ToString() + ".";

        NorvitiaSave.SetBool(theGoalPrefix + "obtained", this.obtained, true);
        NorvitiaSave.SetInt(theGoalPrefix + "progress", this.progress, true);
        NorvitiaSave.SetInt(theGoalPrefix + "reported", this.reported, true);
    }

    public void Load(string prefix, NorvitiaSave.SaveType saveType)
    {
        string theGoalPrefix = prefix + this._internalID.ToString() + ".";

        // Where saved copies disagree, the highest value is kept, so progress and the obtained
        // flag never go down when merged.
        this.obtained = NorvitiaSave.GetBool(theGoalPrefix + "obtained", false, saveType, NorvitiaSave.OverwriteWith.Highest);
        this.progress = NorvitiaSave.GetInt(theGoalPrefix + "progress", 0, saveType, NorvitiaSave.OverwriteWith.Highest);
        // The report counter is always read from local saves, taking the lowest value.
        this.reported = NorvitiaSave.GetInt(theGoalPrefix + "reported", 0, NorvitiaSave.SaveType.Local, NorvitiaSave.OverwriteWith.Lowest);
    }

}
