/// <summary>
/// Banner ad sizes
/// </summary>
public enum EAdBannerType
{
    /// <summary>
    /// Chosen per ShowBannerAd call. Networks without banners ignore it.
    /// </summary>
    Standard,
    Smart
}
