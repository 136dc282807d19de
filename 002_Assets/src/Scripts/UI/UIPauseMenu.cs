/*
 * Pause overlay whose active state follows the game's pause state. TogglePause either pauses and
 * shows the menu or resumes and hides it, and Escape while paused unpauses. Enabling hides the
 * substitutions button and remembers whether it was showing; disabling restores it only if the
 * player's team still has substitutions. RegisterCallbacks hides the pause button during replays
 * and closes the menu when an interstitial ad shows; UnregisterCallbacks removes the same three
 * handlers.
 */
using UnityEngine;


public class UIPauseMenu : MonoBehaviour
{
    public GameObject				m_pauseButton;
    public GameObject				m_subsButton;
    public UIReplayButton			m_replayButton;
	public UICameraZoomSelectSpin	m_cameraSpin;

	bool							m_subsButtonWasActive;

	public void RegisterCallbacks()
	{
		StaticAdHandler.OnInterstitialShow	+= OnInterstitialAdShown;
		UIReplayButton.OnReplayButtonClicked+= OnReplayButtonClicked;
		ReplayManager.OnReplayHide			+= OnReplayViewHide;
	}

	public void UnregisterCallbacks()
	{
		StaticAdHandler.OnInterstitialShow	-= OnInterstitialAdShown;
		UIReplayButton.OnReplayButtonClicked-= OnReplayButtonClicked;
		ReplayManager.OnReplayHide			-= OnReplayViewHide;
	}

	public void TogglePause()
    {
        if (!Pause.IsGamePaused())
        {
			Pause.PauseGame();
            gameObject.SetActive(true);
        }
        else
        {
            Pause.ResumeGame();
            m_pauseButton.SetActive(true);
            gameObject.SetActive(false);
        }
    }

	public void Unpause()
	{
		if (Pause.IsGamePaused())
			Pause.ResumeGame();

		gameObject.SetActive(false);
	}

	private void Update()
	{
		if (Pause.IsGamePaused() && Input.GetKeyDown(KeyCode.Escape))
		{
			Unpause();
			return;
		}
	}

	void OnEnable()
	{
		// Captured before hiding the button so OnDisable can restore the earlier state.
		m_subsButtonWasActive = m_subsButton.activeSelf;
		m_pauseButton.GetComponent<UISprite>().color = Color.white;
		m_subsButton.SetActive(false);
		m_replayButton.Show(true);
		m_cameraSpin.enabled = true;
	}
	
	void OnDisable()
	{
		// The pause button is drawn half transparent while the menu is closed and opaque white
		// while it is open.
		m_pauseButton.GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 0.5f);
		m_replayButton.Hide();
		// Skipped when no TeamManager exists; the argument is true when the home team is player
		// controlled.
		if (TeamManager.HasInstance && SubstitutionManager.TeamHasSubstitutionLeft(TeamManager.Instance.HomeTeam.IsPlayerControlled))
			m_subsButton.SetActive(m_subsButtonWasActive);
	}

	private void OnReplayButtonClicked()
	{
		m_pauseButton.SetActive(false);
	}

	private void OnReplayViewHide()
	{
		m_pauseButton.SetActive(true);
	}

	private void OnInterstitialAdShown()
	{
		// Hide the pause menu when interstitial ad shows in the pause menu.
		if (gameObject.activeSelf)
		{
			// Only hides the menu; the game is not resumed here.
			gameObject.SetActive(false);
		}
	}
}
