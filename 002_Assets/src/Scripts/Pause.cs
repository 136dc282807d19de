using UnityEngine;
using System;

/// <summary>
/// Handles global pausing of gameplay by disabling time passing and input.
/// </summary>
public class Pause : MonoBehaviour
{
    public static Action<bool> OnPause = null;

    private static Pause instance;

    private float savedTimeScale = 1;
    private bool savedPlayerControllerState = true;

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        instance = null;
    }

    /// <summary>
    /// Check if the game is currently paused.
    /// </summary>
    public static bool IsGamePaused()
    {
        // Paused means a time scale of zero, whoever set it.
        return Mathf.Approximately(Time.timeScale, 0);
    }

    /// <summary>
    /// Pause the game.
    /// </summary>
    public static void PauseGame()
    {
        // A repeated pause returns here, so the saved scale is not overwritten with zero.
        if (instance == null || IsGamePaused())
            return;
        instance.savedTimeScale = TimeHandler.TimeScale;
        instance.savedPlayerControllerState = PlayerController.Instance.enabled;

        InputWrapper.Instance.enabled = false;
        PlayerController.Instance.enabled = false;
        Time.timeScale = 0;

        if (OnPause != null)
            OnPause(true);
    }

    /// <summary>
    /// Resume the game.
    /// </summary>
    public static void ResumeGame()
    {
        // There is no paused check. Resuming when not paused applies the last saved scale (1 at
        // first) and re-enables input.
        if (instance == null )
            return;

        TimeHandler.SetTimeScale(instance.savedTimeScale, true);

        if (PlayerController.HasInstance)
            PlayerController.Instance.enabled = instance.savedPlayerControllerState;

        if (InputWrapper.HasInstance)
            InputWrapper.Instance.enabled = true;

        if (OnPause != null)
            OnPause(false);
    }
}
