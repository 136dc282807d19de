using System;
using UnityEngine;


public class Ball : MovingObjectBase
{
	// static members
	#region Members
	private static Ball s_instance = null;

	/// <summary>
	/// Seconds between forced position broadcasts while the ball stays in one cell.
	/// </summary>
	private const float c_ballUpdateTime = 1f;
	#endregion

	#region Properties
	public static Ball Instance
	{
		get
		{
			if (s_instance == null)
			{
				throw new UnityException("Ball: Missing instance!");
			}

			return s_instance;
		}
	}

	public static bool HasInstance
	{
		get
		{
			return s_instance != null;
		}
	}
	#endregion

	#region EventHandling
	public static event Action<Vector3, Cell> EventBallPositionChanged;
	public static event Action<Player, Player> EventBallPossessionChanged;
	public static event Action<Player, Player, Vector2?> EventBallPassed;
	public static event Action<Player> EventBallPassedHigh;
	public static event Action<Player, Vector2, Vector2, float> EventBallShot;
	public static event Action<Player> EventBallShotSlideTackle;
	public static event Action EventBallBounced;
	public static event Action<Player, Player, bool> EventGKBallInteraction;
	public static event Action EventGoalKick;

	public static Action<float, float, float> OnDivationInfo;
	#endregion

	private float m_ballUpdateTimer = 1f;

	// Ball members
	#region Members

	// ball settings
	public float m_gravity							= -20f;

	// ball invincibility
	private bool m_justDribbled						= false;
	private bool m_invincible						= false;
			  public  int  m_invincibleLimit			= 2;
	private float m_invincibleFrameCount			= 0;
	private float m_invincibleTime					= 0;
	private Player m_invincibleToPlayer				= null;

	// ball in air
	private float m_height							= 0f;
			   public float m_inAirHeight			= 1.5f;
		       public float m_maxHeadingHeight		= 2.5f;
			  	  public float m_bounceVelThreshold		= 5f;
				  public float m_bounceVelDecreaseFactor= 0.5f;
	private float m_zVelocity						= 0f;
	
	//Ball Swerve
	       public float m_initialSwerveVelocity	= 2.0f;
		   public float m_swerveDeceleration		= -2.0f;
	private float m_swerveVelocity					= 0.0f;
			   public float m_postBounceDampening	= 0.5f;

	// Swerve & spin
	private float m_shotCurveAngle					= 0f;
	public	float m_divationSpeed					= 10f;
	private float m_targetTravelTime				= 0f;
	private float m_travelTime						= 0f;
	private float m_prevAngle						= 0f;
	private float m_diviationAngle					= 0f;
	private float m_targetDiviationAngle			= 0f;
	private Cell m_ballCell							= new Cell();
	private Cell m_prevCell							= new Cell();
	private Vector2 m_prevPosition					= Vector2.zero;
	private Vector2 m_shotTarget					= Vector2.zero;
	private int m_swerveDirectionSign				= 1;
	private Vector2 m_initialVelDirection			= Vector2.zero;

	// Player reference
	private Player m_playerInPossession				= null;
	private Player m_lastPlayerInPossession			= null;
	#endregion

	#region Properties
	public Cell BallCell
	{
		get
		{
			return m_ballCell;
		}
	}

	public float Height
	{
		get { return m_height; }
		// HasBouncedSinceLastAir turns true when height goes from zero or below to above zero, and
		// false when it returns to zero or below. AssignPlayerInPossession also clears it.
		set
		{
			// just landed after going in the air
			if ( ! HasBouncedSinceLastAir && 
				   m_height <= 0f && 
				   value > 0f )
			{
				HasBouncedSinceLastAir = true;
			}
			// just went in the air after landing
			else if ( HasBouncedSinceLastAir && 
					m_height > 0f && 
					value <= 0f )
			{
				HasBouncedSinceLastAir = false;
			}

			m_height = value;
		}
	}
	public float ZVelocity		{ get { return m_zVelocity; }		set { m_zVelocity = value; } }
	public Vector2 PrevPosition	{ get { return m_prevPosition; } }
	public float InAirHeight	{ get { return m_inAirHeight; } }

	/// <summary>
	/// Gets a value indicating whether this ball is out.
	/// </summary>
	/// <value><c>true</c> if this instance is out; otherwise, <c>false</c>.</value>
	public bool IsOut
	{
		get;
		private set;
	}

	/// <summary>
	/// Gets the velocity in 3 dimensions.
	/// </summary>
	/// <value>The velocity3 d.</value>
	public Vector3 Velocity3D
	{
		get
		{
			return new Vector3(m_velocity.x, m_velocity.y, m_zVelocity);
		}
	}
	public bool IsLoose														{ get { return m_playerInPossession == null; } }
	public Player PlayerInPossession										{ get { return m_playerInPossession; } }
	public Player PreviousPlayerInPossession								{ get; private set; }
	public Player LastPassingPlayer											{ get; private set; }
	public Player LastPlayerInPossession									{ get { return m_lastPlayerInPossession; } }
	public Player LastPlayerToTouch											{ get; private set; }
	public bool IsStill2D													{ get { return (m_velocity == Vector2.zero); } }
	public bool IsStill3D													{ get { return (IsStill2D && m_zVelocity == 0f); } }
	/// <summary>
	/// Means above m_inAirHeight, not merely off the ground.
	/// </summary>
	public bool InAir														{ get { return (m_height > m_inAirHeight); } }
	/// <summary>
	/// Only while rising, and not already swerving or spinning.
	/// </summary>
	public bool CanApplyAftertouch											{ get { return (!IsSwerving && !IsSpinning && m_height > 0f && m_zVelocity > 0f); } }
	public bool IsSwerving													{ get; private set; }
	public bool IsSpinning													{ get; private set; }
	public bool IsDiviating													{ get; private set; }
	public bool WasLastPossessionPCTeam										{ get { return m_lastPlayerInPossession != null && m_lastPlayerInPossession.IsPCPlayer; } }
	public override bool NotInteractable									{ get { return m_invincible; } }
	public bool HasBouncedSinceLastAir										{ get; private set; }
	#endregion

	#region Unity Methods
	void Awake()
	{
		// Check for double instances
		if (s_instance != null)
		{
			// A second Ball throws instead of replacing the instance.
			throw new UnityException("Ball: Only one instance allowed!");
		}

		s_instance = this;
	}
	
	protected override void Start()
	{
		base.Start();

		SetStartPosition();

		GameGlobals.BallOut.EventHitPost += OnEventHitPost;
		GameGlobals.BallOut.EventBallOut += OnBallOut;
		if (GameManager.HasInstance)
		{
			GameManager.Instance.GetSequenceOverseer.OnSequenceActivated += OnSequenceActivate;
		}

		// Weather scales friction once here; later changes of the factor don't apply.
		m_friction *= WeatherManager.FrictionFactor;
	}

	void OnDestroy()
	{
		GameGlobals.BallOut.EventHitPost -= OnEventHitPost;
		GameGlobals.BallOut.EventBallOut -= OnBallOut;
		if (GameManager.HasInstance)
		{
			GameManager.Instance.GetSequenceOverseer.OnSequenceActivated -= OnSequenceActivate;
		}
	}

	protected override void SetupBaseMembers()
	{
		m_minVelocity = 0.1f;
		m_radius = 0.15f;
		m_ballUpdateTimer = c_ballUpdateTime;
	}
	#endregion

	public void SetStartPosition()
	{ 
		SetPosition((Vector3)GameGlobals.Pitch.CenterPoint);
	}

	#region Position
	public void SetPosition(Vector3 position, bool clearVelocity = true)
	{
		m_position = position;
		m_ballCell = PitchPositionHelper.GetBallCell(m_position);

		// Also zeros vertical speed and ends swerve and spin, but leaves height unchanged.
		if(clearVelocity)
		{
			ResetVelocities();
		}

		BroadcastBallPositionChange();
	}
	
	private void BroadcastBallPositionChange()
	{
		if (GameGlobals.BallOut.BallIsOut)
		{
			return;
		}

		if (EventBallPositionChanged != null)
		{
			EventBallPositionChanged(m_position, m_ballCell);
		}
		m_ballUpdateTimer = c_ballUpdateTime;
	}
	#endregion
	
	public bool IsVelocityTooHigh(Player player)
	{
		GameSettings.Settings settings = GameSettings.Current;
		float bounceThreshold = player.IsGoalKeeper ? Mathf.Lerp(settings.bounceThresholdGKMin, settings.bounceThresholdGKMax, (float)player.TechniqueSkill / GameGlobals.SkillMax) :
			Mathf.Lerp(settings.bounceThresholdPlayerMin, settings.bounceThresholdPlayerMax, (float)player.TechniqueSkill / GameGlobals.SkillMax);
			
		// The threshold rises with technique skill, and keepers use their own pair. It is compared
		// squared to avoid a square root.
		return m_velocity.sqrMagnitude > bounceThreshold * bounceThreshold;
	}

	#region Collision
	public void BounceOffPlayer(Player player, float dampeningFactor, bool bounce3D = false, Vector3? direction = null)
	{
		// Repeated bounces off the same player are ignored until someone else touches the ball.
		if (LastPlayerToTouch == player)
		{
			return;
		}

		if (player == null)
		{
			Debug.LogError("Can't bounce of NULL!");
			return;
		}

		// Fires before LastPlayerToTouch is set, since TriggerGKInteraction returns early for the
		// last toucher.
		if (player.IsGoalKeeper)
		{
			TriggerGKInteraction(player, m_lastPlayerInPossession, true);
		}

		LastPlayerToTouch = player;

		Vector3 reflectionAxis = player.FacingDirection;
		// A keeper's nonzero BallReflectionOverride replaces the facing direction as the
		// reflection normal.
		if (player.IsGoalKeeper && player.BallReflectionOverride != Vector3.zero)
		{
			reflectionAxis = player.BallReflectionOverride;
		}

		if (direction.HasValue)
		{
			// Keeps the current planar speed scaled by dampeningFactor, while direction.z becomes
			// the vertical velocity as given, without damping.
			m_velocity = new Vector2(direction.Value.x, direction.Value.y) * m_velocity.magnitude * dampeningFactor;
			m_zVelocity = direction.Value.z;
		}
		else if (!bounce3D)
		{
			Reflect2DVelocity(reflectionAxis, dampeningFactor);
		}
		else
		{
			ReflectVelocity(reflectionAxis, dampeningFactor);
		}

		SetInvincible(player);
	}
	
	/// <summary>
	/// Reflect velocity in all 3 dimensions
	/// </summary>
	private void ReflectVelocity(Vector3 planeNormal, float dampeningFactor)
	{
		Vector3 result = (Vector3)m_velocity;
		result.z = m_zVelocity;

		result = Vector3.Reflect(result, planeNormal);

		DebugUtility.DrawScreenLineTimed(Position, Position + new Vector2(result.normalized.x, result.normalized.y) * 10f, Color.green, 5);

		m_velocity.x = result.x * dampeningFactor;
		m_velocity.y = result.y * dampeningFactor;

		m_zVelocity = result.z * dampeningFactor;
	}

	/// <summary>
	/// Reflect velocity in 2 dimensions - unchanged z axis
	/// </summary>
	public void Reflect2DVelocity(Vector2 planeNormal, float dampeningFactor)
	{
		Vector2 result = m_velocity;
		// The Vector2 widens with z = 0, so vertical speed is never touched.
		result = Vector3.Reflect(result, planeNormal) * dampeningFactor;

		m_velocity.x = result.x;
		m_velocity.y = result.y;
	}

	public void SetVelocity3D(Vector3 velocity)
	{
		m_velocity = new Vector2(velocity.x, velocity.y);
		m_zVelocity = velocity.z;
	}
	#endregion
	#region Event Handlers
	private void OnEventHitPost(Vector3 newDirection) // ball bounces the opposite direction when it hits the bar. Handles within Common/GameManager/BallOut.
	{
		// We dampen the bounce so the ball doesn't slingshot.
		newDirection *= m_postBounceDampening;

		// Only planar velocity is replaced and vertical speed is kept. With 0.5, a direction of
		// length 20 leaves at 10.
		m_velocity.x = newDirection.x;
		m_velocity.y = newDirection.y;
	}

	private void OnBallOut(BallOut.EBallOutType type)
	{
		IsOut = true;
	}

	private void OnSequenceActivate(ESequenceType type)
	{
		LastPassingPlayer = null;
	}
	#endregion
	
	#region Trigger Event
	private void TriggerGKInteraction(Player goalKeeper, Player shooter, bool bounced)
	{
		if (m_lastPlayerInPossession == goalKeeper || LastPlayerToTouch == goalKeeper)
		{
			return;
		}

		if (EventGKBallInteraction != null)
		{
			EventGKBallInteraction(goalKeeper, shooter, bounced);
		}
	}
	#endregion
	#region Update
	protected override void Update()
	{
		base.Update();

		// IsOut holds until the ball fully stops, and TrySnatchBall refuses while it is set.
		if (IsOut && IsStill3D)
		{
			IsOut = false;
		}

		// de-invicibility
		if (m_invincible)
		{
			// Post-increment: with m_invincibleLimit 2 the checks see 0, 1 and 2 and fail, so the
			// ball stays invincible for three Updates and clears on the fourth. Clearing also ends
			// the dribble freeze in UpdateVelocity.
			if (m_invincibleFrameCount++ > m_invincibleLimit)
			{
				m_invincibleFrameCount = 0f;
				m_invincible = false;
				m_justDribbled = false;
			}
		}

		// This per-player block lasts one second of real time, independent of Time.timeScale, and
		// runs separately from the frame-counted invincibility. TrySnatchBall refuses that player
		// until it clears.
		if (m_invincibleToPlayer != null && m_invincibleTime + 1f <= Time.realtimeSinceStartup)
		{
			m_invincibleToPlayer = null;
		}

		m_ballCell = PitchPositionHelper.GetBallCell(m_position);
		// Broadcasts on every cell change and, as a heartbeat, when the timer runs out; it only
		// counts down outside sequences. While BallIsOut, the broadcast returns before resetting
		// the timer, so every later frame retries.
		if (m_ballCell != m_prevCell || m_ballUpdateTimer <= 0f)
		{
			m_prevCell = m_ballCell;
			BroadcastBallPositionChange();
		}
		else if (GameManager.HasInstance && !GameManager.Instance.GetSequenceOverseer.IsRunningAnySequence)
		{
			m_ballUpdateTimer -= Time.smoothDeltaTime;
		}
	}

	protected override void UpdatePosition()
	{
		// Taken before the base update moves the ball.
		m_prevPosition = m_position;
		base.UpdatePosition();

		Height += m_zVelocity * Time.smoothDeltaTime;

		// Both writes go through the Height setter, so HasBouncedSinceLastAir tracks landing.
		if (Height < 0)
		{
			Height = 0;	
		}

		m_collisionOffset = m_height * m_heightDisplacementDir;
	}

	protected override void UpdateVelocity()
	{
		// the ball does not stop while dribbling
		if(!m_justDribbled || !m_invincible)
		{
			base.UpdateVelocity();
		}

		if(!IsStill2D)
		{
			m_travelTime += Time.fixedDeltaTime;
		}

		UpdateZVelocity();
		UpdateSwerve();
		UpdateDivation();
	}
	
	private void UpdateZVelocity()
	{
		if (m_height > 0)
		{
			m_zVelocity += m_gravity * Time.smoothDeltaTime;
		}
		else if (m_zVelocity < 0)
		{
			// bounce
			if (Mathf.Abs(m_zVelocity) > m_bounceVelThreshold)
			{
				// Bounces only when falling strictly faster than m_bounceVelThreshold, and a
				// bounce ends swerve and spin. Example with defaults and a weather factor of 1:
				// landing at -12 rebounds at 6, and the next landing at -6 rebounds at 3. Landing
				// at -3 is under 5, so vertical speed is zeroed and the ball rolls.
				m_zVelocity = -m_zVelocity * m_bounceVelDecreaseFactor * WeatherManager.BallBounceFactor;

				IsSwerving = IsSpinning = false;
				
				if (EventBallBounced != null)
				{
					EventBallBounced();
				}
			}
			else
			{
				m_zVelocity = 0f;
			}
		}
	}
	
	private void UpdateSwerve()
	{
		if (!IsSwerving)
		{
			return;
		}

		// aftertouch swerve
		if (m_targetTravelTime < 0)
		{
			// A negative target travel time marks an aftertouch swerve. m_swerveVelocity is in
			// degrees per second. With the defaults 2 and -2 it reaches zero after one second and
			// then turns the ball the other way, until the angle from the starting direction
			// exceeds m_shotCurveAngle.
			m_swerveVelocity += m_swerveDeceleration * Time.fixedDeltaTime;
			float angleDegrees = m_swerveVelocity * Time.fixedDeltaTime;
			m_velocity = MathHelper.RotateVector(m_velocity, angleDegrees * Mathf.Deg2Rad * m_swerveDirectionSign * Mathf.Sign(m_velocity.y));

			if (Vector2.Angle(m_initialVelDirection, m_velocity.normalized) > m_shotCurveAngle)
			{
				IsSwerving = false;
			}
		}
		// shot swerve
		else
		{
			// A dot above 0.99 means the ball heads within about 8 degrees of m_shotTarget. A dot
			// below 0 means the target is already behind it.
			float angleDot = Vector2.Dot((m_shotTarget - m_position).normalized, m_velocity.normalized);

			// we have reached the target
			if (angleDot > 0.99)
			{
				// Turns the remaining angle in one step so the ball leaves the swerve aimed
				// straight at the target.
				float angle = Vector2.Angle(m_shotTarget - m_position, m_velocity.normalized);
				IsSwerving = false;
				m_velocity = MathHelper.RotateVector(m_velocity, -angle * Mathf.Deg2Rad * m_swerveDirectionSign * Mathf.Sign(m_velocity.y));
			}
			// we went too far
			else if (angleDot < 0)
			{
				IsSwerving = false;
			}
			else
			{
				// The curve follows SmoothStep from 0 to twice m_shotCurveAngle. Only the change
				// since the last step is applied, so the summed rotation equals the smoothed
				// angle. SmoothStep clamps progress, so no rotation is added past the target time.
				// Example: a capped curve of 10 gives m_shotCurveAngle 20 and up to 40 degrees of
				// turn.
				float progress = m_travelTime / m_targetTravelTime;
				float angle = Mathf.SmoothStep(0f, m_shotCurveAngle * 2f, progress);
				float deltaAngle = angle - m_prevAngle;
				m_prevAngle = angle;

				m_velocity = MathHelper.RotateVector(m_velocity, -deltaAngle * Mathf.Deg2Rad * m_swerveDirectionSign);

				if (m_travelTime > m_targetTravelTime)
				{
					IsSwerving = false;
				}
			}
		}
	}

	private void UpdateDivation()
	{
		if (!IsDiviating)
		{
			return;
		}

		// Nothing turns until the ball has moved, since m_travelTime only grows while it rolls.
		if (m_travelTime > 0)
		{
			float progress = m_travelTime / m_targetTravelTime;
			float prevAngle = m_diviationAngle;
			// Turn speed grows with travel progress. MoveTowards never overshoots, so the velocity
			// turns by exactly the change in deviation each step. Progress uses
			// m_targetTravelTime, which ShootCurveBall sets after ShootBall returns.
			m_diviationAngle = Mathf.MoveTowards(m_diviationAngle, m_targetDiviationAngle, m_divationSpeed * progress * Time.fixedDeltaTime);
			m_velocity = MathHelper.RotateVector(m_velocity, (m_diviationAngle - prevAngle) * Mathf.Deg2Rad);

			if (Mathf.Approximately(m_diviationAngle, m_targetDiviationAngle))
			{
				IsDiviating = false;
			}
		}
	}

	private void ResetVelocities(bool resetHeight = true)
	{
		m_velocity = Vector3.zero;
		IsSwerving = IsSpinning = false;

		// Only vertical speed depends on resetHeight; height and deviation are untouched.
		if(resetHeight)
		{
			m_zVelocity = 0;
		}
	}
	#endregion
	
	#region Projected positions
	/// <summary>
	/// Returns projected position where ball would be if physics would change.
	/// </summary>
	/// <returns>The stop position.</returns>
	public Vector2 StopPosition()
	{
		// space = velocity * time + friction * time^2
		// time = velocity / friction
		// space = velocity * (velocity / friction) + friction * (velocity / friction)^2
		// space = velocity^2 / (2 * friction)

		float f = Mathf.Abs(m_friction);
		// Example: speed 10 with |friction| 5 stops after 100 / 10 = 10 units. A still ball
		// normalizes to zero and returns its own position.
		float distance = m_velocity.sqrMagnitude / (f * 2);
		return m_position + (m_velocity.normalized * distance);
	}

	/// <summary>
	/// Find the estimated future position when the height of the ball is equal to
	/// the target height
	/// </summary>
	/// <returns><c>True</c> if the ball will reach the target height, otherwise false</returns>
	/// <param name="height">Target height</param>
	/// <param name="position">Future position of the ball</param>
	/// <param name="useCollisionPoint">If set to <c>true</c>, position will be the future collision point</param>
	public bool PositionAtHeight(float height, out Vector2 position, bool useCollisionPoint = false)
	{
		// Samples t = 0.05, 0.10 … 1.00 s (20 steps of 0.05). The first sample at or below the
		// target height ends the search. Of that sample and the previous one, the one nearer the
		// target height is used; a previous sample at t = 0 yields the current position.
		float time = 0.05f;
		const float timeSlice = 0.05f;
		float prevTime = 0f;
		float prevHeight = m_height;

		// 20 iterations is enough to predict the ball ~ over 2 seconds in future
		for (int i = 0; i < 20; i++)
		{
			float futureHeight = FutureHeight(time);
			if (futureHeight <= height)
			{
				if (Mathf.Abs(height - futureHeight) > Mathf.Abs(height - prevHeight))
				{
					time = prevTime;
				}

				position = (useCollisionPoint) ?
					FutureCollisionPoint(time) :
					FuturePosition(time);
				
				return true;
			}

			prevTime = time;
			prevHeight = futureHeight;
			time += timeSlice;
		}

		// no intersection
		position = Vector2.zero;
		return false;
	}
	#endregion
	#region Arrival times
	/// <summary>
	/// Gets the future position of the ball after [time] seconds
	/// </summary>
	/// <returns>The position.</returns>
	/// <param name="time">Number of seconds in advance</param>
	public Vector2 FuturePosition(float time)
	{
		Vector2 forwardMomentum = m_velocity * time;
		// m_friction acts as a signed acceleration along the current direction. Speed 10, friction
		// -5, t 1 gives 10 - 2.5 = 7.5 units. The formula does not stop at rest, so it holds only
		// up to speed / |friction|.
		float friction = 0.5f * m_friction * time * time;
		Vector2 frictionMomentum = friction * m_velocity.normalized;

		return m_position + forwardMomentum + frictionMomentum;
	}

	/// <summary>
	/// Gets the future collision point after [time] seconds
	/// </summary>
	/// <returns>The collision point.</returns>
	/// <param name="time">Number of seconds in advance</param>
	public Vector2 FutureCollisionPoint(float time)
	{
		Vector2 position = FuturePosition(time);
		float height = FutureHeight(time);
		// Heights below ground are clamped so the displacement never points the other way.
		if (height < 0)
		{
			height = 0f;
		}

		Vector2 displacement = height * m_heightDisplacementDir;
		return position + displacement;
	}

	/// <summary>
	/// Return time needed for the ball to hit the ground
	/// </summary>
	/// <returns>Time needed for the ball</returns>
	/// <param name="height">Height for the ball</param>
	public float TimeToHitGround(float height = -1)
	{
		if (height < 0)
		{
			height = m_height;
		}

		if(height == 0)
		{
			return 0;
		}

		// Free fall from rest, ignoring m_zVelocity. Height 5 with gravity -20 takes √(10/20) ≈
		// 0.71 s. Any negative argument, not only -1, means the current height.
		return Mathf.Sqrt((2 * height) / Mathf.Abs(m_gravity));
	}

	/// <summary>
	/// Gets the future height of the ball after [time] seconds
	/// </summary>
	/// <returns>Future height of the ball</returns>
	/// <param name="time">Number of seconds in advance</param>
	public float FutureHeight(float time)
	{
		float forwardMomentum = m_zVelocity * time;
		// Example: from the ground with z velocity 10, gravity -20 and t 0.5, the height is 5 -
		// 2.5 = 2.5. Bounces are not modelled, so the result can go below zero.
		float freefallDistance = 0.5f * (m_gravity * time * time);
		return m_height + forwardMomentum + freefallDistance;
	}

	/// <summary>
	/// Calculates time needed to reach target position with current velocity
	/// </summary>
	/// <returns>Time needed to reach target position with current velocity</returns>
	/// <param name="to">Target position</param>
	/// <param name="useCollisionPoint">If set to <c>true</c>, the target will be the collision point on the ground for the ball</param>
	public float TimeToCoverDistance(Vector2 to, bool useCollisionPoint = false)
	{
		return TimeToCoverDistance(to, m_velocity.magnitude, useCollisionPoint);
	}

	/// <summary>
	/// Calculates time needed to reach target position with current velocity
	/// </summary>
	/// <returns>Time needed to reach target position with current velocity</returns>
	/// <param name="to">Target position</param>
	/// <param name="useCollisionPoint">If set to <c>true</c>, the target will be the collision point on the ground for the ball</param>
	/// <param name="force">The force to be applied to the ball.</param>
	public float TimeToCoverDistance(Vector2 to, float force, bool useCollisionPoint = false)
	{
		float distance = (to - (useCollisionPoint ?
			m_position + m_heightDisplacementDir * m_height :
			m_position)).magnitude;

		return TimeToCoverDistance(distance, force);
	}

	public bool WillReachTarget(Vector2 target)
	{
		// Same discriminant as TimeToCoverDistance: true when the ball is still moving at the
		// target distance.
		return Mathf.Pow(m_velocity.magnitude, 2f) + 2f * (target - Position).magnitude * m_friction > 0f;
	}

	public float TimeToCoverDistance(float distance, float force)
	{
		float v0 = force;
		// Solves v² = v0² + 2·a·d with m_friction as the acceleration. Example: v0 10, friction
		// -5, distance 5 gives v = √50 ≈ 7.07 and time (7.07 - 10) / -5 ≈ 0.59 s. A non-positive
		// discriminant means the ball stops first, reported as -1.
		float squareRoot = Mathf.Pow(v0, 2f) + 2f * distance * m_friction;
		if (squareRoot <= 0f)
		{ 
			return -1f;
		}

		float v = Mathf.Sqrt(squareRoot);

		return (v - v0) / m_friction;
	}
	#endregion

	#region Force calculation
	/// <summary>
	/// Find the magnitude of the initial velocity of the ball such that it reaches target position
	/// using negative acceleration
	/// </summary>
	/// <returns>The initial velocity of the ball</returns>
	/// <param name="to">Target position</param>
	/// <param name="friction">Acceleration of the ball, must be negative</param>
	public float ForceToCoverDistance(Vector2 to, float friction)
	{
		float distance = (to - m_position).magnitude;

		// v0 = √(2·|a|·d). Magnitudes are taken, so argument signs don't matter. Example: friction
		// -5 over 10 units needs 10.
		float v0 = Mathf.Sqrt(2f * Mathf.Abs(friction) * Mathf.Abs(distance));
		return v0;
	}

	/// <summary>
	/// Find the magnitude of the initial velocity of the ball such that it reaches target position
	/// using negative acceleration
	/// </summary>
	/// <returns>The initial velocity of the ball</returns>
	/// <param name="distance">Target position</param>
	/// <param name="friction">Acceleration of the ball, must be negative</param>
	public float ForceToCoverDistance(float distance, float friction)
	{
		float v0 = Mathf.Sqrt(2f * Mathf.Abs(friction) * Mathf.Abs(distance));
		return v0;
	}

	/// <summary>
	/// Calculates initial vertical velocity for the ball to reach <paramref name="targetHeight"/> height
	/// within <paramref name="time"/>, with given <paramref name="gravity"/>
	/// </summary>
	/// <param name="targetHeight">Target height</param>
	/// <param name="time">Time</param>
	/// <param name="gravity">Gravity</param>
	public float ForceToReachHeight(float targetHeight, float startingHeight, float gravity, float time)
	{
		//v = (height + 0.5 * | g | * t ^ 2) / t
		float v = (targetHeight + 0.5f * Math.Abs(gravity) * time * time - startingHeight) / time;
		// The ball is at targetHeight at the given time, which need not be the peak. Example: 0 to
		// 2 in 0.5 s with gravity 20 gives (2 + 2.5) / 0.5 = 9. time must be nonzero.
		return v;
	}
	#endregion

	#region Ownership
	public void AssignPlayerInPossession(Player player)
	{
		// Set whenever a non-null holder is replaced, including by null. Assigning from a loose
		// ball leaves it unchanged, so the receiver's event still names the passer.
		if (m_playerInPossession != null && m_playerInPossession != player)
		{
			PreviousPlayerInPossession = m_playerInPossession;
		}

		m_playerInPossession = player;
		HasBouncedSinceLastAir = false;

		// broadcast
		if (EventBallPossessionChanged != null)
		{
			EventBallPossessionChanged(m_playerInPossession, PreviousPlayerInPossession);
		}

		// Runs before m_lastPlayerInPossession is updated, because TriggerGKInteraction ignores a
		// keeper who is already the last holder or toucher. The shooter argument is the previous
		// last holder.
		if (player != null && player.IsGoalKeeper)
		{
			TriggerGKInteraction(player, m_lastPlayerInPossession, false);
		}

		// set last player in possession
		if (player != null)
		{
			m_lastPlayerInPossession = player;
			LastPlayerToTouch = player;
		}
	}

	public void ReleaseBall()
	{
		if (m_playerInPossession != null)
		{
			m_playerInPossession.ReleaseBall();
		}

		AssignPlayerInPossession(null);

		PlayerController.Instance.ReleaseControls(false);
	}

	public bool TrySnatchBall(Player player)
	{
		// Refused during invincibility frames, while out or in the goal.
		if (m_invincible || IsOut || GameGlobals.BallOut.BallIsInGoal)
		{
			return false;
		}

		if (m_invincibleToPlayer == player)
		{
			return false;
		}

		if (m_playerInPossession == null ||
			m_playerInPossession.Physics.NotInteractable ||
			!MathHelper.IsColliding(m_playerInPossession.Physics, this, false))
		{
			// we stop the ball
			ResetVelocities(!player.IsHeading);

			// if the player is already owning the ball, we DON'T re-assign later on
			if (m_playerInPossession != null && m_playerInPossession != player)
			{
				m_playerInPossession.ReleaseBall();
			}

			// Taken when the ball is loose, the holder isn't interactable, or the holder no longer
			// overlaps it. A heading player keeps vertical speed because ResetVelocities skips it.
			AssignPlayerInPossession(player);

			return true;
		}

		// hit
		return false;
	}
	#endregion

	#region Dribbling
	public void DribbleBall(Vector2 direction, float force)
	{
		// no one has the ball?
		if (m_playerInPossession == null) 
		{
			return;
		}

		// Together with SetInvincible, this freezes the base velocity update until invincibility
		// ends.
		m_justDribbled = true;

		SetInvincible();

		// ball jumps infront of player
		m_position = m_playerInPossession.Physics.CollisionPoint + direction * (m_playerInPossession.Physics.Radius + Radius * 1.1f);

		// Placed just outside contact, at player radius plus 1.1 ball radii (0.165 at radius
		// 0.15). Possession stays with the dribbler, and there is no vertical force.
		Kick(direction, force, 0f);
	}
	#endregion
	#region Passing & Shooting
	public void SlideTackleShot(Vector2 direction, float force, Player slideTacklePlayer)
	{
		SetInvincible();

		bool isSlideTackleShot = slideTacklePlayer != null;
		Player shooter = (isSlideTackleShot) ? slideTacklePlayer : m_playerInPossession;

		if (!isSlideTackleShot)
		{
			// apply direction noise
			PassApplyNoiseToBallDirection(ref direction, m_playerInPossession.ShootSkill, false, !shooter.IsPCPlayer);

			// apply force noise
			ApplyNoiseToBallForce(ref force, m_playerInPossession.ShootSkill, false, !shooter.IsPCPlayer);
		}

		if (m_playerInPossession != null)
		{
			m_playerInPossession.ReleaseBall();
		}

		AssignPlayerInPossession(null);

		if (isSlideTackleShot)
		{
			LastPlayerToTouch = slideTacklePlayer;
		}

		// we don't want to rotate z
		Kick(direction, force);

		// dispatch shot event
		if (!isSlideTackleShot && EventBallShot != null)
		{
			EventBallShot(shooter, m_position, direction, force);
		}

		// dispatch slide tackle shot event
		if (isSlideTackleShot)
		{
			Debug.Log("Slide tackle shot");
			if (EventBallShotSlideTackle != null) EventBallShotSlideTackle(shooter);
		}
	}

	public void ShootBall(Player shooter, Vector2 direction, float force, float zForce, float inputCurveAngle, float cappedCurveAngle, bool useHeaderSkill = false, Player slideTacklePlayer = null)
	{
		// Runs before shooter is replaced, so on slide tackles the per-player block applies to the
		// shooter argument.
		SetInvincible(shooter);
				
		bool isSlideTackleShot = slideTacklePlayer != null;
		if (isSlideTackleShot)
		{
			shooter = slideTacklePlayer;
		}

		if (!isSlideTackleShot)
		{
			// apply force noise
			ApplyNoiseToBallForce(ref zForce, shooter.ShootSkill, false, !shooter.IsPCPlayer);

			int skill = useHeaderSkill ? shooter.HeadingSkill : shooter.ShootSkill;
			float forceNoise = ApplyNoiseToBallForce(ref force, skill, false, !shooter.IsPCPlayer);

			// additional curve noise is applied if forceNoise > 0
			float additionalCurveScale = 1f;
			// forceNoise is the force scale, and 0 at perfect skill. An overhit by a player below
			// skill 5 adds curve: scale 1.2 at skill 3 gives 1.2 + 2·0.05 = 1.3.
			if (forceNoise > 1f && skill < 5)
			{
				additionalCurveScale = forceNoise + (5 - skill) * 0.05f;
			}

			// direction not used currently?
			Vector2 direction2 = shooter.FacingDirection;
			direction2 = new Vector2(direction2.y, -direction2.x);
			InitiateDiviation(inputCurveAngle, cappedCurveAngle, skill, !shooter.IsPCPlayer, additionalCurveScale);
		}
		if (m_playerInPossession != null)
		{
			m_playerInPossession.ReleaseBall();
		}

		AssignPlayerInPossession(null);

		if (isSlideTackleShot)
		{
			// With the tackler as last toucher, BounceOffPlayer ignores an immediate bounce off
			// them.
			LastPlayerToTouch = slideTacklePlayer;
		}
		
		// we don't want to rotate z
		Kick(direction, force, zForce);

		// dispatch shot event
		if (!isSlideTackleShot && EventBallShot != null)
		{
			EventBallShot(shooter, m_position, direction, force);
		}

		// dispatch slide tackle shot event
		if (isSlideTackleShot && EventBallShotSlideTackle != null)
		{
			EventBallShotSlideTackle(shooter);
		}
	}

	public void ShootCurveBall(Player shooter, Vector2 direction, Vector2 targetPoint, Ball.EShotForce shotForceLevel, float curveAngle, bool isDuringHeading)
	{
		GameSettings.Settings settings = GameSettings.Current;
		
		m_shotTarget = targetPoint;
		float force = 0;

		// ball min distance is special case for not letting ball disappear on over-shoots
		bool isPlayerAiming = (Vector2.Dot(direction.normalized, Vector2.up) > 0);
		// A direction with positive y counts as aiming at the right goal.
		Vector2 shootToArea = isPlayerAiming ? GameGlobals.Pitch.RightGoal.GoalLineCenterPoint : GameGlobals.Pitch.LeftGoal.GoalLineCenterPoint;
		float distanceToGoal = (shootToArea - m_position).magnitude;
		// At least 1, so the division by desiredDistance below can't hit zero. Beyond
		// maxShootRange, that range is used instead of the goal distance.
		float desiredDistance = Mathf.Max(1f, Mathf.Min(distanceToGoal, settings.maxShootRange)); // distance ball flies
		
		// we calulate the initial shot force
		float shootingForce = Math.Max(GameSettings.Current.maxShootForce * 3f, ForceToCoverDistance(desiredDistance * 2.5f, m_friction));
		// shootingForce is the larger of 3× maxShootForce and the speed that would carry 2.5×
		// desiredDistance, so the ball still moves at the desired distance. If the time is -1, the
		// vertical force assumes 1.5 s; otherwise at least 0.1 s, keeping ForceToReachHeight's
		// divisor nonzero.
		float timeToTravelDistance = TimeToCoverDistance(desiredDistance, shootingForce);
		float shootingZForce = (timeToTravelDistance > 0) ?	CalculateShotZForce(shotForceLevel, Mathf.Max(timeToTravelDistance, 0.1f)) :
															CalculateShotZForce(shotForceLevel, 1.5f);
		
		// reduce curve distribution to make it fair for all
		float maxSwerveAngle = StatCalculationsHelper.CalculateMaxSwerveAngle(isDuringHeading ? shooter.HeadingSkill : shooter.TechniqueSkill, 
			GameSettings.Current.minCurveAngleLimit, GameSettings.Current.maxShotCurveAngleLimit);
		// Skill caps the magnitude while keeping the sign of curveAngle. ShootBall still gets the
		// raw curveAngle for the deviation report.
		float absoluteCurveAngle = Mathf.Min(Mathf.Abs(curveAngle), maxSwerveAngle) * Mathf.Sign(curveAngle);

		// in case of aiming for a target area based on the physical shooting strength
		float maxRange = StatCalculationsHelper.CalculateShotMaxRange(shooter.StrengthSkill, settings.minShootRange, settings.maxShootRange);
		// Caps the shot at the shooter's strength range and never scales up. maxRange 20 against
		// desiredDistance 30 scales both forces to 2/3.
		float scaleDownDegree = Mathf.Min(1f, maxRange / desiredDistance);
		shootingForce *= scaleDownDegree;
		shootingZForce *= scaleDownDegree;

		// first we shoot the ball
		direction = MathHelper.RotateVector(direction, 2f * absoluteCurveAngle * Mathf.Deg2Rad);
		ShootBall(shooter, direction, shootingForce, shootingZForce, curveAngle, absoluteCurveAngle, isDuringHeading);
		// Uses shootingForce before ShootBall's noise. If the ball cannot reach the target this is
		// -0.8, and UpdateSwerve then treats the swerve as the aftertouch kind.
		m_targetTravelTime = TimeToCoverDistance(m_shotTarget, shootingForce) * 0.8f;
		m_travelTime = 0f;
		m_prevAngle = 0f;

		// initiate shooting swerve
		try
		{
			// Mathf.Sign gives 1 for zero, but Math.Sign inside InitiateSwerve gives 0. With zero
			// y velocity the swerve sign is therefore 0 and no bend happens; otherwise the two y
			// signs cancel and the sign follows the curve angle. Math.Sign also throws on NaN,
			// which the catch logs after the kick has already been applied.
			InitiateSwerve(Mathf.Sign(absoluteCurveAngle) * Mathf.Sign(m_velocity.y), Mathf.Abs(absoluteCurveAngle), false);
		}
		catch (Exception e)
		{
			Debug.LogError(e.ToString());
		}

		DebugInfoArea.SetShotForceLevel(shotForceLevel);
	}

	public void PassBall(Vector2 direction, Player receiver, float force)
	{
		SetInvincible(m_playerInPossession);

		// distance noise scaling
		float distanceToTarget = (receiver.Physics.Position - m_playerInPossession.Physics.Position).magnitude;
		// Long passes scale noise by distance. Passes of 3 units or less only get force noise
		// upward, so noise never makes them fall short.
		float noiseScaling = GetNoiseDownScale(distanceToTarget);
		PassApplyNoiseToBallDirection(ref direction, m_playerInPossession.PassSkill, true, !m_playerInPossession.IsPCPlayer, noiseScaling);

		// calculate pass force
		ApplyNoiseToBallForce(ref force, m_playerInPossession.PassSkill, true, !m_playerInPossession.IsPCPlayer, (distanceToTarget <= 3f), noiseScaling);
		float zForce = CalculatePassZForce((distanceToTarget));

		// store before clearing player in possession
		Player passer = m_playerInPossession;

		m_playerInPossession.ReleaseBall();

		LastPassingPlayer = passer;
		AssignPlayerInPossession(null);

		// kick + force
		Kick(direction, force, zForce);

		// dispatch event
		if (EventBallPassed != null) EventBallPassed(passer, receiver, null);
	}

	public void HeadingPass(Player player, Vector2 direction, Player receiver, float force)
	{
		// The force argument is always replaced by CappedForce, aimed at the receiver's collision
		// point plus direction.
		SetInvincible(m_playerInPossession);

		// cap heading pass
		if (CappedForce(receiver.Physics.CollisionPoint + direction, GameSettings.Current.maxHeadingDistance, out force))
		{
			Vector2 target = m_position + direction * GameSettings.Current.maxHeadingDistance;

			receiver.Physics.SetDesiredPosition(target);
		}

		// calculate pass force
		Vector2 passRecepients = receiver.Physics.Position - player.Physics.Position;
		float zForce = CalculatePassZForce((passRecepients.magnitude));

		// adds noise to the ball and produce heading pass
		PassApplyNoiseToBallDirection(ref direction, player.HeadingSkill, true, !player.IsPCPlayer);
		ApplyNoiseToBallForce(ref force, player.HeadingSkill, true, !player.IsPCPlayer);

		if (m_playerInPossession != null)
		{
			m_playerInPossession.ReleaseBall();
		}

		LastPassingPlayer = m_playerInPossession;
		AssignPlayerInPossession(null);

		// add height
		Kick(direction, force, zForce);

		// dispatch event
		if (EventBallPassed != null) EventBallPassed(player, receiver, null);
	}

	//returns true if in the air and a possible boost
	public bool BoostPass(Player receiver, Vector2 destination)
	{
		float ballTime = TimeToCoverDistance(destination);

		// -1 means the ball stops before destination.
		if (ballTime < 0)
		{
			Debug.LogWarning("Ball.BoostPass - BallTime < 0");
			return false;
		}

		// Vertical speed that puts the ball at m_inAirHeight when it reaches destination after
		// ballTime.
		m_zVelocity = CalculateHighPassZForce(m_inAirHeight, ballTime);

		if (EventBallPassedHigh != null) EventBallPassedHigh(receiver);

		return true;
	}

	public void PassBallToPoint(Vector2 direction, Player closestPlayer, Vector2 destination, float force)
	{
		SetInvincible(m_playerInPossession);

		float distanceToDestination = (destination - m_playerInPossession.Physics.Position).magnitude;
		PassApplyNoiseToBallDirection(ref direction, m_playerInPossession.PassSkill, true, !m_playerInPossession.IsPCPlayer);
		ApplyNoiseToBallForce(ref force, m_playerInPossession.PassSkill, true, !m_playerInPossession.IsPCPlayer);

		float zForce = CalculatePassZForce(distanceToDestination);

		// store before clearing player in possession
		Player passer = m_playerInPossession;

		m_playerInPossession.ReleaseBall();

		LastPassingPlayer = m_playerInPossession;
		AssignPlayerInPossession(null);

		// height
		Kick(direction, force, zForce);

		// dispatch event
		if (EventBallPassed != null) EventBallPassed(passer, closestPlayer, destination);
	}

	public void ThrowIn(Player receiver)
	{
		SetInvincible();

		Vector2 passDirection = receiver.Physics.CollisionPoint - m_position;
		float force;
		// we cap the throwin
		if (CappedForce(receiver.Physics.CollisionPoint + passDirection.normalized, GameSettings.Current.maxThrowinDistance, out force))
		{
			Vector2 target = m_position + passDirection.normalized * GameSettings.Current.maxThrowinDistance;
			receiver.Physics.SetDesiredPosition(target);
		}
		else
		{
			receiver.Physics.SetDesiredPosition(receiver.Physics.CollisionPoint);
		}

		// wait for ball to come into position to successfully receive in ball proximity check
		receiver.Team.SetReceiver(receiver);

		// store before clearing player in possession
		Player passer = m_playerInPossession;

		m_playerInPossession.ReleaseBall();

		LastPassingPlayer = m_playerInPossession;
		AssignPlayerInPossession(null);

		// The throw starts at m_inAirHeight. The offset is set at once rather than waiting for
		// UpdatePosition.
		Height = m_inAirHeight;
		m_collisionOffset = m_height * m_heightDisplacementDir;
		
		float zForce = CalculatePassZForce(passDirection.magnitude);
		Kick(passDirection.normalized, force, (zForce > 0) ? zForce : CalculateZForceToReachHeight(m_inAirHeight));

		// dispatch event
		if (EventBallPassed != null)  EventBallPassed(passer, receiver, null);
	}

	public void ThrowInToPoint(Vector2 passDestination)
	{
		SetInvincible();

		Vector2 passDirection = passDestination - m_position;
		float force;
		Vector2 desiredTargetPoint;
		// we cap the throwin
		if (CappedForce(passDestination, GameSettings.Current.maxThrowinDistance, out force))
		{
			desiredTargetPoint = m_position + passDirection.normalized * GameSettings.Current.maxThrowinDistance;
		}
		else
		{
			desiredTargetPoint = passDestination;
		}
		
		Player passer = m_playerInPossession;
		// find closest player to final position
		Player destinationPlayer = passer.Team.FindClosestPlayer(desiredTargetPoint, false, passer, false, false);

		// set desired target to throw-in
		destinationPlayer.Physics.SetDesiredPosition(desiredTargetPoint);

		// wait for ball to come into position to successfully receive in ball proximity check
		destinationPlayer.Team.SetReceiver(destinationPlayer);

		m_playerInPossession.ReleaseBall();

		AssignPlayerInPossession(null);

		Height = m_inAirHeight;
		m_collisionOffset = m_height * m_heightDisplacementDir;
		
		float zForce = CalculatePassZForce(passDirection.magnitude);
		Kick(passDirection.normalized, force, (zForce > 0) ? zForce : CalculateZForceToReachHeight(m_inAirHeight));

		// dispatch event
		if (EventBallPassed != null) EventBallPassed(passer, destinationPlayer, desiredTargetPoint);
	}

	private bool CappedForce(Vector2 destination, float maxDistance, out float cappedForce)
	{
		Vector2 distanceToPass = destination - m_position;
		
		float sqrMag = distanceToPass.sqrMagnitude;
		// Beyond maxDistance, the force covers exactly maxDistance and true tells callers to move
		// the receiver to the capped point. Within it, the force for the real distance is scaled
		// by extraPassForceFactor.
		if (sqrMag > maxDistance * maxDistance)
		{
			cappedForce = ForceToCoverDistance(maxDistance, m_friction);
			return true;
		}

		cappedForce = ForceToCoverDistance(destination, m_friction) * GameSettings.Current.extraPassForceFactor;
		return false;
	}

	public void GoalKick(Player kicker, Vector2? shootDirection = null)
	{
		SetInvincible();

		GameSettings.Settings settings = GameSettings.Current;
		
		// if no direction given, we assume an arbitrary shot direction, pointing backwards
		if (!shootDirection.HasValue)
		{
			// Aims at a random x between 25% and 75% of pitch width on the centre line.
			float x = UnityEngine.Random.Range(0.25f, 0.75f) * GameGlobals.Pitch.Bounds.width;
			shootDirection = (new Vector2(x, GameGlobals.Pitch.CenterPoint.y) - kicker.Physics.Position).normalized;
		}

		float distanceToTravel = StatCalculationsHelper.CalculateGoalKickForce(kicker.TechniqueSkill, settings.goalKickMinRange, settings.goalKickMaxRange);
		float shootingForce = ForceToCoverDistance(distanceToTravel, m_friction);

		// Read before release so the shot event names the holder, or null if nobody held it.
		Player playerInPossession = m_playerInPossession;
		if (m_playerInPossession != null)
		{
			m_playerInPossession.ReleaseBall();
		}

		AssignPlayerInPossession(null);

		Kick(shootDirection.Value, shootingForce, CalculatePassZForce(settings.longPassDistance) * settings.goalKickHeightScale);

		// dispatch shot event
		if (EventBallShot != null) 
		{
			EventBallShot(playerInPossession, m_position, shootDirection.Value, shootingForce);
		}

		// dispatch goal kick event
		if (EventGoalKick != null)
		{
			EventGoalKick();
		}
	}

	private void Kick(Vector2 direction, float force, float zForce = 0)
	{
		// Replaces both velocities outright; swerve, spin and deviation flags are left unchanged.
		m_velocity = direction * force;
		m_zVelocity = zForce;
	}
	
	#region Noise
	/// <summary>
	///  Adds a lot of noise to the pass based on the pass skill of the player
	/// brings the player in every direction between -angle and +angle
	/// the more ignorant the player the more spread out will the player cover the spectrum between -angle and +angle
	/// </summary>
	/// <param name="direction">Direction.</param>
	/// <param name="playerSkill">Player skill.</param>
	private float PassApplyNoiseToBallDirection(ref Vector2 direction, int playerSkill, bool isPass, bool isAI, float noiseScale = 1f)
	{
		// perfect skill - no noise needed
		if (GameGlobals.SkillMax == playerSkill)
		{
			return 0;
		}

		GameSettings.Settings settings = GameSettings.Current;

		// other skill levels
		// convert skill to noise range degree, the lower the more spread out range of movement
		float skillDegree = (float)(GameGlobals.SkillMax - playerSkill) / GameGlobals.SkillMax;

		// the upper bound for the deviation for the ball travel direction.
		float angleNoise;
		if (isPass)
		{
			angleNoise = settings.passAngleNoise * (isAI ? settings.aiPassNoiseFactor : 1f);
		}
		else
		{
			angleNoise = settings.GetShootAngleNoise(isAI); 
		}

		// skillDegree is 0 at SkillMax and 1 at skill 0. Example: half of SkillMax with angleNoise
		// 10 allows up to 5 degrees. The magnitude is uniform in that range and the side is a coin
		// flip.
		float maxDeviationAngle = skillDegree * angleNoise * noiseScale;

		// 50% left side, 50% right side
		float deviationAngle = UnityEngine.Random.Range(0, maxDeviationAngle) * (UnityEngine.Random.Range(0f, 1f) > 0.5f ? (-1) : 1);

		direction = MathHelper.RotateVector(direction, Mathf.Deg2Rad * deviationAngle);
		return deviationAngle;
	}

	private float ApplyNoiseToBallForce(ref float force, int playerSkill, bool isPass, bool isAI, bool alwaysPositve = false, float noiseScale = 1f)
	{
		// perfect skill - no noise needed
		if (GameGlobals.SkillMax == playerSkill)
		{
			return 0;
		}

		GameSettings.Settings settings = GameSettings.Current;

		// other skill levels
		// convert skill to noise range degree, the lower the more spread out range of movement
		float skillDegree = (float)(GameGlobals.SkillMax - playerSkill) / GameGlobals.SkillMax;

		// the upper bound for the deviation for the ball travel direction.
		float forceNoise;
		if (isPass)
		{
			forceNoise = settings.passForceNoise * (isAI ? settings.aiPassNoiseFactor : 1f);
		}
		else
		{
			forceNoise = settings.GetShootForceNoise(isAI); 
		}

		float maxDeviationForce = skillDegree * forceNoise * noiseScale;
		// The scale is 1 ± a uniform amount up to maxDeviationForce, and alwaysPositve forces the
		// + side. Perfect skill returns 0 rather than a scale of 1.
		float deviationScale = 1.0f + UnityEngine.Random.Range(0, maxDeviationForce) * ((UnityEngine.Random.Range(0f, 1f) > 0.5f && !alwaysPositve) ? (-1) : 1);
		force = force * deviationScale;

		return deviationScale;
	}

	private float GetNoiseDownScale(float distanceToTarget)
	{
		GameSettings.Settings settings = GameSettings.Current;

		if (distanceToTarget < settings.passLongLengthMin)
		{
			return 1;
		}

		// From the min to the max length the factor blends linearly, and it is held beyond.
		// Example: min 10, max 30 and distance 20 give the midpoint of the two factors.
		float lengthToScale = Mathf.Clamp01((distanceToTarget - settings.passLongLengthMin) / (settings.passLongLengthMax - settings.passLongLengthMin));
		return  Mathf.Lerp(settings.passLongNoiseFactorMin, settings.passLongNoiseFactorMax, lengthToScale);
	}
	#endregion Noise
	#endregion Passing & Shooting

	#region Aftertouch
	public bool AfterTouch(Vector2 aftertouchDirection, float swipeStrength, bool duringPass)
	{
		if (WasLastPossessionPCTeam && CanApplyAftertouch)
		{
			// Only a fully vertical swipe outside passes spins the ball. The y sign is flipped
			// with the ball's y travel, so it is relative to the ball's path. True is returned
			// whenever aftertouch is allowed, even without spin.
			if (!duringPass && Mathf.Approximately(Math.Abs(aftertouchDirection.y), 1f))
			{
				aftertouchDirection.y *= Math.Sign(m_velocity.y);
				InitiateSpin(aftertouchDirection.y);
			}

			return true;
		}

		return false;
	}

	private void InitiateSpin(float spinDirection)
	{
		m_swerveDirectionSign = Math.Sign(spinDirection);
		// Positive spin speeds the ball along its path by 1.5× spinBoost and pushes it down by
		// spinBoost. Negative spin slows it and lifts it.
		m_velocity += m_velocity.normalized * GameSettings.Current.spinBoost * 1.5f * m_swerveDirectionSign;
		m_zVelocity += -GameSettings.Current.spinBoost * m_swerveDirectionSign;

		IsSpinning = true;
	}

	private void InitiateSwerve(float swerveDirection, float maxSwerveAngle, bool duringPass)
	{
		m_swerveVelocity = m_initialSwerveVelocity;
		m_initialVelDirection = m_velocity.normalized;

		// Stored doubled; the shot swerve then turns up to twice this value.
		m_shotCurveAngle = maxSwerveAngle * 2;
		m_swerveDirectionSign = Math.Sign(swerveDirection) * Math.Sign(m_velocity.y);

		IsSwerving = true;

		if (duringPass)
		{
			// -1 routes UpdateSwerve to the aftertouch branch. Shots rely on ShootCurveBall having
			// set a travel time.
			m_targetTravelTime = -1;
		}
	}

	private void InitiateDiviation(float inputCurveAngle, float cappedCurveAngle, int playerSkill, bool isAI, float noiseScale = 1f)
	{
		// perfect skill - no noise needed
		if (GameGlobals.SkillMax == playerSkill)
		{
			// Perfect skill also cancels any deviation still running.
			IsDiviating = false;
			return;
		}

		m_diviationAngle = 0;
		IsDiviating = true;

		GameSettings.Settings settings = GameSettings.Current;

		// other skill levels
		// convert skill to noise range degree, the lower the more spread out range of movement
		float skillDegree = (float)(GameGlobals.SkillMax - playerSkill) / GameGlobals.SkillMax;
		
		// the upper bound for the deviation for the ball travel direction.
		float angleNoise = settings.GetShootAngleNoise(isAI);
		
		// make curve shots bowl toward center, shots coming from left will still bowl to the left etc.
		float dir = Mathf.Sign(-cappedCurveAngle);
		float maxDeviationAngle = skillDegree * angleNoise * noiseScale;
		float maxLeft = maxDeviationAngle * 0.1f;
		float maxRight = maxDeviationAngle * 0.9f;
		// Drawn from -10% to +90% of the allowed deviation, so deviation leans positive. A maximum
		// of 10 gives -1 to 9 degrees.
		m_targetDiviationAngle = UnityEngine.Random.Range(-maxLeft, maxRight);


		if (OnDivationInfo != null)
		{
			OnDivationInfo(inputCurveAngle, maxLeft, maxRight);
		}
	}


	#endregion Aftertouch

	public void StopBall(Player player)
	{
		if (m_playerInPossession == player)
		{
			ResetVelocities();
		}
	}

	#region Height calculation

	// USED for dribble force
	private float CalculateZForceToReachHeight(float targetHeight)
	{
		// Reuses the distance formula with gravity, giving the upward speed that peaks at
		// targetHeight. From the ground, 1.5 with gravity -20 needs √60 ≈ 7.75. A target below the
		// current height still yields an upward speed.
		return ForceToCoverDistance(targetHeight - m_height, m_gravity);
	}

	private float CalculateZForceToReachHeight(float targetHeight, float startingHeight, float time)
	{
		return ForceToReachHeight(targetHeight, startingHeight, m_gravity, time);
	}

	private float CalculatePassZForce(float passDistance)
	{
		if (passDistance < GameSettings.Current.midLongPassDistance)
		{
			return 0f;
		}

		// Passes under midLongPassDistance stay on the ground. Beyond that, height grows linearly
		// with distance up to longPassHeight at longPassDistance and is held there.
		float height = GameSettings.Current.longPassHeight * Mathf.Min(1f, passDistance / GameSettings.Current.longPassDistance);
		return CalculateZForceToReachHeight(height);
	}

	public float CalculateHighPassZForce(float targetHeight, float time)
	{
		return CalculateZForceToReachHeight(targetHeight, m_height, time);
	}

	private float CalculateShotForce(float distance, EShotForce shotForce)
	{
		float forceNeeded = ForceToCoverDistance(distance, m_friction);

		return forceNeeded;
	}

	/// <summary>
	/// Calculates Z Force of ball when shooting given the shot force level
	/// </summary>
	/// <returns>Initial vertical velocity</returns>
	/// <param name="shotForce">Shot Force level</param>
	/// <param name="time">Time</param>
	private float CalculateShotZForce(EShotForce shotForceLevel, float time)
	{
		float goalHeight = (GameGlobals.Pitch.Info.goalHeight);
		float postRadius = (GameGlobals.Pitch.Info.goalPostRadius);
		// Usable height under the crossbar is the goal height minus two post radii and the ball
		// radius. Low, Middle and High aim at 25%, 50% and 100% of it; other values use Low.
		float relativeGoalHeight = goalHeight - postRadius * 2f - m_radius;

		float middleHeight = relativeGoalHeight * 0.5f;
		float lowHeight = relativeGoalHeight * 0.25f;

		float height = 0f;
		switch (shotForceLevel)
		{
			case EShotForce.None:
				height = 0f;
				break;

			case EShotForce.Low:
				height = lowHeight;
				break;

			case EShotForce.Middle:
				height = middleHeight;
				break;

			case EShotForce.High:
				height = relativeGoalHeight;
				break;

			default:
				height = lowHeight;
				break;
		}
		
		// The ball is at that height after time seconds. None still gives an upward speed: from
		// the ground with gravity -20 and time 1, it leaves at 10 and lands at 1 s.
		return CalculateZForceToReachHeight(height, m_height, time);
	}
	#endregion

	#region Invincibility
	private void SetInvincible(Player toPlayer = null)
	{
		m_invincibleToPlayer = toPlayer;
		m_invincible = true;
		m_invincibleFrameCount = 0.0f;
		m_invincibleTime = Time.realtimeSinceStartup;
	}
	#endregion

	public void SetActiveChildren(bool active)
	{
		NGUITools.SetActiveChildren(gameObject, active);
	}

	public void HaltXYVelocity()
	{
		m_velocity = Vector2.zero;
	}

	public void HaltZVelocity()
	{
		m_zVelocity = 0;
	}

	public void DampAndReflectZVelocity(float dampeningFactor)
	{
		DampZVelocity(dampeningFactor);
		// Example: -8 with factor 0.5 becomes 4.
		m_zVelocity *= -1f;
	}

	public void DampZVelocity(float dampeningFactor)
	{
		m_zVelocity *= dampeningFactor;
	}

	#region Enums
	public enum EShotForce
	{
		None,
		Low, 
		Middle, 
		High
	}
	#endregion
}
