/*
 * Holds the one scene-wide MainGUI that other code reaches through the static Instance to show or
 * hide the in-match GUI pieces: intro, outro, scoreboard, cup board, game information, indicators,
 * substitution panel and button, and pause menu. Awake claims the static slot, hooks substitution
 * start and hides the pause menu. Start, which runs after every Awake, sets up the substitution UI
 * and the intro and hooks application pause. A substitution start opens the panel and listens for
 * its end. Going back clears pending substitutions, closes the panel and polls each frame until
 * none remain before reporting the substitution done.
 */
using UnityEngine;
using System.Collections;

public class MainGUI : MonoBehaviour 
{
	#region Exposed editor parameters
	public IntroScreenMenu m_introScreen;
	public GameObject m_outroScreenObject;
	public GameObject m_scoreBoardObject;
	public GameObject m_uiCupMessageBoardObject;
	public SubstitutionUI m_substitutionUIScript;
	public UIRequestSubsButton m_substitutionButton;
	public GameInformationMenu m_gameInformationMenuScript;
	public UIPlayerIndicators m_playerIndicatorScript;
	public UIPauseMenu m_pauseMenu;
	public GameObject m_tacticsButton;
	public GameObject m_topLeftAnchor;
	public GameObject m_centerAnchor;
	public GameObject m_bottomAnchor;
	#endregion
	
	#region Private members
	private static MainGUI s_instance = null;
	#endregion
	
	//--------------------------------------------------------------------------------------
	public static MainGUI Instance 
	{
		// Throws when no MainGUI has woken yet, or when the one that did was destroyed; callers
		// that may run then should test HasInstance first.
		get
		{
			if (s_instance == null) 
			{
				throw new UnityException("MainGUI: Missing instance!");
			}
			return s_instance;
		}
	}
	
	//--------------------------------------------------------------------------------------
	public static bool HasInstance 
	{
		get
		{
			return s_instance != null;
		}
	}
	
	//--------------------------------------------------------------------------------------
	void Awake() 
	{
		if (s_instance != null) 
		{
			// A second MainGUI throws here before it subscribes to anything, so the first stays
			// the instance and it alone gets substitution events.
			throw new UnityException("MainGUI: Only one instance allowed!");
		}
		
		s_instance = this;

		SubstitutionManager.EventSubstitutionStart += OnSubstitutionStart;
        m_pauseMenu.RegisterCallbacks( );
        // The pause menu starts hidden; OnPause(true) is what shows it.
        m_pauseMenu.gameObject.SetActive( false );
    }

    //--------------------------------------------------------------------------------------
    void Start( )
    {
        // Done in Start so that the Awake of every scene object has already run when TeamManager
        // and the intro are used.
        m_substitutionUIScript.Initialize(TeamManager.Instance.PlayerControlledTeam);
        m_introScreen.Setup();
        ApplicationTunnel.OnPause += OnPause;
    }

    //--------------------------------------------------------------------------------------
    void Update( )
    {
		// Escape can only pause, never resume: it is ignored while the game is paused or while the
		// pause button is hidden in the hierarchy.
		if( !Pause.IsGamePaused() 
			&& m_pauseMenu.m_pauseButton.activeInHierarchy && Input.GetKeyDown(KeyCode.Escape) )
		{
            OnPause(true);
        }
    }
	
	//--------------------------------------------------------------------------------------
	void OnPause(bool pause)
	{
		// A resume request is ignored while the pause menu is still open, so the game stays paused
		// until the menu itself is closed.
		if (pause)
		{
			Pause.PauseGame();
			m_pauseMenu.gameObject.SetActive(true);
			ShowOrHideTimeAndControlledPlayer(true);
		}
		else if (!m_pauseMenu.gameObject.activeSelf)
		{
			Pause.ResumeGame();
		}
    }

    //--------------------------------------------------------------------------------------
    void OnDestroy( )
    {
		SubstitutionManager.EventSubstitutionStart -= OnSubstitutionStart;
		// Removing a handler that was never added does nothing for a C# event, so this is harmless
		// when no substitution started.
		SubstitutionManager.EventSubstitutionDone -= OnSubstitutionDone;
        ApplicationTunnel.OnPause -= OnPause;
        m_pauseMenu.UnregisterCallbacks( );
    }

    //--------------------------------------------------------------------------------------
    void OnSubstitutionStart( Team team )
    {
        // We need to make sure we don't pause anything here but still
        // prevent any action from happening until the user has made a decision

        m_substitutionUIScript.Activate( );
		SubstitutionManager.EventSubstitutionDone -= OnSubstitutionDone;
		// Removing before adding keeps exactly one subscription, so repeated substitution starts
		// don't make OnSubstitutionDone run several times.
		SubstitutionManager.EventSubstitutionDone += OnSubstitutionDone;
    }

    //--------------------------------------------------------------------------------------
    void OnSubstitutionDone( Team team )
    {
        m_substitutionUIScript.Deactivate();
    }

    //--------------------------------------------------------------------------------------
    public void HideTacticsButton( )
    {
        m_tacticsButton.SetActive( false );
    }

    #region - Show/Hide MainMenu
    public void ShowOrHideIntroScreen(bool showIntroScreen)
	{
		if (m_introScreen != null)
		{
			if (showIntroScreen)
			{
				m_introScreen.gameObject.SetActive(showIntroScreen); 
			}
			else
			{
				m_introScreen.gameObject.GetComponent<IntroScreenMenu>().FadeOutAndDisable();
			}
		}
	}
	
	//--------------------------------------------------------------------------------------
	public void ShowOrHideOutroScreen(bool showOutroScreen)
	{
		if (m_outroScreenObject != null)
		{
			if (showOutroScreen)
			{
				m_outroScreenObject.SetActive(showOutroScreen);
			}
			else
			{
				m_outroScreenObject.GetComponent<OutroScreenMenu>().FadeOutAndDisable();
			}
		}
	}
	
	//--------------------------------------------------------------------------------------
	public void ShowOrHideScoreBoardObject(bool showScoreBoard, bool hideInstantly = false)
	{
		if (m_scoreBoardObject != null)
		{
			ScoreBoardMenu scoreBoardMenu = m_scoreBoardObject.GetComponent<ScoreBoardMenu>();
			if (showScoreBoard)
			{
				m_scoreBoardObject.SetActive(showScoreBoard);
			}
            else
            {
				if (!hideInstantly)
				{
					scoreBoardMenu.FadeOutAndDisable();
				}
				else
				{
					m_scoreBoardObject.SetActive(false);
				}
            }
		}
	}
	
	//--------------------------------------------------------------------------------------
	public void ShowOrHideCupMessageBoard(bool showMessageBoard)
	{
		// Unlike the other show/hide methods this one has no null check, so the board must be
		// assigned.
		if (showMessageBoard)
		{
			m_uiCupMessageBoardObject.SetActive(true);
		}
		else
		{
			m_uiCupMessageBoardObject.SetActive(false);
		}
	}

	//--------------------------------------------------------------------------------------
	public void ShowOrHideTimeAndControlledPlayer(bool show)
	{
		if (m_gameInformationMenuScript != null)
		{
			// The substitution button follows the time display, but only when the game information
			// script is assigned.
			ShowOrHideSubsButton(show);
			if (show)
			{
				m_gameInformationMenuScript.ShowTimeAndControlledPlayer();		
			}
			else
			{	
				m_gameInformationMenuScript.HideTimeAndControlledPlayer();
			}
		}
	}
	
	//--------------------------------------------------------------------------------------
	public void FlashInformationScore(bool flashHomeTeam, bool flashAwayTeam, float time)
	{
		m_gameInformationMenuScript.FlashScore(flashHomeTeam, flashAwayTeam, time);
	}
	
	//--------------------------------------------------------------------------------------
	public void DisableIndicators()
	{
		if (m_playerIndicatorScript != null)
		{
			m_playerIndicatorScript.DisablePlayerIndicators();
		}
	}
	
	//--------------------------------------------------------------------------------------
	public void ShowOrHideSubsButton(bool show)
	{
		if (m_substitutionButton != null)
		{
			// Hiding always applies. Showing applies only when substitutions are allowed;
			// otherwise the button keeps its current state, so a hidden button stays hidden.
			if (!show || show && m_substitutionButton.CanMakeSubstitutions())
			{
				m_substitutionButton.gameObject.SetActive(show);
			}
		}
	}

	#endregion
	
	//--------------------------------------------------------------------------------------
	public void SubstitutionWasMade()
	{
		m_substitutionUIScript.SubstitutionWasMade();
	}

	public void SubstitutionGoBack( )
	{
		// Pending substitutions are cleared first, then the substitution UI is told a substitution
		// was made.
		SubstitutionManager.ClearPending( );
		SubstitutionWasMade( );

		StartCoroutine( PollSubstitutionEnd( ) );
	}

	private System.Collections.IEnumerator PollSubstitutionEnd( )
	{
		m_substitutionUIScript.Deactivate( );

		// A null list ends the wait at once; otherwise it checks again at the end of each frame
		// until the list is empty.
		while ( SubstitutionManager.PendingSubstitutions != null && SubstitutionManager.PendingSubstitutions.Count > 0 )
		{
			yield return new WaitForEndOfFrame( );
		}

		// The done handler is detached first; the panel was already deactivated when polling
		// began.
		SubstitutionManager.EventSubstitutionDone -= OnSubstitutionDone;
		SubstitutionManager.SubstitutionDone( );
	}
}
