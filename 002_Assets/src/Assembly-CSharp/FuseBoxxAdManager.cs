/// <summary>
/// Interstitial ads through Fuse's default zone; Fuse shows no banners
/// </summary>
public class FuseBoxxAdManager : IAdManager
{
    /// <summary>
    /// Every request uses this one zone, so the adUnitId arguments are ignored.
    /// </summary>
    private const string ZoneId = "Default";

    private bool m_isInitialized;
    private bool m_isShowingInterstitial;
    private AdPreloadDoneEventHandler m_onPreloadDone;
    private AdOnClosedEventHandler m_onAdClosed;

    public bool IsInitialized { get { return m_isInitialized; } }
    public EAdNetworkCapability NetworkCapability { get { return EAdNetworkCapability.Interstitials; } }
    public bool SupportsBannerAds { get { return false; } }
    public bool SupportsInterstitialAds { get { return true; } }
    public bool IsCurrentlyShowingBannerAd { get { return false; } }
    public bool IsCurrentlyShowingInterstitialAd { get { return m_isShowingInterstitial; } }
    /// <summary>
    /// True only after initialization, and only while the SDK reports an ad available for the zone.
    /// </summary>
    public bool IsInterstitialAdReady { get { return m_isInitialized && FuseSDK.IsAdAvailableForZoneID(ZoneId); } }

    public void Initialize(AdInitializeEventHandler onDone)
    {
        FuseBoxxInitializer.StartSession(delegate(bool success)
        {
            // Handlers are attached only on the first success, so a second successful Initialize
            // does not attach them twice.
            if (success && !m_isInitialized)
            {
                FuseSDK.AdAvailabilityResponse += OnAdAvailabilityResponse;
                FuseSDK.AdWillClose += OnAdWillClose;
            }
            m_isInitialized = success;
            if (onDone != null)
            {
                onDone(success);
            }
        });
    }

    public void Close(AdOnClosedEventHandler onDone)
    {
        // Detaches the SDK handlers, so pending preload and close callbacks are no longer called.
        FuseSDK.AdAvailabilityResponse -= OnAdAvailabilityResponse;
        FuseSDK.AdWillClose -= OnAdWillClose;
        m_isInitialized = false;
        if (onDone != null)
        {
            onDone();
        }
    }

    public void ShowBannerAd(string adUnitId, EAdBannerType bannerType, EAdBannerPosition bannerPosition, AdOnShowEventHandler onShowDone, AdOnClosedEventHandler onAdClosed)
    {
        if (onShowDone != null)
        {
            // Banners are not supported, so the callback always reports false.
            onShowDone(false);
        }
    }

    public void HideBannerAd(AdOnShowEventHandler onHideDone)
    {
        if (onHideDone != null)
        {
            onHideDone(false);
        }
    }

    public void PreloadInterstitialAd(string adUnitId, AdPreloadDoneEventHandler onDone)
    {
        // Only one preload callback is held; a second preload replaces the first one's callback.
        m_onPreloadDone = onDone;
        // The result arrives later through OnAdAvailabilityResponse.
        FuseSDK.PreloadAdForZoneID(ZoneId);
    }

    public void ShowInterstitialAd(AdOnShowEventHandler onShowDone, AdOnClosedEventHandler onAdClosed)
    {
        if (!IsInterstitialAdReady)
        {
            if (onShowDone != null)
            {
                onShowDone(false);
            }
            return;
        }
        // Cleared again in OnAdWillClose.
        m_isShowingInterstitial = true;
        m_onAdClosed = onAdClosed;
        FuseSDK.ShowAdForZoneID(ZoneId);
        if (onShowDone != null)
        {
            // True here means the show request was sent.
            onShowDone(true);
        }
    }

    private void OnAdAvailabilityResponse(bool available, FuseMisc.FuseError error)
    {
        AdPreloadDoneEventHandler onDone = m_onPreloadDone;
        // Cleared before the call, so a preload started inside the callback keeps its own
        // callback.
        m_onPreloadDone = null;
        if (onDone != null)
        {
            onDone(available, false);
        }
    }

    private void OnAdWillClose()
    {
        AdOnClosedEventHandler onClosed = m_onAdClosed;
        m_isShowingInterstitial = false;
        // Cleared before invoking, for the same reason as in OnAdAvailabilityResponse.
        m_onAdClosed = null;
        if (onClosed != null)
        {
            onClosed();
        }
    }
}
