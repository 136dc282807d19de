using UnityEngine;
using System;

/// <summary>
/// Passes the application's messages on to whoever listens, without being a MonoBehaviour themselves.
/// </summary>
public class ApplicationTunnel : MonoBehaviour
{
    /// <summary>
    /// The app went to the background (true) or came back (false).
    /// </summary>
    public static event Action<bool> OnPause;

    private void OnApplicationPause(bool paused)
    {
        // Null when nobody listens. The event is static, so listeners stay subscribed until they
        // remove themselves.
        if (OnPause != null)
        {
            OnPause(paused);
        }
    }
}
