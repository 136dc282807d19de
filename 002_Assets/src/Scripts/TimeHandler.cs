using UnityEngine;

/// <summary>
/// The game's time scale (fast-forwarding sequences, the tutorial). While the game is paused (Time.timeScale 0)
/// a change waits in a queue (TimeScale gives it); a forced change ends the pause, with the queued scale if any.
/// </summary>
public static class TimeHandler
{
    /// <summary>
    /// Negative means nothing is queued.
    /// </summary>
    private static float s_queuedTimeScale = -1f;

    /// <summary>
    /// Whether players move at their top speed (while the time is warped).
    /// </summary>
    public static bool UsePlayerMaxSpeed { get; set; }

    public static float TimeScale
    {
        get { return s_queuedTimeScale >= 0f ? s_queuedTimeScale : Time.timeScale; }
    }

    public static void SetTimeScale(float timeScale, bool force = false)
    {
        // Approximately, so a scale near zero counts as paused.
        bool paused = Mathf.Approximately(Time.timeScale, 0f);

        if (paused && !force)
        {
            s_queuedTimeScale = timeScale;
            return;
        }

        // Forcing out of a pause prefers the queued scale to the one given.
        Time.timeScale = paused && s_queuedTimeScale >= 0f ? s_queuedTimeScale : timeScale;
        s_queuedTimeScale = -1f;
    }

    public static void ClearQueuedTimeScale()
    {
        s_queuedTimeScale = -1f;
    }
}
