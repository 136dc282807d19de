/*
 * Drives the player taking a free kick. A human player's swipe, received through InputWrapper
 * while subscribed, is stored as a shot (direction, end point, curve and a force level from swipe
 * speed) and fired on the next controlled action; without a swipe the inherited pass runs. AI
 * players shoot at a random point across the opposing goal when far enough downfield and a chance
 * roll passes, otherwise they pass. Run first walks the taker onto the ball before any action is
 * allowed.
 */
using System;
using UnityEngine;

public class FreeKickAI : PassActionAI
{
	private Vector2 m_shootDirection = Vector2.zero;
	private Vector2 m_shotTarget = Vector2.zero;
	private Single m_shootCurveAngle = 0;
	private Ball.EShotForce m_shotForceLevel = Ball.EShotForce.None;
	/// <summary>
	/// Set by a swipe and cleared once the stored shot is requested, so each swipe fires one shot.
	/// </summary>
	private Boolean m_playerHasSwiped = false;

	public Single DownfieldReachForWall {
		get;
		set;
	}

	public Single AIShotChance {
		get;
		set;
	}
	
	public override void Setup (Player player, Vector2 targetPosition)
	{
		base.Setup (player, targetPosition);
		
		if (player.IsPCPlayer)
			InputWrapper.EventSwipeEnd += new InputWrapper.SwipeEndDelegate (OnGotSwipeEnd);
	}
	
	protected override void OnEnable ()
	{
		if (m_player != null && m_player.IsPCPlayer)
			InputWrapper.EventSwipeEnd += new InputWrapper.SwipeEndDelegate (OnGotSwipeEnd);
		
		base.OnEnable ();
	}
	
	protected override void OnDisable ()
	{
		InputWrapper.EventSwipeEnd -= new InputWrapper.SwipeEndDelegate (OnGotSwipeEnd);
		
		base.OnDisable ();
	}
	
	private void OnGotSwipeEnd (Gesture gesture, Vector2 swipeStart, Vector2 swipeEnd, Vector2 swipeDirection, Single swipeTime, Single swipeCurveAngle)
	{
		Vector2 playerDir = swipeEnd - swipeStart;
		PlayerController.Instance.InputTimer.InputReceived (PlayerController.EInputType.Swipe, playerDir.normalized, playerDir.magnitude);
		
		m_shotTarget = swipeEnd;
		m_shootCurveAngle = swipeCurveAngle;
		m_shootDirection = playerDir.normalized;
		// Force level comes from swipe speed, length over duration; e.g. a 300-unit swipe in 0.2 s
		// gives 1500 per second.
		m_shotForceLevel = PlayerController.Instance.CalculateSwipeForceFactorFromSpeed (playerDir.magnitude / swipeTime);
		m_playerHasSwiped = true;
		m_inputReceived = true;
	}
	
	public override Boolean Run ()
	{
		Boolean waitForBehavior = base.Run ();
		
		// Make sure ball is close before doing action
		if (!waitForBehavior && !MathHelper.IsColliding (m_player.Physics, Ball.Instance, false)) {
			// Steps the player to the point on the ball's surface facing it and keeps returning
			// true, so the action waits until player and ball collide.
			Vector2 toBallDir = (Ball.Instance.Position - m_player.Physics.CollisionPoint).normalized;
			SetTargetPosition (Ball.Instance.Position - toBallDir * Ball.Instance.Radius);
			return true;
		}
		
		return waitForBehavior;
	}
	
	protected override void DoControlledPlayerAction ()
	{
		if (m_playerHasSwiped) {
			m_player.RequestShoot (m_shootDirection, m_shotTarget, m_shotForceLevel, m_shootCurveAngle);
			m_player.UpdateControlledPlayerBehavior ();
			
			m_playerHasSwiped = false;
			m_inputReceived = false;
		} else
			base.DoControlledPlayerAction ();
	}
	
	protected override void DoAIPlayerAction ()
	{
		// With DownfieldReachForWall 0.3 and pitch height 100, a left-side taker may shoot when y
		// exceeds 70 and a right-side one when y is below 30; the shot still needs a roll at or
		// under AIShotChance.
		Boolean tryToShoot = (Player.IsOnLeftSide && Player.Physics.Position.y > GameGlobals.Pitch.Bounds.height * (1.0f - DownfieldReachForWall)) || (!Player.IsOnLeftSide && Player.Physics.Position.y < GameGlobals.Pitch.Bounds.height * DownfieldReachForWall);
		if (tryToShoot && UnityEngine.Random.Range (0f, 1f) <= AIShotChance)
			AttemptShot ();
		else
			base.DoAIPlayerAction ();
	}
	
	private void AttemptShot ()
	{
		Goal goal = m_player.IsOnLeftSide ? GameGlobals.Pitch.RightGoal : GameGlobals.Pitch.LeftGoal;
		
		Vector2 goalFrameMiddle = goal.PositionedGoalFrame.center;
		Single rectLeft = goal.PositionedGoalFrame.xMin;
		
		// Aims at the frame's centre height but at a random x between its left edge and that edge
		// plus the goal width.
		goalFrameMiddle.x = rectLeft + UnityEngine.Random.Range (0.0f, goal.GoalFrame.width);
		
		Vector2 shootDirection = (goalFrameMiddle - m_player.Physics.Position).normalized;
		Single curveAngle = UnityEngine.Random.Range (-GameSettings.Current.maxShotCurveAngleLimit, GameSettings.Current.maxShotCurveAngleLimit) * 0.5f;
		Ball.EShotForce forceLevel = UnityEngine.Random.Range (0f, 1f) < 0.5f ? Ball.EShotForce.High : Ball.EShotForce.Middle;
		
		// A zero direction (player standing on the target) cannot be shot along, so the AI passes
		// instead.
		if (shootDirection.sqrMagnitude > 0) {
			m_player.RequestShoot (shootDirection, goalFrameMiddle, forceLevel, curveAngle);
			m_player.UpdateControlledPlayerBehavior ();
		} else
			base.DoAIPlayerAction ();
	}
	
	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		InputWrapper.EventSwipeEnd -= new InputWrapper.SwipeEndDelegate (OnGotSwipeEnd);
	}
}
