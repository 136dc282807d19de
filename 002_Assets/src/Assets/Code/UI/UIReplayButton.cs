/*
 * Shows a replay button when a goal is made or a goal-celebration sequence starts, and hides it
 * when that sequence ends or when a click starts a replay. Events are hooked in Start only for
 * managers present at that point and unhooked in OnDestroy. The button appears only where
 * Everyplay reports recording support.
 */
using UnityEngine;

public class UIReplayButton : MonoBehaviour
{
	/// <summary>
	/// Being static, it lets listeners subscribe without a reference to the button; DoClickAction
	/// fires it before starting the replay.
	/// </summary>
	public static System.Action OnReplayButtonClicked = null; // Notification to hide the button. "UIReplayButton" is only public for this event.

	public UISprite m_buttonLeftSprite;
	public UISprite m_buttonRightSprite;

	private AspectRatioResolution m_currentResolution;

	private void Start()
	{
		if( GameManager.HasInstance )
		{
			GameManager.Instance.GetSequenceOverseer.OnSequenceActivated += OnSequenceActivated;
			GameManager.Instance.GetSequenceOverseer.OnSequenceDeactivated += OnSequenceDeactivated;
		}
		if( GameGlobals.BallOut != null )
		{
			GameGlobals.BallOut.EventGoalMade += OnGoalMade;
		}

		m_currentResolution = AspectRatioResolution.GetAspectResolution( AspectRatios.GetAspectRatio() );
	}

	private void OnDestroy()
	{
		if( GameManager.HasInstance )
		{
			GameManager.Instance.GetSequenceOverseer.OnSequenceActivated -= OnSequenceActivated;
			GameManager.Instance.GetSequenceOverseer.OnSequenceDeactivated -= OnSequenceDeactivated;
		}
		if( GameGlobals.BallOut != null )
		{
			GameGlobals.BallOut.EventGoalMade -= OnGoalMade;
		}
	}

	private void OnSequenceActivated( ESequenceType type )
	{
		if( UseInSequence( type ) )
		{
			Show( true );
		}
	}

	private void OnSequenceDeactivated( ESequenceType type )
	{
		if( UseInSequence( type ) )
		{
			Hide();
		}
	}

	private bool UseInSequence( ESequenceType type )
	{
		return type == ESequenceType.GoalCelebration ||
				type == ESequenceType.GameEndGoalCelebration ||
				type == ESequenceType.HalfEndGoalCelebration;
	}

	public void DoClickAction()
	{
		if( OnReplayButtonClicked != null )
		{
			OnReplayButtonClicked();
		}

		ReplayManager.ShowReplay();
		Hide();
	}

	public void Show( bool leftSide )
	{
		// Without recording support the button stays hidden. Show activates the whole GameObject,
		// while Hide only turns off the two sprites and leaves the object active.
		bool isEverPlayRecording = Everyplay.IsRecordingSupported();
		if (isEverPlayRecording)
		{
			gameObject.SetActive( true );
			m_buttonLeftSprite.gameObject.SetActive( leftSide );
			m_buttonRightSprite.gameObject.SetActive( !leftSide );
		} else
		{
			Hide( );
		}
	}

	public void Hide()
	{
		m_buttonLeftSprite.gameObject.SetActive( false );
		m_buttonRightSprite.gameObject.SetActive( false );
	}

	/// <summary>
	/// A goal by a left-side team shows the right sprite, and a goal by the other side shows the
	/// left one.
	/// </summary>
	private void OnGoalMade( Team team, Player player )
	{
		//show replay icon on the opposite side of the goal
		Show( !team.IsLeftSide );
	}
}
