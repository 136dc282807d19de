/*
 * Waits for a pass and then makes it. A human team picks a receiver or a point by tapping or
 * holding, while an AI team waits m_aiWaitTime seconds and chooses a receiver itself. Gesture
 * handlers store the receiver, direction or destination and set m_inputReceived; WaitForAction,
 * run each frame, clears that flag and calls DoAction, which subclasses override. Gestures are
 * subscribed in Setup and OnEnable and unsubscribed once input is taken and on disable or destroy.
 */
using UnityEngine;

public class PassActionAI : TemporaryPlayerAI
{
	/// <summary>
	/// Set by a gesture handler and cleared by WaitForAction when it acts on it.
	/// </summary>
	protected bool m_inputReceived;
	protected Player m_intendedReceiver;
	/// <summary>
	/// Seconds an AI-controlled passer waits before passing, counted down by frame time in
	/// WaitForAction.
	/// </summary>
	protected float m_aiWaitTime = 1f;
	protected Vector2 m_passDirection = Vector2.zero;
	/// <summary>
	/// Target of a pass to open ground, used when no receiver is set.
	/// </summary>
	protected Vector2 m_passDestination = Vector2.zero;

	public float WaitTime
	{
		get => m_aiWaitTime;
		set => m_aiWaitTime = value;
	}

	public override void Setup(Player player, Vector2 targetPosition)
	{
		base.Setup(player, targetPosition);
		// Only a human-controlled player listens to gestures.
		if (player.IsPCPlayer)
		{
			InputWrapper.EventTap += OnGotTap;
			InputWrapper.EventHold += OnGotLongTap;
		}
	}

	protected override void OnEnable()
	{
		if (m_player != null)
		{
			if (m_player.IsPCPlayer)
			{
				InputWrapper.EventTap += OnGotTap;
				InputWrapper.EventHold += OnGotLongTap;
			}
		}
		base.OnEnable();
	}

	protected override void OnDisable()
	{
		InputWrapper.EventTap -= OnGotTap;
		InputWrapper.EventHold -= OnGotLongTap;
		base.OnDisable();
	}

	private void OnGotTap(Gesture gesture)
	{
		if (Pause.IsGamePaused())
		{
			return;
		}

		Vector2? tappedPosition = new Vector2?();
        bool tappedGoToBall = false;

        Player tappedPlayer = PlayerController.Instance.GetPickedPlayer(gesture, out tappedPosition, out tappedGoToBall);

		// Kill last routine when a new tap is Received, in case 0.1 still not done
		// it happens very often when the user spam tap to act fast in first second of game
		// Whitout this stop we are stuck in the Delay Routine
		StopAllCoroutines();

        // A tap with no picked position is delayed 0.1 s and then treated as a tap on the passer,
        // if the delay did not run past 0.11 s and the game is not paused. For example, a tap at
        // 10.00 and a callback at 10.12 with a 0.016 frame gives 0.104, so it counts.
        if (!tappedPosition.HasValue)
        {
			float timeTapped = Time.realtimeSinceStartup;

			StartCoroutine(DelayRoutine(0.1f, () => {
					if(Time.realtimeSinceStartup - timeTapped - Time.unscaledDeltaTime <= 0.11f
						&& !Pause.IsGamePaused()) // not too long since started the tap
					{
						HandleTap(m_player.Physics.Position, m_player);
					}
				}));
		}
		else
		{
			HandleTap(tappedPosition, tappedPlayer);
		}
	}

	private void HandleTap(Vector2? tappedPosition, Player player)
	{
		// Tapping the passer picks the teammate closest to the tapped point.
		if (player == m_player)
		{
			player = m_player.Team.FindClosestPlayer(tappedPosition.Value, false, m_player, false);
		}
		// Only a teammate becomes the receiver; both gesture events are then dropped so later taps
		// cannot change the choice.
		if (player != null && player.Team == m_player.Team)
		{
			m_intendedReceiver = player;
			m_passDirection = (m_intendedReceiver.Physics.Position - m_player.Physics.Position).normalized;
			m_inputReceived = true;
			InputWrapper.EventTap -= OnGotTap;
			InputWrapper.EventHold -= OnGotLongTap;
		}
		// Every tap, accepted or not, refreshes the input timer.
		if (PlayerController.HasInstance && PlayerController.Instance.InputTimer != null)
		{
			Debug.Log("PassActionAI - Refresh InputTimer");
			PlayerController.Instance.InputTimer.InputReceived(PlayerController.EInputType.Tap,Vector2.zero);
		}
	}

	private void OnGotLongTap(Gesture gesture)
	{
		Vector2? tappedPosition = new Vector2?();
        bool tappedGoToBall = false;

        Player tappedPlayer = PlayerController.Instance.GetPickedPlayer(gesture, out tappedPosition, out tappedGoToBall);
		// A hold on a teammate sets a receiver, and a hold on empty ground sets a pass
		// destination.
		if (tappedPlayer != null && tappedPlayer != m_player && tappedPlayer.Team == m_player.Team)
		{
			m_intendedReceiver = tappedPlayer;
			m_passDirection = (m_intendedReceiver.Physics.Position - m_player.Physics.Position).normalized;
			m_inputReceived = true;
			InputWrapper.EventTap -= OnGotTap;
			InputWrapper.EventHold -= OnGotLongTap;
		}
		else if (tappedPlayer == null && tappedPosition.HasValue)
		{
			m_passDestination = tappedPosition.Value;
			m_passDirection = (m_passDestination - m_player.Physics.Position).normalized;
			m_inputReceived = true;
			InputWrapper.EventTap -= OnGotTap;
			InputWrapper.EventHold -= OnGotLongTap;
		}
		if (PlayerController.HasInstance && PlayerController.Instance.InputTimer != null)
		{
			Debug.Log("PassActionAI - Refresh InputTimer");
			PlayerController.Instance.InputTimer.InputReceived(PlayerController.EInputType.Hold,Vector2.zero);
		}
	}

	/// <summary>
	/// Returns true while the passer still holds the ball.
	/// </summary>
	public override bool WaitForAction()
	{
		if (m_playerControlledTeam)
		{
			if (m_inputReceived)
			{
				m_inputReceived = false;
				DoAction();
			}
		}
		else if (m_aiWaitTime > 0f)
		{
			// AI side: counts down by frame time and passes once the timer is no longer positive.
			m_aiWaitTime -= Time.deltaTime;
		}
		else
		{
			DoAction();
		}
		return Ball.Instance.PlayerInPossession == m_player;
	}

	protected virtual void DoAction()
	{
		if (m_playerControlledTeam)
		{
			DoControlledPlayerAction();
		}
		else
		{
			DoAIPlayerAction();
		}
	}

	protected virtual void DoControlledPlayerAction()
	{
		// A receiver takes priority over a point, and ForcePass follows the request.
		if (m_intendedReceiver != null)
		{
			m_player.RequestPass(m_intendedReceiver);
		}
		else
		{
			m_player.RequestPassToPoint(m_passDestination);
		}
		m_player.ForcePass();
	}

	protected virtual void DoAIPlayerAction()
	{
		Team team = TeamManager.Instance.TeamMembership(m_player);
		Player intendedReceiver = null;
		// There is a 35% chance to search with FindPass; if it is not tried or finds nobody, the
		// pass goes to the closest teammate.
		if (Random.Range(0f, 1f) <= 0.35f)
		{
			team.FindPass(m_player, false, out intendedReceiver,false);
		}
		if (intendedReceiver == null)
		{
			intendedReceiver = team.FindClosestTeamMate(m_player);
		}
		m_player.RequestPass(intendedReceiver);
		m_player.ForcePass();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		InputWrapper.EventTap -= OnGotTap;
		InputWrapper.EventHold -= OnGotLongTap;
	}

	/// <summary>
	/// WaitForSeconds counts scaled game time before onDone runs.
	/// </summary>
	private System.Collections.IEnumerator DelayRoutine(float time, System.Action onDone)
	{
		yield return new WaitForSeconds(time);
		onDone();
	}
}
