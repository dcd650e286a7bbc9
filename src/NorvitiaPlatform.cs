/*
 * Sets up platform-specific services when constructed and answers questions about the running
 * platform, screen and network. The static platformType chooses which init method the constructor
 * runs and also drives the static feature checks. Construction needs Globals.adminBehavior already
 * set, since the platform behaviour is spawned first. The ad and in-app purchase systems are set
 * up last, each only if its instance exists. Screen sizes are read from the tk2d camera on each
 * access.
 */
using System;
using Prime31;
using UnityEngine;

public class NorvitiaPlatform
{
    public enum PlatformType
    {
        /// <summary>
        /// iOS, GooglePlay and Amazon take 0, 1 and 2 by position. The other members have explicit
        /// numbers, which stay the same if members are reordered.
        /// </summary>
        iOS,
        GooglePlay,
        Amazon,
        PC = 5,
        MacAppStore = 6,
        Web = 12,
        WindowsUniversal = 15,
        AmazonUnderground = 16,
        WebGL = 17,
        MacSteam = 18,
        None = 100,
    }

    public static PlatformType platformType = PlatformType.GooglePlay;
    private bool allowChangeOfFramerate = false;
    /// <summary>
    /// The layout size comes from Globals when the object is created; LetterManager divides this
    /// width into 11 cells.
    /// </summary>
    public float OriginalScreenWidth = Globals.StandardWidth;
    public float OriginalScreenHeight = Globals.StandardHeight;
    public float AdHeight = 100f;

    public NorvitiaPlatform()
    {
        Globals.adminBehavior.SpawnPlatformBehavior();

        // GooglePlay and Amazon share one init. Web, AmazonUnderground, WebGL, MacSteam and None
        // fall to the default case and run none.
        switch (NorvitiaPlatform.platformType)
        {
            case PlatformType.iOS:
                this.InitIOS();
                break;
            case PlatformType.GooglePlay:
                this.InitAndroid();
                break;
            case PlatformType.Amazon:
                this.InitAndroid();
                break;
            case PlatformType.MacAppStore:
                this.InitMacAppStore();
                break;
            case PlatformType.PC:
                this.InitDesktop();
                break;
            case PlatformType.WindowsUniversal:
                this.InitWindowsUniversal();
                break;
            default:
                // Do Nothing
                break;
        }

        if (NorvitiaAdSystem.Instance != null)
        {
            NorvitiaAdSystem.Instance.Setup();
        }

        if (NorvitiaIapSystem.Instance != null)
        {
            NorvitiaIapSystem.Instance.Setup(this);
        }
    }

    public float ScreenWidth
    {
        get
        {
            // Size of the camera's view in pixels, read again on each call.
            return Globals.adminBehavior.tkCamera.GetComponent<Camera>().pixelWidth;
        }
    }

    public float ScreenHeight
    {
        get
        {
            return Globals.adminBehavior.tkCamera.GetComponent<Camera>().pixelHeight;
        }
    }

    public float ScreenExtentsWidth
    {
        get
        {
            return Globals.adminBehavior.tkCamera.ScreenExtents.width;
        }
    }

    public float ScreenExtentsHeight
    {
        get
        {
            return Globals.adminBehavior.tkCamera.ScreenExtents.height;
        }
    }

    public void SetHigherFramerate()
    {
        if (this.allowChangeOfFramerate)
        {
            Application.targetFrameRate = 60;
            // vSyncCount 1 waits for every vertical blank and 2 for every second one, so a 60 Hz
            // display runs at 60 or 30 frames per second.
            QualitySettings.vSyncCount = 1;
        }
    }

    public void SetLowerFramerate()
    {
        if (this.allowChangeOfFramerate)
        {
            Application.targetFrameRate = 30;
            QualitySettings.vSyncCount = 2;
        }
    }

    public bool IsShowingBannerAd()
    {
        // Always the opposite of IsPremiumVersion, since both read the same saved flag.
        return !Globals.savegame.xeno;
    }

    void InitIOS()
    {
    }

    void InitDesktop()
    {
    }

    void InitMacAppStore()
    {
    }

    private void InitAndroid()
    {
        FlurryAnalytics.startSession("YOUR_FLURRY_API_KEY", false);
    }

    void InitWindowsUniversal()
    {
    }

    public void SetGameResolutionScale(Camera theCamera, tk2dCamera thetk2dCamera)
    {
        // Only the first resolution override is changed, so the camera needs at least one.
        // FitWidth scales the content to fill the screen width.
        thetk2dCamera.resolutionOverride[0].autoScaleMode = tk2dCameraResolutionOverride.AutoScaleMode.FitWidth;
    }

    public static bool HasBelowMountainLion()
    {
        string OS = SystemInfo.operatingSystem;

        // Versions 10.4 to 10.7 count as below Mountain Lion, while HasBelowLion stops at 10.6.
        return OS.Contains("Mac OS X 10.4") || OS.Contains("Mac OS X 10.5") || OS.Contains("Mac OS X 10.6") || OS.Contains("Mac OS X 10.7");
    }

    public static bool HasBelowLion()
    {
        string OS = SystemInfo.operatingSystem;

        return OS.Contains("Mac OS X 10.4") || OS.Contains("Mac OS X 10.5") || OS.Contains("Mac OS X 10.6");
    }

    public static bool HasBelowIos5()
    {
        string OS = SystemInfo.operatingSystem;

        // The dot after the major version keeps "iPhone OS 1." from matching 10 and later.
        return OS.Contains("iPhone OS 1.") || OS.Contains("iPhone OS 2.") || OS.Contains("iPhone OS 3.") || OS.Contains("iPhone OS 4.");
    }

    public static bool HasBelowIos6()
    {
        string OS = SystemInfo.operatingSystem;

        return OS.Contains("iPhone OS 1.") || OS.Contains("iPhone OS 2.") || OS.Contains("iPhone OS 3.") || OS.Contains("iPhone OS 4.") || OS.Contains("iPhone OS 5.");
    }

    public static bool IsPortalBuild()
    {
        return false;
    }

    public static bool IsDesktopBuild()
    {
        // Only PC counts as desktop here, not MacAppStore or MacSteam.
        return (NorvitiaPlatform.platformType == PlatformType.PC);
    }

    public static bool IsNorvitiaBannerEnabled()
    {
        // Of these four platforms, only MacAppStore and WindowsUniversal are also in the
        // five-platform set tested below.
        return (NorvitiaPlatform.platformType == PlatformType.WindowsUniversal || NorvitiaPlatform.platformType == PlatformType.MacAppStore || NorvitiaPlatform.platformType == PlatformType.PC || NorvitiaPlatform.platformType == PlatformType.Web);
    }

    public static bool IsRateBuild()
    {
        // IsRateBuild, HasUpdateMessage, HasNorvitiaFeed and HasNorvitiaCode all test the same
        // five platforms, listed in different orders.
        return (NorvitiaPlatform.platformType == PlatformType.GooglePlay || NorvitiaPlatform.platformType == PlatformType.Amazon || NorvitiaPlatform.platformType == PlatformType.iOS || NorvitiaPlatform.platformType == PlatformType.MacAppStore || NorvitiaPlatform.platformType == PlatformType.WindowsUniversal);
    }

    public static bool HasUpdateMessage()
    {
        return (NorvitiaPlatform.platformType == PlatformType.Amazon || NorvitiaPlatform.platformType == PlatformType.GooglePlay || NorvitiaPlatform.platformType == PlatformType.iOS || NorvitiaPlatform.platformType == PlatformType.MacAppStore || NorvitiaPlatform.platformType == PlatformType.WindowsUniversal);
    }

    public static bool HasNorvitiaFeed()
    {
        return (NorvitiaPlatform.platformType == PlatformType.Amazon || NorvitiaPlatform.platformType == PlatformType.GooglePlay || NorvitiaPlatform.platformType == PlatformType.iOS || NorvitiaPlatform.platformType == PlatformType.MacAppStore || NorvitiaPlatform.platformType == PlatformType.WindowsUniversal);
    }

    public static bool HasNorvitiaCode()
    {
        return (NorvitiaPlatform.platformType == PlatformType.Amazon || NorvitiaPlatform.platformType == PlatformType.GooglePlay || NorvitiaPlatform.platformType == PlatformType.iOS || NorvitiaPlatform.platformType == PlatformType.MacAppStore || NorvitiaPlatform.platformType == PlatformType.WindowsUniversal);
    }

    public bool IsPremiumVersion()
    {
        return Globals.savegame.xeno;
    }

    public string ReadTextFile(string filename)
    {
        // Target type text/utf-8: use Resources.Load
        TextAsset file = Resources.Load(filename) as TextAsset;

        // Resources.Load takes a path under a Resources folder without its extension, and the
        // as-cast gives null for a non-text asset. A missing or non-text asset returns null here,
        // which callers must handle.
        if (file == null || file.text == null)
        {
            Debug.Log("ReadFile Resources version, null returned: " + filename);
            return null;
        }
        else
        {
            return file.text;
        }

    }

    public bool IsInternetAvailable()
    {
        // Reports only that a network connection type is available, not that any server answers.
        return (Application.internetReachability != NetworkReachability.NotReachable);
    }

}
