using UnityEngine;

namespace Velverix.Utilities
{
    /// <summary>
    /// Loads the asset on every call; nothing is cached between calls.
    /// </summary>
    public static class ApplicationEx
    {
        // The build's version number, from the BuildVersion text asset in Resources when there is one.
        public static string BuildVersion()
        {
            Velverix.Utilities.BuildVersion version = ScriptableObject.CreateInstance<Velverix.Utilities.BuildVersion>();
            TextAsset asset = Resources.Load(Velverix.Utilities.BuildVersion.AssetName) as TextAsset;
            if (asset != null)
            {
                // Trimmed so a trailing newline or spaces in the text file do not reach
                // ParseVersion.
                version.ParseVersion(asset.text.Trim());
            }
            else
            {
                version.SetDefault();
            }
            return version.GetVersionNumber();
        }
    }
}
