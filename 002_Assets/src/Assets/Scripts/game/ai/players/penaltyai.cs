/*
 * Penalty taker that runs at the ball and shoots when it touches it. A human taker must swipe
 * first, and the swipe's direction, speed-based force and curve are stored for the shot. An AI
 * taker counts as ready at once and shoots at a random point across the goal frame with random
 * curve and force. Setup turns off the regular PlayerAI and faces the opposite goal.
 */
using UnityEngine;

public class PenaltyShotAI : TemporaryPlayerAI
{
	private float m_runTime;
	private Ball.EShotForce m_shootForceLevel;
	private float m_shootCurveAngle;
	private bool m_hasSwiped;
	private Goal m_targetGoal;
	private Vector2 m_swipeDirection = Vector2.zero;
	private Vector2 m_shotTarget = Vector2.zero;

	public float AICurveRange { get; set; }

	/// <summary>
	/// Does not call base.Setup, so m_playerControlledTeam follows IsPCPlayer alone.
	/// </summary>
	public override void Setup(Player player, Vector2 targetPosition)
	{
		m_player = player;
		m_player.GetComponent<PlayerAI>().enabled = false;
		m_playerControlledTeam = player.IsPCPlayer;
		SetTargetPosition(targetPosition);
		m_targetGoal = (m_player.IsOnLeftSide ? GameGlobals.Pitch.RightGoal : GameGlobals.Pitch.LeftGoal);
		m_player.Physics.UpdateFacingDirection(m_targetGoal.GoalLineCenterPoint);
		if (m_playerControlledTeam)
		{
			InputWrapper.EventSwipeEnd += OnSwipe;
		}
		// AI takers count as already swiped, so they shoot on first contact.
		m_hasSwiped = !m_playerControlledTeam;
	}

	private void OnSwipe(Gesture gesture, Vector2 swipeStart, Vector2 swipeEnd, Vector2 swipeDirection, float swipeTime, float swipeCurveAngle)
	{
		Vector2 swipe = swipeEnd - swipeStart;
		PlayerController.Instance.InputTimer.InputReceived(PlayerController.EInputType.Swipe, swipe.normalized, swipe.magnitude);
		InputWrapper.EventSwipeEnd -= OnSwipe;
		// Force comes from swipe speed, length over time; for example, 300 units in 0.2 s gives
		// 1500.
		m_shootForceLevel = PlayerController.Instance.CalculateSwipeForceFactorFromSpeed(swipe.magnitude / swipeTime);
		m_swipeDirection = swipe.normalized;
		m_shootCurveAngle = swipeCurveAngle;
		m_hasSwiped = true;
	}

	public override bool WaitForAction()
	{
		if (m_hasSwiped && MathHelper.IsColliding(m_player.Physics, Ball.Instance, false))
		{
			if (m_playerControlledTeam)
			{
				m_player.RequestShoot(m_swipeDirection, m_shotTarget, m_shootForceLevel, m_shootCurveAngle);
			}
			else
			{
				float xMin = m_targetGoal.PositionedGoalFrame.xMin;
				Vector2 aimPoint = m_targetGoal.PositionedGoalFrame.center;
				// Random x from the frame's left edge across its width, keeping the frame centre's
				// y.
				aimPoint.x = xMin + Random.Range(0f, m_targetGoal.GoalFrame.width);
				Vector2 shotDirection = (aimPoint - m_player.Physics.Position).normalized;
				float shotCurveAngle = Random.Range(0f, AICurveRange) * (Random.Range(0f, 1f) < 0.5f ? -1 : 1);
				// Integer Random.Range excludes the maximum, so the force is one of the values 0
				// to 3.
				Ball.EShotForce shotForce = (Ball.EShotForce)Random.Range(0, 4);
				m_player.RequestShoot(shotDirection, aimPoint, shotForce, shotCurveAngle);
			}
			m_player.UpdateControlledPlayerBehavior();
			// False ends the wait once the shot is requested; before that the taker keeps running
			// and its run time grows.
			return false;
		}
		Run();
		m_runTime += Time.deltaTime;
		return true;
	}

	protected override void OnDestroy()
	{
		InputWrapper.EventSwipeEnd -= OnSwipe;
		// In a shootout, the taker is sent to a random centre position afterwards.
		if (GameManager.HasInstance && GameManager.Instance.PenaltyShootout)
		{
			m_player.Physics.SetDesiredPosition(PitchPositionHelper.GetRandomPitchCenterPosition());
		}
		base.OnDestroy();
	}
}
