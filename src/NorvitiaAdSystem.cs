using UnityEngine;

/// <summary>
/// Decides when the banner ad shows. No ad network is linked into this build, so it keeps the
/// banner state and logs each change.
/// </summary>
public class NorvitiaAdSystem
{
    private static NorvitiaAdSystem s_Instance = null;

    public static NorvitiaAdSystem Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new NorvitiaAdSystem();
            }
            return s_Instance;
        }
    }

    public bool isShowingBanner { get; private set; }

    public void Setup()
    {
        Debug.Log("NorvitiaAdSystem: Setup");
    }

    public void PreloadInterstitial()
    {
        Debug.Log("NorvitiaAdSystem: PreloadInterstitial");
    }

    /// <summary>
    /// Premium players and the no-ads test group never get a banner.
    /// </summary>
    public void ShowBannerAd(bool animate, bool forceReload)
    {
        if (!Globals.norvitiaPlatform.IsShowingBannerAd() || AbTestNotShowAds())
        {
            HideBannerAd();
            return;
        }

        if (!isShowingBanner)
        {
            isShowingBanner = true;
            Debug.Log("NorvitiaAdSystem: Banner shown");
        }
    }

    public void HideBannerAd()
    {
        if (isShowingBanner)
        {
            isShowingBanner = false;
            Debug.Log("NorvitiaAdSystem: Banner hidden");
        }
    }

    public bool AbTestNotShowAds()
    {
        return Globals.savegame.groupShowAds == 0;
    }
}
