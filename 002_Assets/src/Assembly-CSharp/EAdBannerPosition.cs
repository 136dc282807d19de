/// <summary>
/// Where a banner ad is placed on the screen
/// </summary>
public enum EAdBannerPosition
{
    /// <summary>
    /// Passed to ShowBannerAd. FuseBoxxAdManager ignores it, as it shows no banners.
    /// </summary>
    Top,
    Bottom
}
