using System;

/// <summary>
/// Shows the replay of the last goal from the Everyplay recording; OnReplayHide when its view closes.
/// </summary>
public static class ReplayManager
{
    public static event Action OnReplayHide;

    /// <summary>
    /// Raises OnReplayHide only when recording is not supported and someone listens; otherwise this
    /// method does nothing.
    /// </summary>
    public static void ShowReplay()
    {
        // Without a recording (Everyplay records nothing here) there is no replay to show: the view closes at once.
        if (!Everyplay.IsRecordingSupported() && OnReplayHide != null)
        {
            OnReplayHide();
        }
    }
}
