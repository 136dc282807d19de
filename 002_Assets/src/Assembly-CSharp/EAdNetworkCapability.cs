/// <summary>
/// The kinds of ads an ad network can show
/// </summary>
public enum EAdNetworkCapability
{
    Banners,
    Interstitials,
    /// <summary>
    /// FuseBoxxAdManager reports Interstitials, matching its SupportsBannerAds false and
    /// SupportsInterstitialAds true.
    /// </summary>
    BannersAndInterstitials
}
