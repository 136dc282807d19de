/*
 * Moves one football player around the pitch. Callers set a target through the SetDesiredPosition
 * variants, and Move turns the vector toward that target into a velocity at the speed from
 * GetMoveSpeed; the overridden UpdateVelocity and UpdatePosition hooks then apply that velocity.
 * Two targets are kept: the requested (true) position, and the current one after
 * UpdateDesiredPosition has moved it out of a forbidden area or behind the offside line.
 * ReceiveBall chooses between chasing the ball, intercepting its path and heading it, and it sets
 * the Player's RunTowardsPass and AdaptToPass flags so that later calls take another branch.
 * Initialize must run first, because nearly every member reads the Player it stores.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
//using Velverix.AI.Pathfinding;
using Random = UnityEngine.Random;


public class PlayerMovement : MovingObjectBase
{
	/// <summary>
	/// The target actually run towards. It equals m_trueDesiredPosition unless
	/// UpdateDesiredPosition pushed it out of the forbidden area or clamped it to the offside line.
	/// </summary>
	private Vector2 m_currentDesiredPosition = Vector2.zero;
	private Vector2 m_trueDesiredPosition = Vector2.zero;
	private Vector2 m_direction = Vector2.zero;
	private Vector2 m_runDestination = Vector2.zero;
	/// <summary>
	/// Multiplies move speed only while the player is diving.
	/// </summary>
	private float m_diveFactor = 1.0f;
	/// <summary>
	/// Multiplier in 0..1 that GetMoveSpeed applies while m_isSpeedReductionActive is set; 1 means
	/// full speed.
	/// </summary>
	private float m_speedReduction = 1.0f;
	private float m_currentHeightRadius = 1;
	private Vector2 m_originalCollisionOffset = Vector2.zero;

	private Rect? m_forbiddenArea;
	/// <summary>
	/// Length of the last vector passed to Move. UpdatePosition clamps a normal frame's step to it
	/// so the player does not overshoot the target.
	/// </summary>
	private float m_destinationMagnitude;
	private bool m_isSpeedReductionActive;
	private Player m_player;

	private float m_currentPlayerHeight;

	public enum EPlayerHeight
	{
		Grounded,
		Low,
		Mid,
		High,
	}

	public static float NormalRadius = 0.45f;

	public override bool NotInteractable
	{
		get
		{
			// While this is true, Move neither sets a velocity nor calls Stop.
			return m_player.IsNudged || m_player.InteractionCooldown > 0f;
		}
	}

	public override float Radius
	{
		get
		{
			// Sliding doubles the reported radius, so 0.45 becomes 0.9. This widens
			// HasReachedPosition and the interception checks, but Move compares against the
			// undoubled m_radius.
			return m_player.IsSliding ? m_radius * 2 : m_radius;
		}
		set
		{
			m_radius = value;
		}
	}

	public Vector2 Direction
	{
		get
		{
			return m_direction;
		}
	}

	public bool IsSpeedReductionActive
	{
		get
		{
			return m_isSpeedReductionActive;
		}
	}

	public Vector2 CurrentDesiredPosition
	{
		get
		{
			return m_currentDesiredPosition;
		}
	}

	public Vector2 TrueDesiredPosition
	{
		get
		{
			return m_trueDesiredPosition;
		}
	}

	public Vector2 RunDestination
	{
		get
		{
			return m_runDestination;
		}
		set
		{
			m_runDestination = value;
		}
	}

	public Vector2 DiveVector
	{
		get
		{
			// Measured from Position rather than CollisionPoint, unlike RunTowardsDesiredPosition.
			return m_currentDesiredPosition - Position;
		}
	}

	public float CurrentPlayerHeight
	{
		get
		{
			return m_currentPlayerHeight;
		}
	}

	public float CurrentHeightRadius
	{
		get
		{
			return m_currentHeightRadius;
		}
	}

	public EPlayerHeight CurrentHeightStatus
	{
		get
		{
			// Heights are banded against the ball's in-air height: with inAirHeight 2, a height of
			// 3 or more is High, 1.5 up to 3 is Mid, and anything lower is Low; Grounded is not
			// returned here.
			float inAirHeight = Ball.Instance.m_inAirHeight;
			EPlayerHeight height = EPlayerHeight.Low;
			if (CurrentPlayerHeight >= inAirHeight * 1.5f)
			{
				height = EPlayerHeight.High;
			}
			else if (CurrentPlayerHeight >= inAirHeight * 0.75f)
			{
				height = EPlayerHeight.Mid;
			}

			return height;
		}
	}

	public Vector2 OriginalCollisionOffset
	{
		get
		{
			return m_originalCollisionOffset;
		}
	}

	public Vector2 AssumedHeadingPosition
	{
		get;
		set;
	}

	protected override void Update()
	{
		base.Update();
	}

	protected override void SetupBaseMembers()
	{
		// Friction follows the weather factor. m_minVelocity is the speed at or below which
		// UpdateVelocity ends nudges and slides.
		m_friction = GameSettings.Current.playerFriction * WeatherManager.FrictionFactor;
		m_minVelocity = 0.5f;
		m_radius = NormalRadius;
		m_boundingBoxWidth = 2.1f;
		m_boundingBoxHeight = 1.9f;
		m_spriteOffset = new Vector2(2.1f, 0.9f);
	}

	public void Initialize(Player player)
	{
		m_player = player;

		if (player.Team.Info.skillModifier != 0)
		{
			// A nonzero team skill modifier slows every player by 10% per unit of its absolute
			// value, with a floor of 10% speed: a modifier of -3 gives 0.7, and 12 gives 0.1.
			EnableSpeedReduction(Mathf.Max(0.1f, 1 - Mathf.Abs(player.Team.Info.skillModifier) * 0.1f));
		}
		else
		{
			DisableSpeedReduction();
		}

		// The player starts on the ground, with the ball's in-air height as the vertical reach
		// radius.
		SetPlayerHeight(0, Ball.Instance.InAirHeight);
	}

	public void ReceiveBall(bool forceAdaptToPass = false)
	{
		if (m_player.IsHeading)
		{
			return;
		}

		bool preparedForHeading = m_player.PreparedForHeading;

		Ball ball = Ball.Instance;

		// RunTowardsPass means plain chasing; forceAdaptToPass overrides it and takes the
		// interception branch.
		if (!forceAdaptToPass && m_player.RunTowardsPass)
		{
			ChaseBall();
		}
		else if (forceAdaptToPass || m_player.AdaptToPass)
		{
			bool chaseBall = false;
			if (!preparedForHeading)
			{
				// For a high ball, run to where it comes down to height 0, kept inside the pitch,
				// and face the ball.
				if (ball.Height > 1f)
				{
					Vector2 interceptPos;
					if (ball.PositionAtHeight(0, out interceptPos, true))
					{
						SetDesiredPositionInPitch(interceptPos);
						UpdateFacingDirection(ball.Position);
					}
				}
				else
				{
					// For a low ball, intersect the ball's path with the line perpendicular to it
					// through a point 0.15 units from the player toward the ball. Scaling by 100
					// makes both segments long enough to act as lines.
					Vector2 ballVelocity = ball.Velocity.normalized;
					Vector2 ballVelocityPerpendicular = new Vector2(-ballVelocity.y, ballVelocity.x).normalized;

					ballVelocity *= 100;
					ballVelocityPerpendicular *= 100;

					const float towardsBallDistance = 0.15f;

					Vector2 ballPosition = CollisionPoint + ((ball.CollisionPoint - CollisionPoint).normalized * towardsBallDistance);

					Vector2 intersection;
					if (MathHelper.LineIntersectionPoint(ball.CollisionPoint - ballVelocity, ball.CollisionPoint + ballVelocity,
														 ballPosition - ballVelocityPerpendicular, ballPosition + ballVelocityPerpendicular,
														 out intersection))
					{
						// The intersection is used only if it lies outside the player's radius and
						// the ball can still reach it (time not negative); otherwise the player
						// chases the ball.
						if ((intersection - CollisionPoint).sqrMagnitude > Radius * Radius && ball.TimeToCoverDistance(intersection) >= 0)
						{
							SetDesiredPositionInPitch(intersection);
						}
						else
						{
							ChaseBall();
							chaseBall = true;
						}
					}
					else
					{
						ChaseBall();
						chaseBall = true;
					}
				}
			}

			// If the target is already within reach and the ball can no longer reach the player,
			// the next calls run straight at the ball.
			if (!chaseBall && !RunTowardsDesiredPosition() && !preparedForHeading && ball.TimeToCoverDistance(Position) < 0)
			{
				m_player.RunTowardsPass = true;
			}
		}
		else
		{
			// With neither flag set and no pass to a point, the ball's path is crossed with the
			// line perpendicular to the player's own run through its current target. A high ball
			// or a failed crossing falls back to AdaptToPass.
			if (!m_player.Team.PassToPointActive)
			{
				if (ball.Height > 1f)
				{
					m_player.AdaptToPass = true;
				}
				else
				{
					if (m_player.Physics.Velocity.sqrMagnitude > 0f)
					{
						Vector2 ballVelocity = ball.Velocity.normalized;
						Vector2 playerVelocityPerpendicular = new Vector2(-m_player.Physics.Velocity.y, m_player.Physics.Velocity.x).normalized;

						ballVelocity *= 100;
						playerVelocityPerpendicular *= 100;

						Vector2 playerPos = m_player.Physics.CurrentDesiredPosition;

						Vector2 intersection;
						if (MathHelper.LineIntersectionPoint(ball.CollisionPoint - ballVelocity, ball.CollisionPoint + ballVelocity,
															playerPos - playerVelocityPerpendicular, playerPos + playerVelocityPerpendicular,
															out intersection))
						{
							if ((intersection - CollisionPoint).sqrMagnitude > Radius * Radius && ball.TimeToCoverDistance(intersection) >= 0)
							{
								SetDesiredPosition(intersection, true);
							}
							else
							{
								m_player.AdaptToPass = true;
							}
						}
						else
						{
							m_player.AdaptToPass = true;
						}
					}
				}
			}

			// On arrival the mode switches: a pass to a point makes the player run at the ball;
			// any other pass makes them adapt.
			if (!RunTowardsDesiredPosition())
			{
				if (m_player.Team.PassToPointActive)
				{
					m_player.RunTowardsPass = true;
				}
				else
				{
					m_player.AdaptToPass = true;
				}
			}
		}

		// Heading runs after the mode logic, once the ball is descending. The player targets the
		// spot where the ball falls to height 2 and dives for a header when the ball is at least
		// 1.5 high and reaches the player within 0.1 seconds. With no such spot, the action is
		// reset.
		if (preparedForHeading && ball.ZVelocity < 0)
		{
			Vector2 intersection;
			if (ball.PositionAtHeight(2, out intersection, false))
			{
				SetDesiredPosition(intersection, true);

				if (ball.Height >= 1.5f && ball.TimeToCoverDistance(Position) <= 0.1f)
				{
					m_player.DoDivingHeader();
				}
			}
			else
			{
				m_player.ResetActionState();
				return;
			}
		}
	}

	/// <summary>
	/// Returns false once within m_radius of the target, or while a nudge, slide or header blocks
	/// movement. ReceiveBall treats false as having arrived.
	/// </summary>
	public bool RunTowardsDesiredPosition()
	{
		Vector2 destinationVector = m_currentDesiredPosition - CollisionPoint;
		return Move(destinationVector);
	}

	public bool DiveTowardsDesiredPosition()
	{
		return Move(DiveVector);
	}

	public void RunTowardsDefensivePosition()
	{
		Vector2 destinationVector = m_runDestination - CollisionPoint;
		Move(destinationVector);
	}

	public void Stop(bool force = false)
	{
		// Nudges, slides and headers keep their momentum unless force is set.
		if (force || (!m_player.IsNudged && !m_player.IsSliding && !m_player.IsHeading))
		{
			m_velocity = Vector2.zero;

			if (Ball.HasInstance && Ball.Instance.PlayerInPossession != m_player)
			{
				UpdateFacingDirection(Ball.Instance.Position);
			}
		}
	}

	public void Teleport(Vector2 position, bool resetVelocity = true)
	{
		if (resetVelocity)
		{
			m_velocity = Vector2.zero;
		}
		m_position = position;
	}

	/// <summary>
	/// A player without the ball aims one frame ahead of it. The clamped in-bounds point replaces
	/// that aim only when it is more than 1 unit away. A player in possession aims at the ball
	/// itself. Passing chasingBall makes reaching the point not call Stop.
	/// </summary>
	public void ChaseBall()
	{
		if (m_player.IsNudged || m_player.IsSliding || m_player.IsHeading)
		{
			return;
		}

		Vector2 destinationVector;
		Ball ball = Ball.Instance;
		if (ball.PlayerInPossession != m_player)
		{
			Vector2 ballFuturePos = ball.FuturePosition(Time.deltaTime);

			// Do calculations to see if target would end up out of bounds
			Vector2 pointInBounds = GetPointInBounds(ballFuturePos);
			bool isPointInBounds = (pointInBounds - ballFuturePos).sqrMagnitude <= 1.0f;

			destinationVector = ((isPointInBounds) ? ballFuturePos : pointInBounds) - Position;

			Move(destinationVector, true);
		}
		else
		{
			destinationVector = Ball.Instance.Position - CollisionPoint;

			Move(destinationVector, true);
		}
	}

	public void DoOneTwoRun()
	{
		// Players on the left side run toward +y; others run toward -y.
		Vector2 moveDirection = m_player.IsOnLeftSide ? Vector2.up : -Vector2.up;

		float ballCoverDistance = Ball.Instance.TimeToCoverDistance(m_player.Team.OneTwoReceiver.Physics.CollisionPoint, Ball.Instance.Velocity.magnitude, false);

		// Run twice the distance the ball covers in the same time
		float distanceToCover = DistanceCoveredInTime(ballCoverDistance) * 2;

		// Project a destination the texted distance away from current pos
		Vector2 destinationPos = CollisionPoint + moveDirection * distanceToCover;

		// Check if destination is out of bounds
		if (!GameGlobals.Pitch.Bounds.Contains(destinationPos))
		{
			//Determine which goal we want to run towards, depending on which y value is sent out of bounds
			if (destinationPos.y < GameGlobals.Pitch.LeftGoal.GoalLineCenterPoint.y)
			{
				// A destination outside the pitch has its y snapped to a goal line: below the left
				// goal's y it snaps to the left goal, otherwise to the right goal.
				destinationPos.y = GameGlobals.Pitch.LeftGoal.GoalLineCenterPoint.y;
			}
			else
			{
				destinationPos.y = GameGlobals.Pitch.RightGoal.GoalLineCenterPoint.y;
			}
		}

		SetDesiredPosition(destinationPos, true);
	}

	public void SetPlayerHeight(float height, float radius)
	{
		m_currentPlayerHeight = height;
		m_currentHeightRadius = radius;
	}

	public bool IsWithinPlayerHeight(float ballHeight)
	{
		if (ballHeight < 0f)
		{
			return false;
		}

		// The band is inclusive: height 1 with radius 0.5 accepts ball heights 0.5 to 1.5.
		// Negative heights never match.
		return ballHeight <= m_currentPlayerHeight + m_currentHeightRadius && ballHeight >= m_currentPlayerHeight - m_currentHeightRadius;
	}

	public bool IsWithinPlayerJumpHeight(float ballHeight)
	{
		if (ballHeight < 0f)
		{
			return false;
		}

		// check max height
		if (ballHeight <= 2.5f)
		{
			// A jump reaches any ball height from 0 to 2.5 inclusive, whatever the player's
			// current height.
			return true;
		}

		return false;
	}

	public void UpdateCollisionPointOffset(Vector2 untransformedOffset)
	{
		// This stores the world-space baseline that UpdatePosition raises by the player's height
		// each frame.
		m_collisionOffset = transform.TransformDirection(untransformedOffset);
		m_originalCollisionOffset = m_collisionOffset;
	}

	protected override void UpdatePosition()
	{
		if (m_player.IsNudged || m_player.IsSliding || m_player.IsHeading)
		{
			// Momentum moves apply the full step. Normal runs are clamped to the remaining
			// distance: speed 8 over 0.1 s is 0.8, but only 0.3 if the target is 0.3 away.
			m_position += m_velocity * Time.smoothDeltaTime;
		}
		else
		{
			m_position += Vector2.ClampMagnitude(m_velocity * Time.smoothDeltaTime, m_destinationMagnitude);
		}

		// Goalie uses his height to control his jumping
		if (!m_player.IsGoalKeeper || m_player.IsJumping)
		{
			// Only outfield players, or keepers while jumping, have their collision offset raised
			// by height.
			m_collisionOffset = m_originalCollisionOffset + m_heightDisplacementDir * m_currentPlayerHeight;
		}
	}

	protected override void UpdateVelocity()
	{
		if (m_velocity.magnitude > m_minVelocity)
		{
			if (m_player.IsNudged || m_player.IsSliding || m_player.IsHeading)
			{
				// Nudges, slides and headers change speed only through friction, applied along the
				// current heading.
				m_velocity += m_velocity.normalized * m_friction * Time.smoothDeltaTime;
			}
			else
			{
				UpdateFacingDirection();
			}
		}
		else
		{
			// At or below the minimum velocity, any nudge or slide ends.
			m_player.SetNudged(false);
			m_player.SetSliding(false);
		}
	}

	public void UpdateFacingDirection(Vector2? target = null)
	{
		if (target == null || target == Vector2.zero)
		{
			// With no target, the player faces along the velocity. A zero velocity gives a zero
			// direction, and a target exactly at the collision point leaves the direction
			// unchanged.
			m_direction = m_velocity.normalized;
		}
		else
		{
			Vector2 destinationVector = target.Value - CollisionPoint;
			if (destinationVector.sqrMagnitude > 0)
			{
				m_direction = destinationVector.normalized;
			}
		}
	}

	private void UpdateDesiredPosition()
	{
		// Pass receivers and the one-two receiver keep their forced targets untouched.
		if (m_player.IsReceivingPass || m_player == m_player.Team.OneTwoReceiver)
		{
			return;
		}

		if (m_forbiddenArea != null)
		{
			// If the pushed target lies within the bounding-box width (2.1) of the nearest
			// teammate, it moves a further 2.1 in the direction of the push. A target that was
			// already outside the area has a zero push, so nothing more is added.
			m_currentDesiredPosition = MathHelper.GetPointOutsideRect(m_trueDesiredPosition, m_forbiddenArea.Value);

			// Check distance to our nearest team mate
			Player nearestMate = m_player.Team.FindClosestTeamMate(m_player);

			Vector3 positionDifferenceVec = (m_currentDesiredPosition - nearestMate.Physics.Position);

			// Check if we are too close
			if (positionDifferenceVec.magnitude < m_boundingBoxWidth)
			{
				Vector2 forbiddenAreDifferenceVec = m_currentDesiredPosition - m_trueDesiredPosition;

				// Take our direction from where outside forbidden area we are set, since we now know we are in the forbidden area
				Vector2 forbiddenDir = forbiddenAreDifferenceVec.normalized;

				// Move away from that direction enough, to avoid overlapping.
				m_currentDesiredPosition = m_currentDesiredPosition + (forbiddenDir * m_boundingBoxWidth);
			}
		}
		else if (m_player.IsOffense || (Ball.Instance.LastPlayerInPossession != null && Ball.Instance.LastPlayerInPossession.Team == m_player.Team))
		{
			m_currentDesiredPosition = m_trueDesiredPosition;
			if (RestictDesiredPositionToOffside())
			{
				float newDesiredPositionY;

				if (m_player.IsOnLeftSide)
				{
					newDesiredPositionY = Mathf.Min(m_trueDesiredPosition.y, m_player.Team.OffsideLine);
				}
				else
				{
					newDesiredPositionY = m_currentDesiredPosition.y = Mathf.Max(m_trueDesiredPosition.y, m_player.Team.OffsideLine);
				}
				m_currentDesiredPosition.y = newDesiredPositionY;
			}
		}
		else
		{
			//Case: player is defending
			m_currentDesiredPosition = m_trueDesiredPosition;
		}
	}

	private bool RestictDesiredPositionToOffside()
	{
		// No offside clamp applies to pass-to-point receivers, support runs, the one-two passer,
		// any running sequence, or when there is no GameManager.
		if (m_player.IsReceivingPass && m_player.Team.PassToPointActive)
		{
			return false;
		}

		return !m_player.IsDoingSupportRun && !(m_player.IsReceivingPass && m_player.Team.PassToPointActive)
			&& m_player.Team.OneTwoPasser != m_player && GameManager.HasInstance
			&& !GameManager.Instance.GetSequenceOverseer.IsRunningAnySequence;
	}

	public void SetForbiddenArea(Rect? forbiddenArea)
	{
		m_forbiddenArea = forbiddenArea;
		// The current target is recomputed at once from the stored true target.
		UpdateDesiredPosition();
	}

	public bool Move(Vector2 destinationVector, bool chasingBall = false)
	{
		if (m_player.IsNudged || m_player.IsSliding || m_player.IsHeading)
		{
			return false;
		}

		// The length is stored even when the call returns false, so the step clamp in
		// UpdatePosition always reflects the latest request.
		m_destinationMagnitude = destinationVector.magnitude;
		if (!NotInteractable && m_destinationMagnitude > m_radius)
		{
			float speed = GetMoveSpeed();
			m_velocity = destinationVector.normalized * speed;
			return true;
		}
		else if (!NotInteractable && !chasingBall)
		{
			// Inside the radius the player stops, unless chasing the ball or not interactable.
			Stop();
		}
		return false;
	}

	public void SetDesiredPosition(Cell playerCell)
	{
		// Converts a formation cell into a pitch position for the player's side. Debug circles are
		// drawn at most once every 2 seconds, and the unforced path keeps the forbidden-area and
		// offside rules.
		Vector3 playerPos = PitchPositionHelper.GetPlayerCellPosition(playerCell, m_player.IsOnLeftSide);

		// Draw debug circles for player movement
		if (GameSettings.Current.displayFormationCircles && m_player.Team.IsPlayerControlled)
		{
			if (Time.timeSinceLevelLoad - lastDebuDraw > 2f)
			{
				lastDebuDraw = Time.timeSinceLevelLoad;
				Velverix.Utilities.DebugPainter.DrawSphere(MathHelper.ConvertWorldPosToScreen(playerPos), 20f, Color.red, 2f);
				DebugUtility.DrawCrudeCircleTimed(playerPos, 1.0f, Color.red, 5f, true);
			}
		}

		SetDesiredPosition(playerPos);
	}

	public void SetDesiredPosition(Vector2 desiredPosition, bool force = false)
	{
		m_trueDesiredPosition = desiredPosition;

		// force skips the forbidden-area and offside adjustments.
		if (force)
		{
			m_currentDesiredPosition = desiredPosition;
		}
		else
		{
			UpdateDesiredPosition();
		}
	}

	public void SetDesiredPositionInPitch(Vector2 desiredPosition)
	{
		// Very useful function for crapball, when we do damn well want the player
		// to run after a ball that's outside the pitch. Without it, the player might
		// will never reach the ball, because he cannot go outside the pitch anyhow!
		desiredPosition = GetPointInBounds(desiredPosition);

		// Both targets are set directly, without going through UpdateDesiredPosition.
		m_trueDesiredPosition = desiredPosition;
		m_currentDesiredPosition = desiredPosition;

	}

	public void SetDiveFactor(float diveFactor)
	{
		m_diveFactor = diveFactor;
	}

	public void SetDiveHeight(float futureHeight, float diveRadius)
	{
		float goalHeight = GameGlobals.Pitch.Info.goalHeight;

		// Apart from the grounded reset, which also stops horizontal motion, the predicted height
		// and radius become the current ones.
		if (CurrentHeightStatus == EPlayerHeight.Grounded)
		{
			SetPlayerHeight(0, Ball.Instance.InAirHeight);
			m_velocity = Vector2.zero;
		}
		else
		{
			SetPlayerHeight(futureHeight, diveRadius);
		}
	}

	public void SetVelocity(Vector2 velocity)
	{
		m_velocity = velocity;
	}

	public void SetRunDestination(Vector2 runDestination)
	{
		m_runDestination = runDestination;
	}

	private void EnableSpeedReduction(float percentage)
	{
		m_isSpeedReductionActive = true;
		// Values outside 0..1 are clamped.
		m_speedReduction = Mathf.Clamp(percentage, 0.0f, 1.0f);
	}

	private void DisableSpeedReduction()
	{
		m_isSpeedReductionActive = false;
		m_speedReduction = 1.0f;
	}

	public float GetMoveSpeed()
	{
		// The TimeHandler flag overrides every other modifier.
		if (TimeHandler.UsePlayerMaxSpeed)
		{
			return GameSettings.Current.maxMoveSpeed;
		}
		float moveSpeed = StatCalculationsHelper.CalculateMoveSpeed(m_player.MoveSpeedSkill, GameSettings.Current.minMoveSpeed, GameSettings.Current.maxMoveSpeed, m_player.IsDribbling);

		// An injury subtracts a flat 1. For example, a base of 6 with an injury is 5, and a 0.7
		// team reduction then gives 3.5.
		if (m_player.IsInjured)
		{
			moveSpeed--;
		}

		if (m_player.IsDiving)
		{
			moveSpeed *= m_diveFactor;
		}
		else if (m_player.IsGoalKeeper && Ball.Instance.PlayerInPossession != m_player)
		{
			moveSpeed *= GameSettings.Current.gkMoveSpeedScale;
		}

		if (m_isSpeedReductionActive)
		{
			moveSpeed *= m_speedReduction;
		}

		return moveSpeed;
	}

	/// <summary>
	/// Unlike GetMoveSpeed, this ignores injury, diving and team reduction, and it scales keepers
	/// even when they have the ball.
	/// </summary>
	public float GetModifiedSpeed(float factor)
	{
		float moveSpeed = StatCalculationsHelper.CalculateMoveSpeed(m_player.MoveSpeedSkill, GameSettings.Current.minMoveSpeed, GameSettings.Current.maxMoveSpeed, m_player.IsDribbling);

		if (m_player.IsGoalKeeper)
		{
			moveSpeed *= GameSettings.Current.gkMoveSpeedScale;
		}

		return (moveSpeed * factor);

	}

	public float DistanceCoveredInTime(float time)
	{
		float moveSpeed = GetMoveSpeed();
		return moveSpeed * time;
	}

	public float SpeedFactorToCoverDistanceInTime(float distance, float time)
	{
		// Covering 20 units in 4 s needs a speed of 5; with an unreduced speed of 6 the result is
		// about 0.83.
		float speed = distance / time;
		float currentSpeed = GetMoveSpeed();

		if (m_isSpeedReductionActive)
		{
			//We don't want the reduction for this calculation - activating/deactivating will cause a change in speed
			float currentReduction = m_speedReduction;
			// The reduction is switched off and then restored, so the ratio is taken against
			// unreduced speed.
			DisableSpeedReduction();
			currentSpeed = GetMoveSpeed();
			EnableSpeedReduction(currentReduction);
		}

		return speed / currentSpeed;
	}

	public float TimeToCoverDistance(Vector2 position)
	{
		return TimeToCoverDistance((position - CollisionPoint).magnitude);
	}

	public float TimeToCoverDistance(Vector2 from, Vector2 to)
	{
		return TimeToCoverDistance((to - from).magnitude);
	}

	private float TimeToCoverDistance(float distanceToPosition, float speed)
	{
		// Constant speed with no friction.
		return distanceToPosition / speed;
	}

	private float TimeToCoverDistance(float distanceToPosition)
	{
		float speed = GetMoveSpeed();
		return TimeToCoverDistance(distanceToPosition, speed);
	}

	/// <summary>
	/// Solves the distance under constant acceleration m_friction from start speed moveSpeed,
	/// measured from m_position. With speed 5, friction -2 and distance 4, value is 9 and its root
	/// is 3, so the time is (3-5)/-2 = 1 s. It returns -1 if the player would stop short.
	/// </summary>
	public float TimeToCoverDistance(Vector2 position, float moveSpeed)
	{
		float distanceToPosition = (position - m_position).magnitude;

		float value = Mathf.Pow(moveSpeed, 2) + 2 * distanceToPosition * m_friction;
		if (value <= 0)
		{
			//Impossible (cannot reach position by any means)
			return -1f;
		}

		float sqrt = Mathf.Sqrt(value);
		float time = (sqrt - moveSpeed) / m_friction;
		return time;
	}

	public bool HasReachedPosition()
	{
		Vector3 distanceToTarget = CurrentDesiredPosition - CollisionPoint;
		// Uses Radius, so a sliding player counts as arrived from twice as far away.
		return distanceToTarget.magnitude < Radius;
	}

	public override Rect GetPositionedRect()
	{
		Rect bounceRect;
		if (m_bounceRect != null)
		{
			// The bounce rect follows the position raised by height; with no bounce rect, an empty
			// one is returned.
			Vector2 centerPos = m_position + (m_heightDisplacementDir * m_currentPlayerHeight);
			bounceRect = m_bounceRect.Value;
			bounceRect.x = centerPos.x + m_bounceRect.Value.x;
			bounceRect.y = centerPos.y + m_bounceRect.Value.y;
		}
		else
		{
			bounceRect = new Rect();
		}
		return bounceRect;
	}

	private Vector2 GetPointInBounds(Vector2 point)
	{
		Rect pitchBounds = GameGlobals.Pitch.Bounds;

		// If point is out of bounds
		if (!pitchBounds.Contains(point))
		{
			// Cap input point to pitch bounds, relative to pitch centerpoint
			point = MathHelper.CapPointToBounds(pitchBounds, GameGlobals.Pitch.CenterPoint, point);
		}

		return point;
	}

	/// <summary>
	/// Time of the last formation debug draw; it limits drawing to once every 2 seconds.
	/// </summary>
	private float lastDebuDraw = 0;


}
