/*
 * Wraps the platform social API as a lazily created singleton. Setup starts authentication only
 * when HasGameCenter, the saved option and the OS check all pass, and ProcessAuthentication
 * records the signed-in state. ReportScore forwards to the goal system only when the saved score
 * has changed since its last call.
 */
using UnityEngine;
using Norvitia;

public class KxGameSocial {

	private static KxGameSocial s_Instance = null;
	public static KxGameSocial Instance {
		get {
			if (s_Instance == null) {
				s_Instance = new KxGameSocial ();
			}
			return s_Instance;
		}
	}
	
	public const string LEADERBOARDS_ID			= "grp.wse.stars";

	
	bool signedIn = false;
	int lastSubmittedScore = 0;
	
	public bool HasGameCenter()
	{
		return false;
	}

	public void Setup()
	{
		// HasGameCenter returns false, so Authenticate is not reached as the code stands; signedIn
		// stops a second authentication after a success.
		if( HasGameCenter() && Globals.savegame.optionsGameCenter && !signedIn && !HasBelowMountainLion()) {
			Social.localUser.Authenticate(ProcessAuthentication);
		}
	}
	
	void ProcessAuthentication(bool success)
	{
		if( success) {
			signedIn = true;
			Debug.Log("KxGameSocial: Authenticated");
		}
		else {
			Debug.Log("KxGameSocial: Failed to authenticate");
		}
	}
	
	public void ReportAchievement( Goal theGoal)
	{
	}
	
	public void ReportScore()
	{
		int score = Globals.savegame.score;
		// Two calls with an unchanged score forward only once; lastSubmittedScore starts at 0, so
		// a score of 0 is never forwarded.
		if( score == lastSubmittedScore) { return;}
		lastSubmittedScore = score;
		Globals.goalBehavior.ReportGoalsToGameservice();
	}
	
	public void ShowLeaderboardUI()
	{
		if( !signedIn) {
			Globals.savegame.optionsGameCenter = true;
			Setup();
			return;
		}
	}
	
	private bool HasBelowMountainLion()
	{
		string version = SystemInfo.operatingSystem;
		return ( version.Contains( "Mac OS X 10.4") ||
				  version.Contains( "Mac OS X 10.5") ||
				  version.Contains( "Mac OS X 10.6") ||
				  version.Contains( "Mac OS X 10.7"));
	}
}
