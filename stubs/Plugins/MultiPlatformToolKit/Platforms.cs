// Stand-in for Multi-Platform ToolKit's Platform and Platforms: the platform the game runs as (its Android build).
public enum Platform
{
    Android,
    iPhone,
    iPhoneRetina,
    iPhone5
}

public static class Platforms
{
    public static Platform platform
    {
        // Always Android in this stub.
        get { return Platform.Android; }
    }

    // Platforms with many screen sizes pick their layout by aspect ratio; the fixed iPhone sizes do not.
    public static bool IsPlatformAspectBased(string platformName)
    {
        return !platformName.StartsWith("iPhone");
    }
}
