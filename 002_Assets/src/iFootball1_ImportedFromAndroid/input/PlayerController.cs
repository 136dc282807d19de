/*
 * Keeps one controlled player for the user and turns gestures into that player's actions. Ball
 * possession changes assign or release control, and Update releases a player who can no longer be
 * controlled. While the ball is loose, Update asks InputTimer which first-time action the stored
 * input would give the receiver and raises the announce and cancel events when that answer
 * changes. Gestures made during a loose ball are stored in InputTimer, with a tapped target and
 * point kept here, and OnReceived spends them on the player who gets the ball.
 */
using System;
using UnityEngine;

/// <summary>
/// Holds the player the user controls: the player-controlled team's man on the ball, or one assigned. Under AI
/// control (TeamManager.IsPlayerUnderAIControl) it controls no one. Touches come through InputWrapper: taps pass, tackle or dribble, swipes shoot, holds and drags dribble;
/// input made while the ball is on its way becomes a first-time action through InputTimer.
/// </summary>
[RequireComponent(typeof(InputTimer))]
public class PlayerController : MonoBehaviour
{
	public enum EActionType
	{
		None,
		FirstTimePass,
		FirstTimeHoldPass,
		FirstTimeShot,
		FirstTimeDribble,
		Heading,
		HeadingPass,
	}

	public enum EInputType
	{
		None,
		Tap,
		Swipe,
		Hold,
		Drag,
	}

	/// <summary>
	/// Radius in world units for picking a player, the ball or an opponent. It is compared as a
	/// squared distance, so 3 becomes 9.
	/// </summary>
	private const float c_pickRadius = 3.0f;

	public static event Action<EActionType, Vector2> OnPreSpecialActionEvent;
	public static event Action<EActionType> OnPreSpecialCancelled;

	private static PlayerController s_instance = null;

	private Player		m_controlledPlayer = null;
	private InputTimer	m_inputTimer = null;
	/// <summary>
	/// The action last announced, so each change raises one cancel for the old action and one
	/// announce for the new.
	/// </summary>
	private EActionType	m_lastFutureSpecialAction = EActionType.None;

	#region Properties
	public static PlayerController Instance		{ get { return s_instance; } }
	public static bool HasInstance				{ get { return s_instance != null; } }
	public Player ControlledPlayer				{ get { return m_controlledPlayer; } }
	public InputTimer InputTimer				{ get { return m_inputTimer; } }
	public InputTimer.EActionType LastActionTaken	{ get { return m_inputTimer != null ? m_inputTimer.LastActionTaken : InputTimer.EActionType.None; } }
	public EActionType LastFutureSpecialAction	{ get { return m_lastFutureSpecialAction; } }
	#endregion

	private void Awake()
	{
		// A second instance throws, and Instance keeps pointing at the first.
		if (s_instance != null)
		{
			throw new UnityException("PlayerController: Only one instance allowed!");
		}
		s_instance = this;

		m_inputTimer = GetComponent<InputTimer>();
		if (m_inputTimer == null)
		{
			m_inputTimer = gameObject.AddComponent<InputTimer>();
		}
		// Awake runs before OnEnable, so this handler is subscribed before OnReceived and switches
		// control first on each possession change.
		Ball.EventBallPossessionChanged += OnBallPossessionChanged;
	}

	private void OnDestroy()
	{
		Ball.EventBallPossessionChanged -= OnBallPossessionChanged;
		if (s_instance == this)
		{
			s_instance = null;
		}
	}

	private void Update()
	{
		// Control is dropped without clearing input, so a stored first-time action survives.
		if (m_controlledPlayer != null && !CanControl(m_controlledPlayer))
		{
			ReleaseControls(false);
		}

		// Announcements update only while the ball is loose; once someone holds it, the last
		// action stays until ClearSpecialAction is called.
		if (!Ball.HasInstance || !Ball.Instance.IsLoose || m_inputTimer == null || !TeamManager.HasInstance)
		{
			return;
		}

		//! Tell what the user's input will make of a ball on its way to a teammate.
		Player receiver = TeamManager.Instance.PlayerControlledTeam.Receiver;
		// A receiver that can't be controlled yields None, which cancels any earlier announcement.
		EActionType action = (receiver != null && CanControl(receiver)) ? m_inputTimer.GetFutureSpecialAction(true) : EActionType.None;
		if (action != m_lastFutureSpecialAction)
		{
			// The cancel comes before the new announce: FirstTimePass changing to FirstTimeShot
			// raises a cancel for FirstTimePass, then an announce for FirstTimeShot at the
			// receiver's position.
			if (m_lastFutureSpecialAction != EActionType.None && OnPreSpecialCancelled != null)
			{
				OnPreSpecialCancelled(m_lastFutureSpecialAction);
			}
			m_lastFutureSpecialAction = action;
			if (action != EActionType.None && OnPreSpecialActionEvent != null)
			{
				OnPreSpecialActionEvent(action, receiver.Physics.Position);
			}
		}
	}

	private bool CanControl(Player player)
	{
		return player.IsPCPlayer && player.CanBeControlled && !player.IsBenched;
	}

	private void OnBallPossessionChanged(Player player, Player previousPlayer)
	{
		// A ball going loose keeps the current controlled player.
		if (player == null)
		{
			return;
		}

		if (CanControl(player))
		{
			AssignControlledPlayer(player);
		}
		else if (m_controlledPlayer != null && player.Team != m_controlledPlayer.Team)
		{
			ReleaseControls(false);
		}
	}

	public void AssignControlledPlayer(Player player)
	{
		// Null clears control, while a player who can't be controlled is ignored and the current
		// one stays.
		if (player != null && !CanControl(player))
		{
			return;
		}
		m_controlledPlayer = player;
	}

	/// <summary>
	/// Lets go of the controlled player; clearInput also forgets the input given so far.
	/// </summary>
	public void ReleaseControls(bool clearInput = true)
	{
		m_controlledPlayer = null;
		if (clearInput)
		{
			ClearSpecialAction(true);
		}
	}

	/// <summary>
	/// Cancels the first-time action announced for the coming ball; resetInput also drops its target in InputTimer.
	/// </summary>
	public void ClearSpecialAction(bool resetInput = false)
	{
		if (m_lastFutureSpecialAction != EActionType.None && OnPreSpecialCancelled != null)
		{
			OnPreSpecialCancelled(m_lastFutureSpecialAction);
		}
		m_lastFutureSpecialAction = EActionType.None;

		if (resetInput && m_inputTimer != null)
		{
			m_inputTimer.ResetTarget();
		}
	}

	/// <summary>
	/// The shot force a swipe of the given speed gives (GameSettings' swipe speed range in three steps).
	/// </summary>
	public Ball.EShotForce CalculateSwipeForceFactorFromSpeed(float swipeSpeed)
	{
		GameSettings.Settings settings = GameSettings.Current;
		// The denominator is at least 1, so equal min and max don't divide by zero. With a range
		// of 100 to 400, speed 250 gives 150/300 = 0.5, Middle. Speeds below the minimum give Low
		// and speeds above the maximum give High.
		float factor = (swipeSpeed - settings.minSwipeSpeed) / Mathf.Max(1f, settings.maxSwipeSpeed - settings.minSwipeSpeed);
		if (factor < 1f / 3f)
		{
			return Ball.EShotForce.Low;
		}
		return factor < 2f / 3f ? Ball.EShotForce.Middle : Ball.EShotForce.High;
	}

	/// <summary>
	/// The user-team player tapped by the gesture, if any. tappedPosition is the tap on the pitch;
	/// tappedGoToBall is true when the tap was on the ball.
	/// </summary>
	public Player GetPickedPlayer(Gesture gesture, out Vector2? tappedPosition, out bool tappedGoToBall)
	{
		Vector2 point = MathHelper.ConvertInputPosToWorld(gesture);
		tappedPosition = point;
		// The out values are set before any player is searched, so a tap on empty pitch still
		// returns its point.
		tappedGoToBall = Ball.HasInstance && (Ball.Instance.Position - point).sqrMagnitude <= c_pickRadius * c_pickRadius;

		Player picked = null;
		// Starting at the squared radius admits only players inside it, and the nearest wins.
		// Because the test is <=, a later player at an equal distance replaces an earlier one.
		float best = c_pickRadius * c_pickRadius;
		if (TeamManager.HasInstance)
		{
			foreach (Player player in TeamManager.Instance.PlayerControlledTeam.FieldPlayers)
			{
				float distance = (player.Physics.Position - point).sqrMagnitude;
				if (distance <= best && CanControl(player))
				{
					best = distance;
					picked = player;
				}
			}
		}
		return picked;
	}

	#region Input
	/// <summary>
	/// Target and point of a tap made during a loose ball, spent by OnReceived.
	/// </summary>
	private Player m_firstTimeTarget;
	private Vector2 m_firstTimePoint;

	private void OnEnable()
	{
		InputWrapper.EventTap += OnTap;
		InputWrapper.EventSwipeEnd += OnSwipeEnd;
		InputWrapper.EventHold += OnHoldGesture;
		InputWrapper.EventDrag += OnDragGesture;
		Ball.EventBallPossessionChanged += OnReceived;
	}

	private void OnDisable()
	{
		InputWrapper.EventTap -= OnTap;
		InputWrapper.EventSwipeEnd -= OnSwipeEnd;
		InputWrapper.EventHold -= OnHoldGesture;
		InputWrapper.EventDrag -= OnDragGesture;
		Ball.EventBallPossessionChanged -= OnReceived;
	}

	private void LateUpdate()
	{
		if (m_controlledPlayer != null && Ball.HasInstance && Ball.Instance.PlayerInPossession == m_controlledPlayer)
		{
			// Runs after every Update, and only while the controlled player holds the ball.
			m_controlledPlayer.UpdateControlledPlayerBehavior();
		}
	}

	private bool InputActive { get { return TeamManager.HasInstance && !TeamManager.Instance.IsPlayerUnderAIControl(); } }
	private bool HasBall { get { return m_controlledPlayer != null && Ball.Instance.PlayerInPossession == m_controlledPlayer; } }

	private void OnTap(Gesture gesture)
	{
		if (!InputActive) return;
		Vector2? point; bool goToBall;
		Player picked = GetPickedPlayer(gesture, out point, out goToBall);
		Player owner = Ball.Instance.PlayerInPossession;
		Team pcTeam = TeamManager.Instance.PlayerControlledTeam;
		if (HasBall)
		{
			// Tapping another controllable teammate passes to him; tapping anywhere else, or the
			// holder himself, sets a dribble destination.
			if (picked != null && picked != m_controlledPlayer) m_controlledPlayer.RequestPass(picked);
			else m_controlledPlayer.SetDribbleDestination(point.Value);
		}
		else if (owner != null && owner.Team != pcTeam)
		{
			if ((owner.Physics.Position - point.Value).sqrMagnitude <= c_pickRadius * c_pickRadius)
			{
				// The teammate closest to the opponent holder is asked to defend. If that teammate
				// can't be controlled, control stays where it was, but he is still told to defend.
				Player defender = pcTeam.FindClosestPlayer(owner.Physics.Position);
				if (defender != null)
				{
					AssignControlledPlayer(defender);
					defender.SetDefending(owner);
				}
			}
		}
		else if (owner == null)
		{
			// The direction from the ball is stored. A null picked player still records the point,
			// which a first-time dribble uses.
			m_inputTimer.InputReceived(EInputType.Tap, point.Value - (Vector2)Ball.Instance.Position);
			m_firstTimeTarget = picked;
			m_firstTimePoint = point.Value;
		}
	}

	private void OnSwipeEnd(Gesture gesture, Vector2 start, Vector2 end, Vector2 direction, float time, float curve)
	{
		if (!InputActive) return;
		Vector2 swipe = end - start;
		if (HasBall)
		{
			Team opponents = TeamManager.Instance.GetOpposingTeam(m_controlledPlayer.Team);
			// Speed is length over time, with time floored at 0.01 to avoid dividing by zero: 300
			// units in 0.5 gives 600.
			m_controlledPlayer.RequestShoot(direction, opponents.GoalCenterPos, CalculateSwipeForceFactorFromSpeed(swipe.magnitude / Mathf.Max(time, 0.01f)), curve);
		}
		else if (Ball.Instance.IsLoose)
		{
			// A loose-ball swipe is stored as direction, speed and curve; the strength and curve
			// are read back on reception for a first-time shot or header.
			m_inputTimer.InputReceived(EInputType.Swipe, swipe.normalized, swipe.magnitude / Mathf.Max(time, 0.01f), curve);
		}
	}

	private void OnHoldGesture(Gesture gesture) { DribbleTo(gesture); }
	private void OnDragGesture(Gesture gesture, float distance, Vector2 direction) { DribbleTo(gesture); }

	private void DribbleTo(Gesture gesture)
	{
		if (InputActive && HasBall) m_controlledPlayer.SetDribbleDestination(MathHelper.ConvertInputPosToWorld(gesture));
	}

	private void OnReceived(Player player, Player previous)
	{
		if (player == null || !CanControl(player)) return;
		Vector2 dir; float stamp;
		// InputTimer decides from the stored input which action, direction and timestamp this
		// reception gets.
		EActionType action = m_inputTimer.PerformSpecialAction(player, out dir, out stamp);
		// A pass needs a stored target other than the receiver. Without one, nothing is requested
		// and the player simply keeps the ball.
		if (action == EActionType.FirstTimePass && m_firstTimeTarget != null && m_firstTimeTarget != player) player.RequestPass(m_firstTimeTarget, true);
		else if (action == EActionType.FirstTimeShot)
		{
			Team opponents = TeamManager.Instance.GetOpposingTeam(player.Team);
			player.RequestShoot(dir, opponents.GoalCenterPos, CalculateSwipeForceFactorFromSpeed(m_inputTimer.LastSwipeStrength), m_inputTimer.LastSwipeCurveAngle, true);
		}
		else if (action == EActionType.FirstTimeDribble) player.SetDribbleDestination(m_firstTimePoint);
		else if (action == EActionType.HeadingPass && m_firstTimeTarget != null && m_firstTimeTarget != player) player.RequestHeadingPass(m_firstTimeTarget);
		else if (action == EActionType.Heading)
		{
			Team opponents = TeamManager.Instance.GetOpposingTeam(player.Team);
			player.RequestHeadingShot(dir, opponents.GoalCenterPos, CalculateSwipeForceFactorFromSpeed(m_inputTimer.LastSwipeStrength), m_inputTimer.LastSwipeCurveAngle);
		}
		// The target is cleared after each controllable reception, so a tap is used once.
		// m_firstTimePoint is not cleared; the next tap overwrites it.
		m_firstTimeTarget = null;
	}
	#endregion
}
