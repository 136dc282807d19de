/*
 * Truncates a status to 140 characters, or to 115 when an image URL will be added.
 */
using UnityEngine;

public static class TwitterTools
{
    public static string ClampTwitterStatus (string status, bool hasImageUrl = false)
    {
        // A null status is returned unchanged.
        if (status == null) {
            return status;
        }

        if (hasImageUrl) {
            // The check uses >=, so a status of exactly the limit logs a warning but comes back
            // whole. For example, 150 characters without an image become the first 140.
            if (status.Length >= 115) {
                Debug.LogWarning("Twitter status too long, clamping string...");
                return status.Substring(0, 115);
            }
        }
        else {
            if (status.Length >= 140) {
                Debug.LogWarning("Twitter status too long, clamping string...");
                return status.Substring(0, 140);    
            }
        }

        return status;
    }
}
