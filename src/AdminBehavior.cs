/*
 * Boots the game and handles app-wide events from one scene object. Awake publishes this object
 * and new managers through Globals, loads the local save (and a cloud save when one is scheduled),
 * then builds the language and text managers that later steps read. Start fades the screen in and
 * launches DelayedStartup, which finishes first-launch setup, saves, and opens the tutorial, a
 * resumed puzzle or the main menu. Each frame it polls the back and menu keys, and on pause and
 * quit it stores an unfinished puzzle and the save. It also sends analytics to two services and
 * runs the earned-stars popup.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using DG.Tweening;
using Prime31;
using Norvitia;

public class AdminBehavior : NorvitiaMonoBehaviour {

	/// <summary>
	/// Chooses what DelayedCoroutine waits for before running its action: a number of seconds, the
	/// end of the current frame, or one frame.
	/// </summary>
	public enum DelayedActionType {
		Seconds,
		EndOfFrame,
		OneFrame
	}

	public Camera gameCamera;
	public tk2dCamera tkCamera;

	public MessageBoxBehaviour the_messageBoxBehavior;

    public GameObject SceneObject;

	public tk2dSlicedSprite imageFadeFromBlack;

    public Transform transNorvitiaInterstitial;
    public Transform transNorvitiaBanner;
    public NorvitiaAdInterstitial norvitiaInterstitial;
    public NorvitiaAdBanner norvitiaBanner;

	public GameObject goNorvitiaDemoBanner;
	public tk2dTextMesh textDemoBannerDescription;

	public tk2dSpriteCollectionData scMain;

	public GameObject goEarnedStars;
	public tk2dTextMesh textEarnedStars;
	
	/// <summary>
	/// isShowingEarnedStarsWindow stays true while UpdateEarnedStars runs, so EarnedStars hands
	/// over a new count instead of starting a second coroutine. earnedStarsNewCount holds a count
	/// not yet displayed, and zero means nothing is pending.
	/// </summary>
	private bool isShowingEarnedStarsWindow = false;
	private bool hideEarnedStars = false;
	private int earnedStarsNewCount = 0;

	public Transform prefabPlatformGooglePlay;
	public Transform prefabPlatformIOS;
	public Transform prefabPlatformDesktop;
    public Transform prefabPlatformMac;
    public Transform prefabPlatformAmazon;
    public Transform prefabPlatformWindowsUniversal;

	public Transform prefabLoadAdmin;

	/// <summary>
	/// Order matters here: the save is loaded before anything below that reads Globals.savegame,
	/// and the text manager exists before ProcessNotifications reads notification text from it.
	/// </summary>
	private void Awake () {
		Globals.adminBehavior = this;

		Globals.messageBoxBehavior = the_messageBoxBehavior;

		Globals.norvitiaPlatform = new NorvitiaPlatform();
		Globals.norvitiaPlatform.SetGameResolutionScale( gameCamera, tkCamera );

		Globals.dailyManager = new DailyManager ();

		tk2dUIManager.KxCheckForModification();

		Globals.saveManager = new NorvitiaSaveManager();
		Globals.saveManager.Load( NorvitiaSave.SaveType.Local );
        // The cloud load runs after the local one and only once per request, because the flag is
        // cleared straight after.
        if (Globals.ScheduledCloudLoad)
        {
            Globals.saveManager.Load(NorvitiaSave.SaveType.Cloud);
            Globals.ScheduledCloudLoad = false;
        }

		Globals.languageManager = new LanguageManager();
		Globals.textManager = new TextManager();
		Globals.textManager.Refresh();

		NorvitiaIapSystem.Instance.UpdatePurchasedItems();

        NorvitiaNetwork.Instance.CheckFeed();
		if (NorvitiaAdSystem.Instance != null) {
			NorvitiaAdSystem.Instance.PreloadInterstitial ();
		}

		ProcessNotifications();

		ProcessNewsMessage();
	}

	private void Start() {
		// firstLaunch is still true at this point, because DelayedStartup clears it only after at
		// least one frame has passed.
		if (Globals.savegame.firstLaunch) {
			AnalyticsLogEvent("NorvitiaPlatform", NorvitiaPlatform.platformType.ToString() );
			Globals.savegame.SetGroupShowAds();
		}

		DOTween.Init(true, true, LogBehaviour.ErrorsOnly);

		// The overlay starts fully black and fades to zero alpha over 1.5 seconds after a 0.25
		// second delay, then is disabled so it no longer draws.
		imageFadeFromBlack.color = Color.black;
		imageFadeFromBlack.gameObject.SetActive(true);
		DOTween.To(()=> imageFadeFromBlack.color, c=> imageFadeFromBlack.color = c, new Color(0f, 0f, 0f, 0f), 1.5f)
			.SetDelay( 0.25f )
			.OnComplete( () => imageFadeFromBlack.gameObject.SetActive(false) );

		StartCoroutine( DelayedStartup() );
	}

	/// <summary>
	/// Waits for two end-of-frame points, then calls Setup on every GuiAnchor the language manager
	/// has registered, skipping null entries.
	/// </summary>
	IEnumerator LateStart( bool isStartup ) {
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		foreach( GuiAnchor guiAnchor in Globals.languageManager.listGuiAnchor ) {
			try {
				if( guiAnchor != null ) {
					guiAnchor.Setup();
                }
			} catch {} // perhaps GUIAnchor was deleted while we were iterating.
		}
	}

	/// <summary>
	/// Reapplies the resolution scale one frame after Start and again 0.2 seconds later. On first
	/// launch only, it selects every category and logs the device type, then clears firstLaunch,
	/// initialises goals and saves before choosing the first screen.
	/// </summary>
	IEnumerator DelayedStartup() {
		yield return null;
		Globals.norvitiaPlatform.SetGameResolutionScale( gameCamera, tkCamera );
		yield return new WaitForSeconds( 0.2f );
		Globals.norvitiaPlatform.SetGameResolutionScale( gameCamera, tkCamera );

		if (Globals.savegame.firstLaunch) {
			Globals.savegame.bsSelectedCategories.SetAllBits( true );
			LogDeviceModel();
		}
		Globals.savegame.firstLaunch = false;
		Globals.goalBehavior.Init();
		Globals.saveManager.Save( false );
		StartOrResumeGame();
	}

	/// <summary>
	/// Picks the first screen: the tutorial level if it has never been shown, otherwise the stored
	/// puzzle if one exists, otherwise the main menu. The menu case goes through DelayedCoroutine
	/// with the default of zero seconds, so the transition runs after a yield rather than inside
	/// this call.
	/// </summary>
	private void StartOrResumeGame() {
        LogDays ();

		if( !Globals.savegame.hasShownTutorial ) {
			StartTutorialLevel();
		}
		else if( Globals.savegame.HasGameplaySave() ) {
			Globals.menuAdminBehavior.StartTransition( MenuAdminBehavior.MenuType.Gameplay );
			Globals.menuAdminBehavior.HideTopMenu();
			Globals.gameBehavior.ContinuePreviousGame();
		} else {
			StartCoroutine( Globals.adminBehavior.DelayedCoroutine( delegate {
				Globals.menuAdminBehavior.StartTransition( MenuAdminBehavior.MenuType.None, MenuAdminBehavior.MenuType.Main );
			}, DelayedActionType.Seconds ) );
		}
	}

    private void LogDays() {
        // Counts calendar days rather than launches, since only the date part is compared.
        // Launches at 09:00 and 21:00 on one day add a single day, and the first launch on the
        // next day adds another.
        if (DateTime.Now.Date > Globals.savegame.lastPlayedDate) {
            Globals.savegame.daysPlayed++;
            Globals.savegame.lastPlayedDate = DateTime.Now.Date;
        }
    }

	/// <summary>
	/// Sorts SystemInfo.deviceModel into a short maker name for the Device analytics event. The
	/// checks are case-insensitive and run in order, and the first match wins, so "samsung
	/// SM-G991B" logs Samsung. When no maker matches, the operating system string is checked for
	/// desktop systems, and Other is kept if none of them hits.
	/// </summary>
	private void LogDeviceModel() {
		string mfgString = SystemInfo.deviceModel;
		string mfgOsString = SystemInfo.operatingSystem;
		if( String.IsNullOrEmpty( mfgString ) ) {
			mfgString = "Unknown";
		} else {
			if( mfgString.ToLower().Contains( "ipad" ) ) {
				mfgString = "iPad";
			} else if( mfgString.ToLower().Contains( "iphone" ) ) {
				mfgString = "iPhone";
			} else if( mfgString.ToLower().Contains( "kindle" ) || mfgString.ToLower().Contains( "amazon" ) ) {
				mfgString = "Amazon";
			} else if( mfgString.ToLower().Contains( "samsung" ) ) {
				mfgString = "Samsung";
			} else if( mfgString.ToLower().Contains( "htc" ) ) {
				mfgString = "HTC";
			} else if( mfgString.ToLower().Contains( "motorola" ) ) {
				mfgString = "Motorola";
			} else if( mfgString.ToLower().Contains( "xiaomi" ) ) {
				mfgString = "Xiaomi";
			} else if( mfgString.ToLower().Contains( "asus" ) ) {
				mfgString = "Asus";
			} else if( mfgString.ToLower().Contains( "huawei" ) ) {
				mfgString = "Huawei";
			} else if( mfgString.ToLower().Contains( "sony" ) ) {
				mfgString = "Sony";
			} else if( mfgString.ToLower().Contains( "lg " ) ) {
				mfgString = "LG";
			} else {
				mfgString = "Other";
				if( !String.IsNullOrEmpty( mfgOsString ) ) {
					if( mfgOsString.ToLower().Contains( "mac os x" ) ) {
						mfgString = "Mac OS X";
					} else if( mfgOsString.ToLower().Contains( "windows 10" ) ) {
						mfgString = "Windows 10";
					} else if( mfgOsString.ToLower().Contains( "windows 8" ) ) {
						mfgString = "Windows 8";
					} else if( mfgOsString.ToLower().Contains( "windows 7" ) ) {
						mfgString = "Windows 7";
					}
				}
			}

            Globals.adminBehavior.UnityAnalyticsLogEventWithParameters( "Device", new Dictionary<string, object>() { { "Manufacturers", mfgString } } );
		}
	}

	private void StartTutorialLevel() {
		Globals.gameBehavior.showTutorial = 1;
		Globals.menuAdminBehavior.StartTransition( MenuAdminBehavior.MenuType.Gameplay );
		Globals.menuAdminBehavior.HideTopMenu();
		Globals.gameBehavior.StartNewStoredGame( 0, 0 );
	}

	/// <summary>
	/// Creates the helper prefab for the current NorvitiaPlatform.platformType and keeps it alive
	/// across scene loads. Amazon and AmazonUnderground share one prefab, and any other platform
	/// type spawns nothing.
	/// </summary>
	public void SpawnPlatformBehavior() {
		GameObject go = null;
		
		switch( NorvitiaPlatform.platformType ) {

		case NorvitiaPlatform.PlatformType.iOS:
			go = Instantiate( prefabPlatformIOS ).gameObject;
			break;
		case NorvitiaPlatform.PlatformType.GooglePlay:
			go = Instantiate( prefabPlatformGooglePlay ).gameObject;
			break;

        case NorvitiaPlatform.PlatformType.PC:
            go = Instantiate( prefabPlatformDesktop ).gameObject;
            break;

		case NorvitiaPlatform.PlatformType.Amazon:
		case NorvitiaPlatform.PlatformType.AmazonUnderground:
			go = Instantiate( prefabPlatformAmazon ).gameObject;
			break;

        case NorvitiaPlatform.PlatformType.MacAppStore:
            go = Instantiate(prefabPlatformMac).gameObject;
            break;

        case NorvitiaPlatform.PlatformType.WindowsUniversal:
            go = Instantiate(prefabPlatformWindowsUniversal).gameObject;
            break;
		}

		if( go != null ) {
			DontDestroyOnLoad( go );
		}
	}

    private void ButtonNorvitiaDemoBanner() {
		Globals.menuAdminBehavior.StartTransition( MenuAdminBehavior.MenuType.Upgrade );
	}

	/// <summary>
	/// Replaces earlier reminders with up to three new ones, 7, 10 and 14 days out. Outside
	/// 10:00–22:59 the base time becomes 11:00 today. At 23:30 the first reminder is then due in 6
	/// days 11.5 hours, and at 03:00 in 7 days 8 hours; inside the window it keeps the current time
	/// of day.
	/// </summary>
	private void ProcessNotifications() {
		DateTime nowTime = DateTime.Now;
		if( nowTime.Hour < 10 || nowTime.Hour > 22 ) {
			nowTime = new DateTime( DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 11, 0, 0, DateTime.Now.Kind );
		}

		TimeSpan weeklyNotifTime = nowTime.AddDays( 7 ).Subtract( DateTime.Now );
		TimeSpan weeklyNotifTime2 = nowTime.AddDays( 10 ).Subtract( DateTime.Now );
		TimeSpan weeklyNotifTime3 = nowTime.AddDays( 14 ).Subtract( DateTime.Now );
		// An id of -1 means no reminder is stored. Each stored id is cancelled before
		// cancelAllNotifications runs.
		if( Globals.savegame.androidWeeklyNotificationId != -1 ) {
			EtceteraAndroid.cancelNotification( Globals.savegame.androidWeeklyNotificationId );
		}
		if( Globals.savegame.androidWeeklyNotificationId10 != -1 ) {
			EtceteraAndroid.cancelNotification( Globals.savegame.androidWeeklyNotificationId10 );
		}
		if( Globals.savegame.androidWeeklyNotificationId14 != -1 ) {
			EtceteraAndroid.cancelNotification( Globals.savegame.androidWeeklyNotificationId14 );
		}
		EtceteraAndroid.cancelAllNotifications();
		if( Globals.savegame.optionsEnableNotifications ) {
			string theNotif = Globals.textManager.GetText( "notification weekly", String.Empty ).Replace( "#", Globals.GAMENAME );
			AndroidNotificationConfiguration nc = new AndroidNotificationConfiguration( (long) weeklyNotifTime.TotalSeconds, Globals.GAMENAME, theNotif, theNotif );
			nc.extraData = "notification weekly";
			nc.sound = false;
			nc.vibrate = false;
			nc.smallIcon = "notification_small_icon"; // /Assets/Plugins/Android/res/drawable-x/....
			nc.largeIcon = "notification_large_icon";
			nc.secondsFromNow = (long) weeklyNotifTime.TotalSeconds;
			nc.requestCode = -1;
			Globals.savegame.androidWeeklyNotificationId = EtceteraAndroid.scheduleNotification( nc );
			// One configuration object is reused for all three reminders. Only secondsFromNow
			// changes, requestCode is reset to -1 before each schedule call, and each returned id
			// is stored so the next run can cancel it.
			nc.secondsFromNow = (long) weeklyNotifTime2.TotalSeconds;
			nc.requestCode = -1;
			Globals.savegame.androidWeeklyNotificationId10 = EtceteraAndroid.scheduleNotification( nc );
			nc.secondsFromNow = (long) weeklyNotifTime3.TotalSeconds;
			nc.requestCode = -1;
			Globals.savegame.androidWeeklyNotificationId14 = EtceteraAndroid.scheduleNotification( nc );
		}
	}

	/// <summary>
	/// Sends one event to both Flurry and Unity Analytics, wrapping the single value under the key
	/// "Parameter".
	/// </summary>
	public void AnalyticsLogEvent( string name, string parameter ) {
		FlurryAnalyticsLogEventWithParameters(name, new Dictionary<string, object>(){ {"Parameter", parameter} } );
		UnityAnalyticsLogEventWithParameters(name, new Dictionary<string, object>(){ {"Parameter", parameter} } );
	}

	public void AnalyticsLogEventWithParameters( string eventName, Dictionary<string, object> eventParameters ) {
		FlurryAnalyticsLogEventWithParameters(eventName, eventParameters);
		UnityAnalyticsLogEventWithParameters(eventName, eventParameters);
	}

	/// <summary>
	/// Flurry takes string values, so each value passes through Convert.ToString. Any exception
	/// from the conversion or the logging is swallowed and does not reach the caller.
	/// </summary>
	private void FlurryAnalyticsLogEventWithParameters( string eventName, Dictionary<string, object> eventParameters ) {
		try {
			Dictionary<string, string> param = new Dictionary<string, string>();
			foreach( KeyValuePair<string, object> item in eventParameters ) {
				param.Add(item.Key, Convert.ToString(item.Value));
			}
			FlurryAnalytics.logEvent(eventName, param);
		} catch(Exception) {
			// Don't crash inside ... i.e. it "already has been declared once."
		}
	}

	private void UnityAnalyticsLogEventWithParameters( string eventName, Dictionary<string, object> eventParameters ) {
		try {
			// A result other than Ok is only written to the log.
			UnityEngine.Analytics.AnalyticsResult ar = UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventParameters);
			if (ar != UnityEngine.Analytics.AnalyticsResult.Ok)
				Debug.Log("Unity Analytics Failed: " + ar);
		} catch(Exception) {
		}
	}

	/// <summary>
	/// Shows the update note at most once per UPDATE_VERSION. The version is recorded even when
	/// nothing is shown, so a first launch marks the current note as seen without displaying it.
	/// With the xeno flag set the text is UPDATE_MESSAGE, otherwise UPDATE_MESSAGE_FREE.
	/// </summary>
	void ProcessNewsMessage() {
		if( NorvitiaPlatform.HasUpdateMessage() && !Globals.savegame.firstLaunch && Globals.savegame.shownUpdateMessage != Globals.UPDATE_VERSION ) {
			string theMessage; 
			if( Globals.savegame.xeno ) {
				theMessage = Globals.UPDATE_MESSAGE;
			} else {
				theMessage = Globals.UPDATE_MESSAGE_FREE;
			}
			if( kTools.IsValidString( theMessage, 5 ) ) {
				Globals.messageBoxBehavior.Show( MessageBoxBehaviour.MSGBOX_TYPE.OK, theMessage, Globals.textManager.GetText( "OK" ) );
			}
		}
		Globals.savegame.shownUpdateMessage = Globals.UPDATE_VERSION;
	}

	void UpdateKeys() {
		// GetKeyUp fires once, on release, and Escape wins over Menu if both come up in the same
		// frame.
		if( Input.GetKeyUp( KeyCode.Escape ) ) {
			Globals.menuAdminBehavior.BackButtonPressed();
		}
		else if( Input.GetKeyUp( KeyCode.Menu ) ) {
			Globals.menuAdminBehavior.MenuButtonPressed();
		}
	}

    /// <summary>
    /// Sets the xeno flag, saves right away and hides the banner ad; each of these steps is skipped
    /// when its instance is null. For each pack the store reports as bought, it sets the pack flag
    /// and marks both puzzle menus and the custom pack list to be rebuilt.
    /// </summary>
    public void UnlockPurchase() {
		if (NorvitiaNetwork.Instance != null) {
			NorvitiaNetwork.Instance.SetAdCheckUsage (0);
		}
        if( Globals.savegame != null ) {
            Globals.savegame.xeno = true;
        }
        if( Globals.saveManager != null ) {
            Globals.saveManager.Save( true );
        }
        PlayerPrefs.Save();
        if( NorvitiaAdSystem.Instance != null) {
			NorvitiaAdSystem.Instance.HideBannerAd();
        }

		if( Globals.savegame != null && NorvitiaIapSystem.Instance != null) {
	        if( NorvitiaIapSystem.Instance.IsItemPurchased( "wordsearchepic.pack1" ) ) {
	            Globals.savegame.pack1 = true;
	            Globals.menuPuzzles.hasMadeMenu = false;
	            Globals.menuHardPuzzles.hasMadeMenu = false;
	            Globals.menuCustom.refreshPackList = true;
	        }
	        if( NorvitiaIapSystem.Instance.IsItemPurchased( "wordsearchepic.pack2" ) ) {
	            Globals.savegame.pack2 = true;
	            Globals.menuPuzzles.hasMadeMenu = false;
	            Globals.menuHardPuzzles.hasMadeMenu = false;
	            Globals.menuCustom.refreshPackList = true;
	        }
	        if( !Globals.savegame.pack1 && !Globals.savegame.pack2 ) { // (temporary) test to see if a new product ID isn't getting set anywhere.
	            Debug.Log("WARNING: UnlockPurchase() invalid product ID");
	        }
		}
    }

	private void Update() {
		UpdateKeys();
		UpdateWindowResolution();
		UpdateResize();
	}

	public void UpdateWindowResolution() {
	}

	public void ResizedWindow() {
		Globals.norvitiaPlatform.SetGameResolutionScale( gameCamera, tkCamera );

		// Starting the coroutine by name lets StopCoroutine("LateStart") cancel an anchor pass
		// still waiting from an earlier resize, so only the latest pass runs.
		StopCoroutine("LateStart");
		StartCoroutine("LateStart", false);
		Debug.Log("Resized window. " + gameCamera.pixelWidth + "x" + gameCamera.pixelHeight );
	}

	void UpdateResize() {
	}

	void OnOnlineOptionsReturn( bool success ) {
		// The feed forces an update on builds whose version code is at or below forceUpdateVersion;
		// confirming the box quits the app.
		if( OnlineOptions.forceUpdateVersion >= Globals.VERSIONCODE ) {
			Globals.messageBoxBehavior.Show( MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.textManager.GetText( "MUST UPGRADE GAME" ), Globals.textManager.GetText( "OK" ), String.Empty, OnMustUpgradeGameOK );
		}
	}

	void OnMustUpgradeGameOK( MessageBoxBehaviour.MSGBOX_RESULT result ) {
		Application.Quit();
	}

	void OnApplicationQuit() {
		Quitting();
	}

	public void QuitApplication() {
		Quitting();
	}

	/// <summary>
	/// Stores the in-progress puzzle only while the gameplay menu is open and the puzzle is
	/// unfinished, then writes the save. OnApplicationQuit and QuitApplication both come here.
	/// </summary>
	void Quitting() {
		if( Globals.menuAdminBehavior.currentMenu == MenuAdminBehavior.MenuType.Gameplay && !Globals.gameBehavior.isPuzzleStateFinished ) {
			Globals.gameBehavior.SavePuzzleGameplay();
		}
		Globals.saveManager.Save( false );
	}

	/// <summary>
	/// On resume it rechecks the online feed. On pause it stores an unfinished puzzle, and writes
	/// the save once more than 5 seconds have passed since startup and a save manager exists.
	/// </summary>
	void OnApplicationPause( bool becamePaused ) {
	    if( becamePaused == false ) {
			NorvitiaNetwork.Instance.CheckFeed();
		}
		if( becamePaused == true ) {
			if( Globals.menuAdminBehavior.currentMenu == MenuAdminBehavior.MenuType.Gameplay && !Globals.gameBehavior.isPuzzleStateFinished ) {
				Globals.gameBehavior.SavePuzzleGameplay();
			}
			if( Time.time > 5 && Globals.saveManager != null ) {
				Globals.saveManager.Save( false );
			}
		}
	}

  /// <summary>
  /// When the popup is already showing, only the pending count is replaced, so a burst of calls
  /// shows the latest total without restarting the popup.
  /// </summary>
  public void EarnedStars( int oldStarCount, int newStarCount ) {
		earnedStarsNewCount = newStarCount;
		if( isShowingEarnedStarsWindow ) {
			return;
		}
    hideEarnedStars = false;
    isShowingEarnedStarsWindow = true;
    StartCoroutine( UpdateEarnedStars( oldStarCount ) );
  }

  /// <summary>
  /// Sets the hide flag now and again one second later. The second set also hides a popup that
  /// EarnedStars reopened within that second, because EarnedStars clears the flag when it starts a
  /// new popup.
  /// </summary>
  public void StopShowingEarnedStars() {
    hideEarnedStars = true;
		StartCoroutine( Globals.adminBehavior.DelayedCoroutine( delegate {
			hideEarnedStars = true;
		}, DelayedActionType.Seconds, 1 ) );
  }

  /// <summary>
  /// Shows the old total for 1.2 seconds, then loops. A pending count is displayed and held for 0.3
  /// seconds; otherwise the loop polls every 0.2 seconds. It exits only when hidden with nothing
  /// pending, so a count that arrives together with the hide request is still shown. Once counter
  /// times 0.2 passes 30, about 150 polls, it hides on its own.
  /// </summary>
  IEnumerator UpdateEarnedStars( int oldStarCount ) {
      textEarnedStars.text = oldStarCount.ToString();
      goEarnedStars.SetActive( true );
      yield return new WaitForSeconds( 0.6f );
      yield return new WaitForSeconds( 0.6f );
      float waitTime = 0.2f;
      float counter = 0;
      while( !hideEarnedStars || earnedStarsNewCount > 0 ) {
        if( earnedStarsNewCount > 0 ) {
          textEarnedStars.text = earnedStarsNewCount.ToString();
          earnedStarsNewCount = 0;
          yield return new WaitForSeconds( 0.3f );
        }
        counter++;
        if( counter * waitTime > 30 ) {
          hideEarnedStars = true;
        }
        if( !hideEarnedStars ) {
          yield return new WaitForSeconds( waitTime );
        }
      }
      goEarnedStars.SetActive( false );
      isShowingEarnedStarsWindow = false;
  }

	/// <summary>
	/// Waits as theType says, then runs theAction if it is not null. seconds is read only for the
	/// Seconds type, and with its default of zero the action runs after a WaitForSeconds(0) yield.
	/// </summary>
	public IEnumerator DelayedCoroutine( Action theAction, DelayedActionType theType, float seconds = 0 ) {
		switch( theType ) {
		case DelayedActionType.Seconds:
			yield return new WaitForSeconds( seconds );
			break;
		case DelayedActionType.OneFrame:
			yield return 0;
			break;
		case DelayedActionType.EndOfFrame:
			yield return new WaitForEndOfFrame();
			break;
		}
		if( theAction != null ) {
			theAction();
		}
	}
}
