using System;
using UnityEngine;

/// <summary>
/// Holds the player the user controls: the player-controlled team's man on the ball, or one assigned. Under AI
/// control (TeamManager.IsPlayerUnderAIControl) it controls no one. Touches themselves come through InputWrapper.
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

	private const float c_pickRadius = 3.0f;

	public static event Action<EActionType, Vector2> OnPreSpecialActionEvent;
	public static event Action<EActionType> OnPreSpecialCancelled;

	private static PlayerController s_instance = null;

	private Player		m_controlledPlayer = null;
	private InputTimer	m_inputTimer = null;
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
		if (m_controlledPlayer != null && !CanControl(m_controlledPlayer))
		{
			ReleaseControls(false);
		}

		if (!Ball.HasInstance || !Ball.Instance.IsLoose || m_inputTimer == null || !TeamManager.HasInstance)
		{
			return;
		}

		//! Tell what the user's input will make of a ball on its way to a teammate.
		Player receiver = TeamManager.Instance.PlayerControlledTeam.Receiver;
		EActionType action = (receiver != null && CanControl(receiver)) ? m_inputTimer.GetFutureSpecialAction(true) : EActionType.None;
		if (action != m_lastFutureSpecialAction)
		{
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
		tappedGoToBall = Ball.HasInstance && (Ball.Instance.Position - point).sqrMagnitude <= c_pickRadius * c_pickRadius;

		Player picked = null;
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
}
