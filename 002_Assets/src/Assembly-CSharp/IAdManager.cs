/// <summary>
/// An ad network, as StaticAdHandler drives it
/// </summary>
public interface IAdManager
{
    /// <summary>
    /// FuseBoxxAdManager, for one, answers false for all banner members and true for interstitials.
    /// </summary>
    bool IsInitialized { get; }
    EAdNetworkCapability NetworkCapability { get; }
    bool SupportsBannerAds { get; }
    bool SupportsInterstitialAds { get; }
    bool IsCurrentlyShowingBannerAd { get; }
    bool IsCurrentlyShowingInterstitialAd { get; }
    bool IsInterstitialAdReady { get; }

    /// <summary>
    /// Success is reported through onDone. In FuseBoxxAdManager, IsInitialized then follows that
    /// result.
    /// </summary>
    void Initialize(AdInitializeEventHandler onDone);
    void Close(AdOnClosedEventHandler onDone);

    void ShowBannerAd(string adUnitId, EAdBannerType bannerType, EAdBannerPosition bannerPosition, AdOnShowEventHandler onShowDone, AdOnClosedEventHandler onAdClosed);
    void HideBannerAd(AdOnShowEventHandler onHideDone);

    /// <summary>
    /// Check IsInterstitialAdReady before ShowInterstitialAd. FuseBoxxAdManager otherwise reports
    /// false through onShowDone and shows nothing.
    /// </summary>
    void PreloadInterstitialAd(string adUnitId, AdPreloadDoneEventHandler onDone);
    void ShowInterstitialAd(AdOnShowEventHandler onShowDone, AdOnClosedEventHandler onAdClosed);
}
