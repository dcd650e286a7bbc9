/*
 * Holds process-wide constants and state as static fields, including references to the admin,
 * menu, save, daily and text components that other code assigns and then reads through this class.
 * It also provides small helpers. These pick a bundle identifier and a URL scheme from the current
 * platform type, take the last segment of a path, and project the mouse position into world space
 * through the admin's camera. Others convert between DateTime values and yyyymmdd integers.
 * GetMousePosition works only after adminBehavior and its tkCamera have been assigned.
 */
using UnityEngine;
using Norvitia;

public static class Globals
{
    public static Vector3 POSITION_COMPLETELY_HIDDEN = new Vector3(-5000, -5000, 0);

    public const int CategoryUpdateCounter = 9; 
    public const int NumHardLevels = 900;
    public const int VERSIONCODE = 19;
    public const string VERSION = "1.1.3";
    public const string GAMEID = "wordsearchepic";
    public const string ANDROIDID = "com.norvitia.android.wordsearch";
    public const string IOSID = "com.norvitia.ios.wordsearchepic";
    public const string MACID = "com.norvitia.mac.wordsearchepic";
    public const string MACAPPSTORECATEGORY = "public.app-category.word-games";
    public const string MACAPPSTOREMINOSVERSION = "10.8";
    public const string OSXMINOSVERSION = "10.8";
    public const string GAMENAME = "Word Search Epic";
    public const string COMPANY = "Norvitia Games";
    public const string BUYLINK = "http://www.gamestudio.example/wordsearchepic/";
    public const string UPDATE_MESSAGE = "^cFF0FNew in this version:^cFFFF\n\n- 100 new free hard puzzles.\n\nEnjoy!";
    public const string UPDATE_MESSAGE_FREE = "^cFF0FNew in this version:^cFFFF\n\n- 100 new free hard puzzles.\n\nEnjoy!";
    public const string UPDATE_VERSION = "i";

    public static int UNITY_LAYER_GUI = 8;
    public const float StandardHeight = 960f;
    public const float StandardWidth = 640f;

    public const string TK2DSYSTEM_1X = "1x";
    public const string TK2DSYSTEM_2X = "2x";
    public const string SCENE_MAIN = "Scene Main";
    public const string SCENE_LOADER = "Scene Load";

    public static bool gamePaused = false;

    static int _uniqueGameObjectID = 0;
    /// <summary>
    /// Every read returns a new suffix and increments the counter, so the first read gives " (0)"
    /// and the next " (1)".
    /// </summary>
    public static string uniqueGameObjectID { get { return " (" + _uniqueGameObjectID++ + ")"; } }

    public static AdminBehavior adminBehavior;
    public static MessageBoxBehaviour messageBoxBehavior;
    public static MenuAdminBehavior menuAdminBehavior;
    public static LoadAdminBehavior loadAdminBehavior;
    /// <summary>
    /// letterManager and savegame are created when the class initialises; the other component
    /// fields stay null until some other code assigns them.
    /// </summary>
    public static LetterManager letterManager = new LetterManager();
    public static Norvitia.Savegame savegame = new Norvitia.Savegame();
    public static NorvitiaSaveManager saveManager;
    public static GoalBehavior goalBehavior;
    public static Norvitia.DailyManager dailyManager;
    public static GameBehavior gameBehavior;
    public static NorvitiaPlatform norvitiaPlatform = null;

    public static MenuMain menuMain;
    public static MenuUpgrade menuUpgrade;
    public static MenuGameplay menuGameplay;
    public static MenuPuzzles menuPuzzles;
    public static MenuCustom menuCustom;
    public static MenuCategory menuCategory;
    public static MenuGoals menuGoals;
    public static MenuOptions menuOptions;
    public static MenuCredits menuCredits;
    public static MenuHardPuzzles menuHardPuzzles;
    public static MenuHardCategory menuHardCategory;

    public static TextManager textManager;
    public static LanguageManager languageManager;

    public static bool HasRunInit = false;
    public static bool ScheduledCloudLoad = false;

    public static bool returnToGameplayOnClose = false;
    public static int LevelsPerPack = 100;

    public static string GetBundleIdentifier()
    {
        string bundleid = "com.norvitia.";
        // Both Android stores share one identifier; WebGL, Windows Universal and any other
        // platform build theirs from the "com.norvitia." prefix.
        switch (NorvitiaPlatform.platformType)
        {
            case NorvitiaPlatform.PlatformType.iOS:
                bundleid = IOSID;
                break;
            case NorvitiaPlatform.PlatformType.GooglePlay:
                bundleid = ANDROIDID;
                break;
            case NorvitiaPlatform.PlatformType.Amazon:
                bundleid = ANDROIDID;
                break;
            case NorvitiaPlatform.PlatformType.MacAppStore:
                bundleid = MACID;
                break;
            case NorvitiaPlatform.PlatformType.WebGL:
                bundleid = bundleid + "web.wordsearchepic";
                break;
            case NorvitiaPlatform.PlatformType.WindowsUniversal:
                bundleid = bundleid + "windowsuniversal.wordsearchepic";
                break;
            default:
                bundleid = bundleid + "pc.wordsearchepic";
                break;
        }

        return bundleid;
    }
    

    public static string ExtractWwwFilename(string www)
    {
        // Splits on both slash kinds and drops empty entries, so "a/b/c.png" yields "c.png" and a
        // trailing separator is ignored: "a/b/" yields "b".
        string[] split = www.Split(new string[] { "\\", "/" }, System.StringSplitOptions.RemoveEmptyEntries);
        // A string made only of separators, or an empty one, leaves no entries and returns
        // string.Empty.
        if (split == null || split.Length == 0)
            return string.Empty;
        // GetUpperBound(0) is the last index, which selects the final segment.
        return split[split.GetUpperBound(0)];
    }

    public static Vector3 GetMousePosition(float customZ)
    {
        // customZ is passed as the depth for ScreenToWorldPoint, so callers choose how far in
        // front of the camera the point lands.
        return adminBehavior.tkCamera.GetComponent<Camera>().ScreenToWorldPoint(new Vector3( Input.mousePosition.x, Input.mousePosition.y, customZ));
    }

    public static System.DateTime GetIntDateAsDateTime(int date)
    {
        // Only eight-digit values are parsed; anything else falls back to the current date and
        // time, including the time of day.
        if (date < 10000000 || date > 99999999)
            return System.DateTime.Now;
        else
        {
            System.DateTime theDate = System.DateTime.Now;
            try
            {
                // date / 10000 takes the leading four digits as the year, (date / 100) % 100 the
                // middle two as the month, and date % 100 the last two as the day. An impossible
                // combination such as month 13 throws, and theDate keeps DateTime.Now.
                theDate = new System.DateTime(date / 10000, (date / 100) % 100, date % 100);
            }
            catch (System.Exception)
            {
                
            }
            return theDate;
        }
    }

    public static int GetTodaysDateAsInt()
    {
        return (GetDateAsInt(System.DateTime.Now));
    }

    public static int GetDateAsInt(System.DateTime dt)
    {
        // Packs the date as yyyymmdd, so these integers sort in calendar order and round-trip
        // through GetIntDateAsDateTime.
        return ((dt.Year * 10000) + (dt.Month * 100) + dt.Day);
    }

    public static float GetDateTimeNowAsMinutes()
    {
        // Measures elapsed time from a fixed epoch in the code, so a clock set before that epoch
        // gives a negative value.
        return (float)((System.DateTime.Now - new System.DateTime(2014, 1, 1)).TotalMinutes);
    }

    public static float GetDateTimeNowAsSecs()
    {
        return (float)((System.DateTime.Now - new System.DateTime(2014, 1, 1)).TotalSeconds);
    }

    /// <summary>
    /// Sets the platform specific http or https on urls.
    /// </summary>
    /// <returns>The http URL.</returns>
    /// <param name="url">URL.</param>
    public static string GetHttpsUrl(string url)
    {
		string newUrl = url;
		
		// Null and empty input is returned unchanged before Contains is reached.
		if (string.IsNullOrEmpty(url))
			return url;
		
		// Mac App Store builds turn https into http, and every other platform turns http into
		// https.
		if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore)
		{
            if (newUrl.Contains("https://"))
			{
                // Replace rewrites every occurrence in the string, not only the leading scheme.
                newUrl = newUrl.Replace("https://", "http://");   
			}            
		}
		else
		{
            if (newUrl.Contains("http://"))
			{
                newUrl = newUrl.Replace("http://", "https://");   
			}            
		}
		
		return newUrl;
	}
}
