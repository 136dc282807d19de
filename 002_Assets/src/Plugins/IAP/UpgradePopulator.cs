/// <summary>
/// The store settings of the build. CustomBundle is the prefix the iOS store puts before the product ids;
/// empty while the ids are given whole.
/// </summary>
public static class UpgradePopulator
{
    /// <summary>
    /// Static and writable; left empty, the ids get no prefix.
    /// </summary>
    public static string CustomBundle = string.Empty;
}
