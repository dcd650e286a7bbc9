/*
 * Handles rating prompts and two remote text downloads, a feed and a code file, from one object
 * kept across scene loads and reached through the static Instance. CheckFeed and CheckCode build a
 * per-platform URL, stop every running coroutine, then start DownloadFile, which sets the shared
 * downloadingFile, and a waiter that polls it each second and hands the text to a parser. Because
 * both checks stop all coroutines first, only one download is awaited at a time and any pending
 * rating prompt is cancelled. The feed parser splits the file into named sections; the code parser
 * reads key=value lines.
 */
using UnityEngine;
using System.Collections;
using System;
using PathologicalGames;
using Norvitia;

public class NorvitiaNetwork : MonoBehaviour
{
    public const string ASKRATE_URL_IOS = "itms-apps://itunes.apple.com/app/idYOUR_IOS_APP_ID?action=write-review";
    public const string ASKRATE_URL_AMAZON = "http://www.amazon.com/gp/mas/dl/android?p=YOUR_PACKAGE_NAME";
    public const string ASKRATE_URL_ANDROID = "market://details?id=YOUR_PACKAGE_NAME";
    public const string ASKRATE_URL_MACAPPSTORE = "macappstore://itunes.apple.com/us/app/word-search-epic/idYOUR_MAC_APP_ID?ls=1&mt=12";
    public const string ASKRATE_URL_WINDOWSUNIVERSAL = "http://www.studio.example/wordsearchepic/";
    /// <summary>
    /// The minimum rateAskCount before AskRate may show the prompt.
    /// </summary>
    public const int ASKRATE_COUNT = 6;

    // How many activities before checking the ad feed
    public const int ADSCHECK_COUNT = 6;
    /// <summary>
    /// PlayerPrefs key for the count of processed feeds, which is compared with ADSCHECK_COUNT.
    /// </summary>
    public const String KEY_ADSCHECKUSAGE = "FeedAdsCheckUsage";

    private static NorvitiaNetwork s_Instance = null;
    /// <summary>
    /// Shared by DownloadFile, which sets it, and the waiter coroutines, which clear it once the
    /// request is done.
    /// </summary>
    private WWW downloadingFile;
    /// <summary>
    /// Starts one hour in the past so the first CheckFeed passes its 60-minute gate.
    /// </summary>
    private DateTime lastCheckTime = DateTime.Now.Subtract(new TimeSpan(1, 0, 0));

    public const string FEED_URL_SUFFIX = "wordsearchepic";
    public const string FEED_URL_PREFIX = "https://cdn.studio.example/app/feed/wordsearchepic/";

    public void Awake()
    {
        // Survives scene loads, so Instance keeps finding the same object.
        DontDestroyOnLoad(gameObject);
    }

    public static NorvitiaNetwork Instance
    {
        get
        {
            // Looked up on first use and cached. Outside the editor, a missing object simply
            // yields null.
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType(typeof(NorvitiaNetwork)) as NorvitiaNetwork;

                if (s_Instance == null && Application.isEditor)
                {
                    Debug.LogError("Could not locate a NorvitiaNetwork object. You have to have exactly one NorvitiaNetwork in the scene.");
                }
            }

            return s_Instance;
        }
    }

    // Ask user to rate
    public void AskRate(bool showMessage)
    {
        if (NorvitiaPlatform.IsRateBuild() == false)
        {
            // No way to rate
            return;
        }

        // The count grows only while rateShow is set. Once it reaches ASKRATE_COUNT, every later
        // call with showMessage and showrating == 1 shows the prompt again.
        if (Globals.savegame.rateShow == true)
        {
            Globals.savegame.rateAskCount++;

            if (Globals.savegame.rateAskCount >= ASKRATE_COUNT && OnlineOptions.showrating == 1 && showMessage)
            {
                // Show the rating message box; a download in progress runs on.
                StopCoroutine("ThreadShowMessageBox");
                StartCoroutine("ThreadShowMessageBox");
            }
        }
    }

    IEnumerator ThreadShowMessageBox()
    {
        // Waits one second of scaled game time before showing the rate box.
        yield return new WaitForSeconds(1);

        Globals.messageBoxBehavior.Show(MessageBoxBehaviour.MSGBOX_TYPE.RATE, "", "", "", null, null, false);
    }

    // Get url to rate
    public string GetUrlRateReview()
    {
        string url = string.Empty;

        // Platforms not listed here, such as PC, get an empty string.
        switch (NorvitiaPlatform.platformType)
        {
            case NorvitiaPlatform.PlatformType.iOS:
                url = ASKRATE_URL_IOS;
                break;
            case NorvitiaPlatform.PlatformType.Amazon:
                url = ASKRATE_URL_AMAZON;
                break;
            case NorvitiaPlatform.PlatformType.GooglePlay:
                url = ASKRATE_URL_ANDROID;
                break;
            case NorvitiaPlatform.PlatformType.WindowsUniversal:
                url = ASKRATE_URL_WINDOWSUNIVERSAL;
                break;
            case NorvitiaPlatform.PlatformType.MacAppStore:
                url = ASKRATE_URL_MACAPPSTORE;
                break;
        }

        return url;
    }
    
    // Create check feed url string
    string GetUrlCheckFeed()
    {
        string url = string.Empty;
        string smallurl = string.Empty;

        // Unlisted platforms add no prefix, giving FEED_URL_PREFIX followed straight by the file
        // name.
        switch (NorvitiaPlatform.platformType)
        {
            case NorvitiaPlatform.PlatformType.Amazon:
                smallurl = "amazon_";
                break;
            case NorvitiaPlatform.PlatformType.GooglePlay:
                smallurl = "android_";
                break;
            case NorvitiaPlatform.PlatformType.iOS:
                smallurl = "ios_";
                break;
            case NorvitiaPlatform.PlatformType.MacAppStore:
                smallurl = "macappstore_";
                break;
            case NorvitiaPlatform.PlatformType.WindowsUniversal:
                smallurl = "windowsuniversal_";
                break;
            case NorvitiaPlatform.PlatformType.PC:
                smallurl = "desktop_";
                break;
        }

        // Example: GooglePlay with xeno set gives FEED_URL_PREFIX followed by
        // android_full_feed.txt; without xeno it gives android_feed.txt.
        url = FEED_URL_PREFIX + smallurl + (Globals.savegame.xeno ? "full_" : "") + "feed.txt";

        return url;
    }

    // Create check code url string
    string GetUrlCheckCode()
    {
        string url = string.Empty;
        string smallurl = string.Empty;

        switch (NorvitiaPlatform.platformType)
        {
            case NorvitiaPlatform.PlatformType.Amazon:
                smallurl = "amazon_";
                break;
            case NorvitiaPlatform.PlatformType.GooglePlay:
                smallurl = "android_";
                break;
            case NorvitiaPlatform.PlatformType.iOS:
                smallurl = "ios_";
                break;
            case NorvitiaPlatform.PlatformType.MacAppStore:
                smallurl = "macappstore_";
                break;
            case NorvitiaPlatform.PlatformType.WindowsUniversal:
                smallurl = "windowsuniversal_";
                break;
            case NorvitiaPlatform.PlatformType.PC:
                smallurl = "desktop_";
                break;
        }

        // Same pattern as the feed URL but ending in code.txt, for example ios_code.txt on iOS
        // without xeno.
        url = FEED_URL_PREFIX + smallurl + (Globals.savegame.xeno ? "full_" : "") + "code.txt";

        return url;
    }

    // Check for new feed
    public void CheckFeed()
    {
        if (NorvitiaPlatform.IsPortalBuild())
        {
            return;
        }

        if (!NorvitiaPlatform.HasNorvitiaFeed())
        {
            return;
        }

        TimeSpan ts = DateTime.Now.Subtract(lastCheckTime);

        // Feed checks run at most once an hour: a call 30 minutes after the last accepted one
        // returns here.
        if(ts.TotalMinutes < 60)
        {
            return;
        }

        // The time is recorded before the download, so a failed download still waits out the full
        // hour.
        lastCheckTime = DateTime.Now;

        var url = Globals.GetHttpsUrl(GetUrlCheckFeed());

        if (!string.IsNullOrEmpty(url))
        {
            // Cancels any running download waiter and a pending rating prompt, so only this
            // download is awaited.
            StopAllCoroutines();

            // DownloadFile must start first: it assigns downloadingFile before its first yield, so
            // the waiter finds the field already set.
            StartCoroutine(DownloadFile(url));
            StartCoroutine(WaitForDownloadFeed());
        }
    }

    // Check for new code
    public void CheckCode()
    {
        if (NorvitiaPlatform.IsPortalBuild())
        {
            return;
        }

        if (!NorvitiaPlatform.HasNorvitiaCode())
        {
            return;
        }

        var url = Globals.GetHttpsUrl(GetUrlCheckCode());

        if (!String.IsNullOrEmpty(url))
        {
            StopAllCoroutines();

            // Same start order as CheckFeed, but code checks have no hourly throttle.
            StartCoroutine(DownloadFile(url));
            StartCoroutine(WaitForDownloadCode());
        }
    }
    
    // Thread to download file
    IEnumerator DownloadFile(string file)
    {
        // The request is kept in the field so the waiter can read isDone, error and text.
        downloadingFile = new WWW(file);

        yield return downloadingFile;
    }

    // Thread to wait for file download
    IEnumerator WaitForDownloadFeed()
    {
        bool finished = false;

        while (!finished)
        {
            if (downloadingFile != null)
            {
                // Polls once per second until the request is done.
                yield return new WaitForSeconds(1);

                if (downloadingFile != null && downloadingFile.isDone)
                {		
                    string error = downloadingFile.error;
                    // The text is read only when there is no error; otherwise it is empty.
                    string text = String.IsNullOrEmpty(error) ? downloadingFile.text : string.Empty;
                    finished = true;
                    // Clearing the field ends this cycle; the next check assigns a new request.
                    downloadingFile = null;

                    if (error == null && text != null)
                    {
                        // A body that reports an internal server error, in any letter case, is
                        // ignored.
                        if (!text.ToLower().Contains("internal server error"))
                        {
                            ProcessTextFile(text);
                        }
                    }
                }
            }
        }
    }

    // Thread to wait for file download
    IEnumerator WaitForDownloadCode()
    {
        bool finished = false;

        while (!finished)
        {
            if (downloadingFile != null)
            {
                yield return new WaitForSeconds(1);

                // Same polling as the feed waiter, ending in the code parser.
                if (downloadingFile != null && downloadingFile.isDone)
                {
                    string error = downloadingFile.error;
                    string text = String.IsNullOrEmpty(error) ? downloadingFile.text : string.Empty;
                    finished = true;
                    downloadingFile = null;

                    if (error == null && text != null)
                    {
                        if (!text.ToLower().Contains("internal server error"))
                        {
                            ProcessTextFileCode(text);
                        }
                    }
                }
            }
        }
    }

    // Process the feed file
    void ProcessTextFile(string fileContents)
    {
        // An empty body does nothing.
        if (fileContents != string.Empty)
        {
            // Remove double new lines
            fileContents = fileContents.Replace("\n\n", "\n");
            // Line endings are unified to a single newline so one split handles every source.
            fileContents = fileContents.Replace("\r\n", "\n");
            fileContents = fileContents.Replace("\r", "\n");

            string[] lineContents = fileContents.Split(new string[] { "\n" }, StringSplitOptions.None);
            string lineString = string.Empty;
            string name = string.Empty;
            string subset = string.Empty;
            string interstitialFile = string.Empty;
            string bannerFile = string.Empty;
            string optionsFile = string.Empty;

            int i = 0;

            while (i <= lineContents.GetUpperBound(0))
            {
                if (i == 0)
                {
                    i++;

                    // Skip file brand line
                    continue;
                }

                // Name
                name = lineContents[i];
                i++;

                // A line starting with [ opens a section. The lines after it, up to the next [
                // line or the end, become subset joined by newlines. Example: the lines [options],
                // a=1, b=2, [banner], x give the options text a=1 and b=2 on two lines, and the
                // banner text x.
                if (name.StartsWith("[") && i <= lineContents.GetUpperBound(0))
                {
                    // Subset
                    lineString = lineContents[i];
                    subset = string.Empty;

                    while (!lineString.StartsWith("["))
                    {
                        if (subset != string.Empty)
                        {
                            subset += "\n";
                        }

                        subset += lineString;

                        // Go down next line
                        i++;

                        if (i > lineContents.GetUpperBound(0))
                        {
                            lineString = string.Empty;
                            break;
                        }
                        else
                        {
                            lineString = lineContents[i];
                        }
                    }
                }

                // Properly remove new lines from end
                while (subset.EndsWith("\r") || subset.EndsWith("\n"))
                {
                    subset = subset.Remove(subset.Length - 1);
                }

                // Section names match by substring, ignoring case, so [Banner Ads] also sets
                // bannerFile; a later matching section replaces an earlier one.
                if (name.ToLower().Contains("interstitial"))
                {
                    interstitialFile = subset;
                }

                if (name.ToLower().Contains("banner"))
                {
                    bannerFile = subset;
                }

                if (name.ToLower().Contains("options"))
                {
                    optionsFile = subset;
                }
            }

            // Options are applied before the update and forced-update checks that read them.
            if (!string.IsNullOrEmpty(optionsFile))
            {
                OnlineOptions.ProcessText(optionsFile);
            }

            // The update check fires once per new value. Only values above this build's version
            // code show the message.
            if (OnlineOptions.updatecheck > 1 && Globals.VERSIONCODE < OnlineOptions.updatecheck && Globals.savegame.lastUpdateCheck != OnlineOptions.updatecheck)
            {
                Globals.savegame.lastUpdateCheck = OnlineOptions.updatecheck;

                Globals.messageBoxBehavior.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.textManager.GetText("MESSAGE NEW UPDATE", ""), Globals.textManager.GetText("OK", ""), "", null, null, false);
            }

            // The forced-update check comes after the update message, so its box is the one left open.
            Globals.adminBehavior.SendMessage("OnOnlineOptionsReturn", !string.IsNullOrEmpty(optionsFile));

            // Do ad feed gathering
            // Get count of activity done
            int usage = PlayerPrefs.GetInt(KEY_ADSCHECKUSAGE);
            // Each processed non-empty feed raises the stored count by one.
            usage++;
            // Ad feeds apply only once the count reaches six and only after more than 12 completed
            // puzzles. A count of 6 with 12 puzzles skips them; with 13 puzzles they apply.
            SetAdCheckUsage(usage);
                
            // Check if it's time to updat ad feed
            if (usage >= ADSCHECK_COUNT &&
                Globals.savegame.numPuzzlesCompleted > 12)
            {
                // Do ad check update
                if (!string.IsNullOrEmpty(interstitialFile))
                {
                    // Each ad section is passed on only when this feed contains it.
                    Globals.adminBehavior.norvitiaInterstitial.ProcessTextFile(interstitialFile);
                }

                if (!string.IsNullOrEmpty(bannerFile))
                {
                    Globals.adminBehavior.norvitiaBanner.ProcessTextFile(bannerFile);
                }
            }
        }
    }

    // Save and update the count usage
    public void SetAdCheckUsage(int checkUsage)
    {
        // Writes the count straight to PlayerPrefs; since the method is public, callers can lower
        // the count to restart the countdown.
        PlayerPrefs.SetInt(KEY_ADSCHECKUSAGE, checkUsage);
    }

    // Process the code file
    void ProcessTextFileCode(string fileContents)
    {
        // Each line is split at =, and lines without = are skipped.
        if (fileContents != string.Empty)
        {
            // Remove double new lines
            fileContents = fileContents.Replace("\n\n", "\n");
            fileContents = fileContents.Replace("\r\n", "\n");
            fileContents = fileContents.Replace("\r", "\n");

            string[] lineContents = fileContents.Split(new string[] { "\n" }, StringSplitOptions.None);

            string lineString = string.Empty;

            bool doThankYou = false;

            for (int i = 0; i <= lineContents.GetUpperBound(0); i++)
            {
                lineString = lineContents[i];

                string[] valueContents = lineString.Split(new string[] { "=" }, StringSplitOptions.None);

                // Needs at least two parts; for a=b=c only a and b are read.
                if (valueContents.GetUpperBound(0) >= 1)
                {
                    // Key and value are compared case-insensitively, so XENO=TRUE also unlocks.
                    if (valueContents[0].ToLower() == "xeno" &&
                        valueContents[1].ToLower() == "true")
                    {
                        Globals.adminBehavior.UnlockPurchase();
                        doThankYou = true;
                    }
                    else if (valueContents[0].ToLower() == "stars")
                    {
                        // Add some stars
                        Globals.savegame.score = kTools.TryParseInt(valueContents[1], Globals.savegame.score);

                        // The stars line sets the score outright, with the current score passed as
                        // the second argument to the parse, and it counts as an update.
                        doThankYou = true;
                    }
                }
            }

            // One Updated! box covers all recognised lines in the file.
            if (doThankYou)
            {
                Globals.messageBoxBehavior.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, "Updated!", Globals.textManager.GetText("OK", ""), "", null, null, false);
            }
        }
    }
}
