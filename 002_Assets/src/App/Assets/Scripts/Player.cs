using UnityEngine;
using System;

/// <summary>
/// Player class.
/// </summary>
public partial class Player : MonoBehaviour
{
    #region Const members
    private const int c_goalShotTests = 4;

    // determines the distance you need to be close to be considered as defending
    private const float c_defensiveDistance = 1.5f;

    // determines the distance you need to be close to be considered a threat by the keeper
    private const float c_threatDistance = 14.0f;

    private const float c_slideTackleDistance = 3.0f;

    private const float c_shootingConeMinPercentage = 0.8f;

    // Cooldown time for player after releasing the ball with a pass/shot
    private const float c_releaseBallCooldownTime = 0.1f;

    // Cooldown time for the player after tackling or sliding
    private const float c_interactionCooldownTime = 0.3f;

    // Cooldown time for the player after falling over
    private const float c_fellOverCooldownTime = 2.5f;

    // Cooldown time for the player after being injured
    private const float c_injuryCooldownTime = 4.0f;
    #endregion

    #region Static and constant members
    // called when a player starts sliding (tackling)
    public static Action<Player> EventSlideStart;

    //called when the player has finished sliding (like biting the grass)
    public static Action<Player> EventSlideEnd;

    // Called from slide tackle and from normal tackle. 
    // First parameter is the player who is successfully performing the tackle, second parameter is the one being tackled
    // Third parameter is the angle between the two players in degrees
    public static Action<Player, Player, float, bool> EventTackleOccurred;

    // Called when the player tries to tackle the enemy but fails to find him
    public static Action<Player> EventTackleFailed;

    // Called when a PC Player is trying to pass to someone
    public static Action<Player, Player> EventPCPassRequested;

    // Called when a PC Player is trying to pass to a pitch location
    public static Action<Vector2, bool> EventPCPassToPointRequested;

    //called when the player is trying to shoot
    public static Action<Player> EventPCShotRequested;

    // Called when the player starts a one-two run, and is for cue-point UI.
    public static Action<Player> EventOneTwoRunInitiated;
    #endregion

    #region Public enums
    public enum EPlayerAction
    {
        Normal = 0,

        // first dribbling option - will dribble in the direction that the player is currently intending to face
        DirectionDribble,

        // second dribbling option - will dribble towards the last destination where the player has moved
        DestinationDribble,

        // used when the player no longer has input. it will dribble towards the point in the input it had just before.
        PostDribble,

        Shoot,
        FirstTimeShot,

        Pass,
        FirstTimePass,

        Tackle,
        HeadingPass,
        HeadingShot
    };
    #endregion

    #region Private members
    private PlayerData                  m_info;
    private Team                        m_team;

    private Player                      m_passReceiver;
    private Vector2                     m_passDestination = Vector2.zero;
    private Vector2                     m_passDirection = Vector2.zero;

    private Vector2                     m_shootDirection = Vector2.zero;
    private Vector2                     m_shotTarget = Vector2.zero;
    private float                       m_shootCurveAngle;

    private Vector2                     m_dribbleDirection = Vector2.zero;

    private Ball.EShotForce             m_shotForceLevel;
    private EPlayerAction               m_playerActionState;

    private Vector3                     m_ballReflectionOverride = Vector3.zero;

    private float                       m_playerColliderSize = 3.0f; // the multiplier for the player's collider

    private float                       m_interactionCooldown = 0.0f;

    private float                       m_interceptionChaseCooldown = 0.0f;

    private bool                        m_lastActionWasInterception;

    private bool                        m_sliding;
    private bool                        m_heading; 
    private bool                        m_nudged;
    private bool                        m_fellOver;
    private bool                        m_hasSlideTackledBall;

    private bool                        m_canBeControlled = true;

    private bool                        m_isDiving;
    private bool                        m_isJumping;

    private PlayerMovement              m_playerMovement;
    private PlayerAI                    m_playerAI;
    private UIPlayer                    m_playerUI;

    private int                         m_moveSpeedSkill;
    private int                         m_techniqueSkill;
    private int                         m_passSkill;
    private int                         m_shootSkill;
    private int                         m_staminaSkill;
    private int                         m_strengthSkill;
    private int                         m_tacklingSkill;
    private int                         m_headingSkill;
    private int                         m_mentalitySkill;
    #endregion

    // we add this number to manually make up for the big collision distance between Player and Player
    public float m_meetupDistance = 10.0f;

    // The current action state
    public EPlayerAction ActionState
    {
        get { return m_playerActionState; }
    }

    // Static player information
    public PlayerData Info
    {
        get { return m_info; }
    }

    // Dynamic player information
    public PlayerDynamicInfo DynamicInfo
    {
        get { return m_info.DynamicInfo; }
    }

    // Get the full name of the player
    public string PlayerName
    {
        get { return m_info.GetFullName(true, false); }
    }

    // move speed
    public int MoveSpeedSkill
    {
        get 
        { 
            // Energy affects move speed
            return DynamicInfo.GetEnergyAffectedValue(m_moveSpeedSkill, 1);
        }
    }

    // technique
    public int TechniqueSkill
    {
        get 
        { 
            // Energy affects technique
            return DynamicInfo.GetEnergyAffectedValue(m_techniqueSkill, 0);
        }
    }

    // passing accuracy
    public int PassSkill
    {
        get 
        { 
            // Energy affects passing
            return DynamicInfo.GetEnergyAffectedValue(m_passSkill, 0);
        }
    }

    // shot accuracy
    public int ShootSkill
    {
        get 
        { 
            // Energy affects shooting
            return DynamicInfo.GetEnergyAffectedValue(m_shootSkill, 0);
        }
    }

    // heading accuracy
    public int HeadingSkill
    {
        get 
        { 
            // Energy affects heading
            return DynamicInfo.GetEnergyAffectedValue(m_headingSkill, 0);
        }
    }

    // Strength
    public int StrengthSkill
    {
        get 
        { 
            // Energy affects strength
            return DynamicInfo.GetEnergyAffectedValue(m_strengthSkill, 0);
        }
    }

    // Tackling
    public int TacklingSkill
    {
        get 
        { 
            // Energy affects tackling
            return DynamicInfo.GetEnergyAffectedValue(m_tacklingSkill, 0);
        }
    }

    // Mentality 
    public int Mentality
    {
        get 
        { 
            // Energy affects mentality
            return DynamicInfo.GetEnergyAffectedValue(m_mentalitySkill, 0);
        }
    }

    // Stamina
    public int Stamina
    {
        get 
        { 
            // stamina itself is not affected by player energy
            return m_staminaSkill;
        }
    }

    // health of player as percentage (from 0.0f to 1.0f)
    public float HealthPercentage { get { return DynamicInfo.GetEnergyPercentage(); } }

    // The scaling applied to the energy loss per hour gained from match
    public float GameEnergyLossScale { get; set; }

    /// <summary>
    /// Determines the player number or the "jersey" number (for UI) basically.  
    /// Can be 1-20 (1-11 for main team, rest are for subs)
    /// </summary>
    public int PlayerNr
    {
        get { return m_info.shirtNumber; }
    }

    public bool IsGoalKeeper
    { 
        get { return PitchIndex == EPitchIndex.GoalKeeper; }
    }

    public Vector2 FacingDirection
    {
        get
        {
            // While sliding or heading, the facing comes from velocity. A stationary slide then
            // gives a zero vector.
            return MathHelper.DetermineGameDirection( m_sliding || m_heading 
                                                      ? m_playerMovement.Velocity.normalized
                                                      : m_playerMovement.Direction);
        }
    }

    public Vector2 FacingDirectionReal
    {
        get
        {
            return m_sliding || m_heading 
                ? m_playerMovement.Velocity.normalized
                : m_playerMovement.Direction;
        }
    }

    public Vector2 DribblingDirection
    {
        get { return m_dribbleDirection; }
    }

    //Whether this player is the best positioned player suitable for help when mouse button is not pressed.
    //When the mouse button is pressed, the player will become controllable regardless of this.
    public bool IsBestPositionedPlayer
    {
        get { return m_team.IsBestPositionedPlayer( this); }
    }

    //Squared distance between the player and the ball.
    //This is precalculated in Team.UpdateBestPositionedPlayer and is used when comapring
    //which player is the best positioned player.
    public float CompareDistance { get; set; }

    public bool IsHivemindPlayer
    {
        // A hivemind player is neither the best positioned player nor the ball holder.
        get { return !m_team.IsBestPositionedPlayer(this) && Ball.Instance.PlayerInPossession != this; }
    }

    public Team Team
    { 
        get { return m_team; }
    }

    public bool IsOnLeftSide
    {
        get { return m_team.IsLeftSide; }
    }

    public bool IsPCPlayer
    {
        get { 
            // PlayerController is not yet up and ready when kickoff positioning occurs.
            if ( !TeamManager.HasInstance)
                return false;

            //If the toggle mode between off and AI is on and its also on, then player
            //is controllable by AI, so they can't be controlled by PC.
            if ( TeamManager.Instance.IsPlayerUnderAIControl())
                return false;

            return ( m_team == TeamManager.Instance.PlayerControlledTeam);
        }
    }

    public bool IsOffense
    {
        get { return m_team.IsOffense; }
    }

    public bool IsDefense
    {
        get { return m_team.IsDefense; }
    }

    //Is the player the intended receiver of a pass?
    public bool IsReceivingPass
    { 
        get { return m_team.Receiver == this; }
    }

    //Is the player the one pressuring the enemy?
    public bool IsDefending
    {
        get { return m_team.Defender == this; }
    }

    public bool IsDribbling
    {
        get { return m_playerActionState == EPlayerAction.DirectionDribble || m_playerActionState == EPlayerAction.DestinationDribble || m_playerActionState == EPlayerAction.PostDribble; }
    }

    public bool IsSliding
    {
        get { return m_sliding; }
    }

    public bool IsHeading
    {
        get { return m_heading; }
    }

    public bool PreparedForHeading
    {
        get { return m_playerActionState == EPlayerAction.HeadingShot || m_playerActionState == EPlayerAction.HeadingPass; }
    }

    public bool HasSlideTackledBall
    {
        get { return m_hasSlideTackledBall; }
        set { m_hasSlideTackledBall = value; }
    }

    public bool IsInjured
    { 
        get 
        { 
            return DynamicInfo.IsInjured;
        }
    }
    //Whether the player fell over. 
    public bool FellOver
    {
        get { return m_fellOver; }
    }

    public bool IsNudged
    {
        get { return m_nudged; }
    }

    public PlayerMovement Physics
    {
        get { return m_playerMovement; }
    }

    //Whether player should adapt to a recent pass
    public bool AdaptToPass { get; set; }

    //Whether player should run towards the predicted pass position
    public bool RunTowardsPass { get; set; }

    public float InteractionCooldown
    {
        get { return m_interactionCooldown; }
        set { m_interactionCooldown = value; }
    }

    public EPitchIndex PitchIndex
    { 
        get { return DynamicInfo.PitchIndex; }
        set
        {
            DynamicInfo.PitchIndex = value;
        }
    }

    public EFormationPosition BestPosition
    {
        get { return m_info.BestPosition; }
    }

    public bool IsBenched
    { 
        get { return PitchIndex == EPitchIndex.Benched; }
    }

    public bool IsDiving
    {
        get { return m_isDiving; }
    }

    public float PlayerColliderSize
    {
        get { return m_playerColliderSize; }
    }

    // meetup distance uses the extra multiplier
    public float MeetupDistanceSq
    {
        get { return m_meetupDistance * m_meetupDistance; }
    }

    public static float DefensiveDistance
    {
        get { return c_defensiveDistance; }
    }

    public static float ThreatDistance
    {
        get { return c_threatDistance; }
    }

    public static float SlideTackleDistance
    {
        get { return c_slideTackleDistance; }
    }

    public bool IsJumping
    {
        get { return m_isJumping; }
    }

    public bool IsDoingSupportRun { get; set; }

    public PlayerAI PlayerAI
    {
        get
        {
            // The component is looked up only while the cache is null, then reused.
            if ( m_playerAI == null)
            {
                m_playerAI = GetComponent<PlayerAI>();
            }

            return m_playerAI;
        }
    }

    public UIPlayer PlayerUI
    {
        get
        {
            if ( m_playerUI == null)
            {
                m_playerUI = GetComponent<UIPlayer>();
            }

            return m_playerUI;
        }
    }

    //Toggle whether the player can be controlled or not. Players who are benched
    //can't be controlled, but one can modify this value at will if there are some conditions
    //which overwrite the state.
    public bool CanBeControlled
    {
        get { return m_canBeControlled; }
        set
        {
            m_canBeControlled = value;
        }
    }

    public Vector3 BallReflectionOverride
    {
        get { return m_ballReflectionOverride; }
        set { m_ballReflectionOverride = value; }
    }

    #region Interface
    /// <summary>
    /// Sets the skills to be very high or low for the tutorial.
    /// </summary>
    /// <param name="low">If <c>true</c> low; otherwise, high.</param>
    public void TutorialSkillChange( bool low)
    {
        // we set each affected skill in order to test the effects
        // later when adding some new skill, we should add the line here too.
        m_moveSpeedSkill = low ? 3 : 5;

        // Stamina is not changed here. ResetTutorialSkillChange restores the rest through
        // CacheSkills, which reads the current overwrite setting again.
        m_techniqueSkill = m_passSkill = m_shootSkill = m_strengthSkill = m_tacklingSkill = m_headingSkill = m_mentalitySkill = low ? 1 : 10;
    }

    /// <summary>
    /// Resets the skill values back to normal.
    /// </summary>
    public void ResetTutorialSkillChange()
    {
        CacheSkills();
    }


    // Handle initialialization
    public void Setup(PlayerData info, Team team)
    {
        m_info = info;
        m_team = team;

        // m_info must be assigned before this line, because DynamicInfo reads through it. The
        // energy status is computed before CacheSkills, which reads DynamicInfo's stat
        // modifications.
        DynamicInfo.CalculateEnergyStatus();
        CacheSkills();

        // we calculate the energy loss modifier the player will have per hour during match
        GameSettings.Settings settings = GameSettings.Current;
        // Stamina must already be cached here, so CacheSkills has to run first. Stamina is not
        // energy-affected. A stamina of half of SkillMax gives the midpoint between the min and
        // max loss scales.
        float staminaFactor = (float)Stamina / (float)GameGlobals.SkillMax;
        GameEnergyLossScale = Mathf.Lerp( settings.energyGameLossScaleLevelMin, settings.energyGameLossScaleLevelMax, staminaFactor);

        // The movement component is added only once. Calling Setup again re-initializes the
        // existing component.
        if ( m_playerMovement == null)
        {
            m_playerMovement = gameObject.AddComponent<PlayerMovement>();
        }
        m_playerMovement.Initialize( this);
    }

    private void CacheSkills()
    {
        // Cache all skill values so we won't have to take heed of energy and TeamMods
        // whenever these are fetched

        if ( TeamManager.Instance.OverwriteStats)
        {
            // With overwritten stats, every skill except stamina gets the same flat value, with no
            // team or stat modifiers and no clamp.
            int stats = m_team.IsPlayerControlled ? GameSettings.Current.playerStats : GameSettings.Current.aiStats;
            m_moveSpeedSkill = stats;
            m_techniqueSkill = stats;
            m_passSkill = stats;
            m_shootSkill = stats;
            m_strengthSkill = stats;
            m_tacklingSkill = stats;
            m_headingSkill = stats;
            m_mentalitySkill = stats;
        }
        else
        {
            int aMoveSpeedSkill = m_info.speed;
            int aTechniqueSkill = DynamicInfo.GetStatsModification( m_info.technique);
            int aPassSkill = DynamicInfo.GetStatsModification( m_info.passing);
            int aShootSkill = DynamicInfo.GetStatsModification( m_info.shooting);
            int aStrengthSkill = DynamicInfo.GetStatsModification( m_info.strength);
            int aTacklingSkill = DynamicInfo.GetStatsModification( m_info.tackling);
            int aHeadingSkill = DynamicInfo.GetStatsModification( m_info.heading);
            int aMentalitySkill = DynamicInfo.GetStatsModification( m_info.mentality);
            int aStaminaSkill = DynamicInfo.GetStatsModification( m_info.stamina);

            // Each skill is the base value, then the team modifier, then the per-player mod,
            // clamped to 1..SkillMax. Move speed skips GetStatsModification, and stamina gets no
            // per-player mod.
            m_moveSpeedSkill = Mathf.Clamp( m_team.GetModifiedSpeed( aMoveSpeedSkill) + DynamicInfo.StatsMods.speedMod, 1, GameGlobals.SkillMax);
            m_techniqueSkill = Mathf.Clamp( m_team.GetModifiedTechnique( aTechniqueSkill) + DynamicInfo.StatsMods.techniqueMod, 1, GameGlobals.SkillMax);
            m_passSkill = Mathf.Clamp( m_team.GetModifiedPassing( aPassSkill) + DynamicInfo.StatsMods.passingMod, 1, GameGlobals.SkillMax);
            m_shootSkill = Mathf.Clamp( m_team.GetModifiedShooting( aShootSkill) + DynamicInfo.StatsMods.shootingMod, 1, GameGlobals.SkillMax);
            m_strengthSkill = Mathf.Clamp( m_team.GetModifiedStrength( aStrengthSkill) + DynamicInfo.StatsMods.strengthMod, 1, GameGlobals.SkillMax);
            m_tacklingSkill = Mathf.Clamp( m_team.GetModifiedTackling( aTacklingSkill) + DynamicInfo.StatsMods.tacklingMod, 1, GameGlobals.SkillMax);
            m_headingSkill = Mathf.Clamp( m_team.GetModifiedHeading( aHeadingSkill) + DynamicInfo.StatsMods.headingMod, 1, GameGlobals.SkillMax);
            m_mentalitySkill = Mathf.Clamp( m_team.GetModifiedMentality( aMentalitySkill) + DynamicInfo.StatsMods.mentalityMod, 1, GameGlobals.SkillMax);
            m_staminaSkill = Mathf.Clamp( m_team.GetModifiedStamina( aStaminaSkill), 1, GameGlobals.SkillMax);
        }
    }

    public int GetEnergyAffectedSkillSum()
    {
        return MoveSpeedSkill + TechniqueSkill + PassSkill + ShootSkill + StrengthSkill
            + TacklingSkill + HeadingSkill + Mentality;
    }

    /// <summary>
    /// Handle Start
    /// </summary>
    private void Start()
    {
        // enlarge the collider so we can, for example, consider players intersecting for collisions before they actually do
        BoxCollider boxCollider = gameObject.AddComponent<BoxCollider>();
        // The collider created here is scaled by m_playerColliderSize (3 by default), so contact
        // is detected before the players visibly touch.
        boxCollider.size *= m_playerColliderSize;
    }

    /// <summary>
    /// Handle Update
    /// </summary>
    private void Update()
    {
        // The timer counts down only while positive. m_fellOver clears only when this countdown
        // crosses zero, so a fall stays flagged for the whole cooldown, including any longer time
        // stacked on by an injury.
        if ( m_interactionCooldown > 0.0f)
        {
            m_interactionCooldown -= Time.smoothDeltaTime;

            if ( m_interactionCooldown <= 0.0f)
            {
                m_fellOver = false;
            }
        }
    }

    private void SetState( EPlayerAction state)
    {
        m_playerActionState = state;
    }

    public void ResetActionState()
    {
        SetState( EPlayerAction.Normal);
        Stop();
    }

    public void EnableDive( float diveFactor)
    {
        // The first factor stays until DisableDive. A second call while diving is ignored.
        if ( !m_isDiving)
        {
            m_isDiving = true;
            m_playerMovement.SetDiveFactor( diveFactor);
        }
    }

    public void DisableDive()
    {
        if ( m_isDiving)
        {
            m_isDiving = false;
            m_playerMovement.SetDiveFactor( 1.0f);
        }

        // reset height
        m_playerMovement.SetPlayerHeight( 0.0f, Ball.Instance.InAirHeight);
    }

    public void EnableJump()
    {
        if ( !m_isJumping)
        {
            m_isJumping = true;
        }
    }

    public void DisableJump()
    {
        if ( m_isJumping)
        {
            m_isJumping = false;
        }
    }

    public void SetNudged( bool value)
    {
        m_nudged = value;
    }

    public void SetSliding( bool value)
    {
        // EventSlideEnd fires whenever the player is currently sliding, even if value is true
        // again. It fires before the flag changes, so handlers still see IsSliding as true.
        if ( m_sliding && EventSlideEnd != null)
        {
            EventSlideEnd( this);
        }

        m_sliding = value;
    }

    public void Stop( bool force = false)
    {
        m_playerMovement.Stop( force);
    }

    /// <summary>
    /// Intercepts the attacker. This is the same as player one-two movement, except not using RunDestination but
    /// using the attacker's current position's collision point and have a little cooldown to roam freely between
    /// the points intercepting and chasing the ball.
    /// </summary>
    /// <param name="attacker">Attacker.</param>
    public void InterceptAttacker( Player attacker)
    {
        Ball ball = Ball.Instance;

        //If no attacker or they are stationary, we can't run towards their collision point.
        if ( attacker == null || ball.Velocity.sqrMagnitude <= 1.0f)
        {
            m_playerMovement.ChaseBall();
            return;
        }

        //Get the position where our time to the destination matches attacker's time to the ball.
        //Cap the intercept point not to go over attacker's current position
        Vector2 attackerCollPoint = GetInterceptPoint( attacker);
        Vector2 attackDistance = attackerCollPoint - m_playerMovement.CollisionPoint;
        // 2.25 is 1.5 squared, the same as c_defensiveDistance, but written as a literal. Changing
        // the constant does not change this threshold. An airborne ball always counts as far.
        bool runTowardsAttacker = ball.InAir || attackDistance.sqrMagnitude > 2.25f; // ( match sqr of 1.5f)

        // This runs only when the early return above was not taken. While the ball is slow or
        // there is no attacker, the timer is frozen rather than running out.
        m_interceptionChaseCooldown -= Time.deltaTime;

        //If the last action is intercept and there's time on the cooldown, run towards the location
        if ( m_lastActionWasInterception && m_interceptionChaseCooldown > 0.0f)
        {
            //Only move, if you aren't almost colliding with the predicted collision point and also if the
            // ball is moving (if not, predicted intercept point is the balls location), otherwise stand still
            if ( attackDistance.sqrMagnitude > 1.0f || attacker.Physics.Velocity.sqrMagnitude > 0.0f)
            {
                m_playerMovement.Move( attackDistance);
            }
            else
            {
                m_playerMovement.Stop();
            }
        }
        //When no interception has been done and chase ball cooldown is on, just keep chasing the ball.
        else if ( !m_lastActionWasInterception && m_interceptionChaseCooldown > 0.0f)
        {
            m_playerMovement.ChaseBall();
        }
        //When the attacker is far behind us, chase him
        else if ( runTowardsAttacker)
        {
            //Only move, if you aren't almost colliding with the predicted collision point and also if the
            // ball is moving (if not, predicted intercept point is the balls location), otherwise stand still
            if ( attackDistance.sqrMagnitude > 1.0f || attacker.Physics.Velocity.sqrMagnitude > 0.0f)
            {
                m_playerMovement.Move( attackDistance);
            }
            else
            {
                m_playerMovement.Stop();
            }

            m_lastActionWasInterception = true;
            // This lasts about 25 calls at the current frame rate: at 60 fps, 25 × 0.0167 ≈ 0.42
            // s. Until then the branches above keep the choice just made instead of flipping every
            // frame.
            m_interceptionChaseCooldown = Time.deltaTime * 25.0f;
        }
        //When the attacker is coming towards us, chase the ball instead
        else
        {

            m_playerMovement.ChaseBall();
            m_lastActionWasInterception = false;
            m_interceptionChaseCooldown = Time.deltaTime * 25.0f;
        }
    }

    /// <summary>
    /// Gets the position of the point to intercept the attacker.
    /// </summary>
    /// <returns>The intercept point.</returns>
    /// <param name="attacker">Attacker.</param>
    private Vector2 GetInterceptPoint( Player attacker)
    {
        PlayerMovement attackerMovement = attacker.Physics;

        //If the attacker is not moving, or the ball is not moving towards our interceptor, or air ball,
        //then we need to intercept their current position
        if ( attackerMovement.Velocity.sqrMagnitude < 1.0f
            || Ball.Instance.InAir || Ball.Instance.ZVelocity > 1.0f)
        {
            return attackerMovement.CollisionPoint;
        }

        Vector2 attackDistance = attackerMovement.CollisionPoint - m_playerMovement.CollisionPoint;

        //Get the time it takes for us to reach the collision point
        float interceptorTimeToIntercept = m_playerMovement.TimeToCoverDistance( attackerMovement.CollisionPoint);

        //Find the point where the interceptor will be after that time
        //Don't let the position go further than 75% of the distance from intercept point to attacker
        float distanceAfterSpecifiedTime = Mathf.Clamp( attackerMovement.DistanceCoveredInTime( interceptorTimeToIntercept),
                                                        0.0f, attackDistance.magnitude * 0.75f);

        //return the position which should be somewhat in front of the attacker
        return attackerMovement.CollisionPoint + attacker.FacingDirection * distanceAfterSpecifiedTime;
    }

    public void SetDribbleDirection( Vector2 dribbleDirection)
    {
        m_dribbleDirection = dribbleDirection;
        // Dribble states are entered only from Normal or PostDribble, so a pending pass or shot is
        // not overwritten. The direction is still stored.
        if ( m_playerActionState == EPlayerAction.Normal || m_playerActionState == EPlayerAction.PostDribble)
        {
            SetState( EPlayerAction.DirectionDribble);
        }
    }

    public void SetDribbleDestination( Vector2 dribbleDestination, bool isSnatchDribbling = false)
    {
        m_playerMovement.RunDestination = dribbleDestination;
        m_dribbleDirection = (dribbleDestination - m_playerMovement.CollisionPoint).normalized;

        if ( m_playerActionState == EPlayerAction.Normal || m_playerActionState == EPlayerAction.PostDribble)
        {
            SetState( EPlayerAction.DestinationDribble);
        }
        TestDestinationDribble( isSnatchDribbling);
    }

    private void TestDestinationDribble( bool isSnatchDribbling = false)
    {
        Vector2 directionVector = m_playerMovement.RunDestination - m_playerMovement.CollisionPoint;
        bool doDribbleDestinationTest = DoDestinationDribbleTest( directionVector, m_dribbleDirection);

        if ( doDribbleDestinationTest)
        {
            m_dribbleDirection = directionVector.normalized;
            Dribble( isSnatchDribbling);
        }
        else
        {
            SetState( EPlayerAction.PostDribble);
        }
    }

    private bool DoDestinationDribbleTest( Vector2 destinationVector, Vector2 dribbleDirection)
    {
        float destinationDot = Vector2.Dot( destinationVector.normalized, dribbleDirection);

        bool isSamePointThanPlayer = destinationVector.sqrMagnitude <= m_playerMovement.Radius * m_playerMovement.Radius;

        // The destination must be in front of the dribble direction (positive dot) and farther
        // than the player's radius. A zero vector fails both.
        return destinationDot > 0.0f && !isSamePointThanPlayer;
    }

    private void Dribble( bool wasSnatchDribbling = false)
    {
        float dribbleForce = StatCalculationsHelper.CalculateDribbleForce( MoveSpeedSkill);

        // The ball is pushed only on a snatch or near contact. The state change below happens
        // either way.
        if ( wasSnatchDribbling || MathHelper.IsAlmostColliding( m_playerMovement, Ball.Instance, m_playerMovement.Radius))
        {
      
            Ball.Instance.DribbleBall( m_dribbleDirection, dribbleForce);
        }

        //Stop dribbling towards direction, so we don't dribble throughout the
        //whole game if we set up dribbling
        if ( m_playerActionState == EPlayerAction.DirectionDribble)
            SetState( EPlayerAction.PostDribble);
    }

    /// <summary>
    /// Tackle the specified victim.
    /// </summary>
    /// <param name="victim">Victim.</param>
    public bool Tackle( Player victim)
    {
        //Goalkeepers cannot be tackled intil they got the ball
        if ( victim.IsGoalKeeper && !victim.PlayerAI.GotPass)
            return false;

        //Cannot tackle headers since we aren't moving anyway
        if ( victim.IsHeading)
            return false;

        float heightAud = 0.0f;
        // A victim with exactly zero velocity adds 0.5 to the rate. Any rate of 1 or more always
        // succeeds against the 0–1 roll.
        float successRate = StatCalculationsHelper.CalculateTackleSuccessRate( this, victim, out heightAud)
                            + ( victim.Physics.Velocity.sqrMagnitude == 0.0f ? 0.5f : 0.0f);

        float randomValue = UnityEngine.Random.Range( 0.0f, 1.0f);
        if ( randomValue < successRate)
        {
            // The victim is pushed along the line from tackler to victim. If both collision points
            // coincide, the direction is zero and the push has no effect.
            victim.Nudged( this, ( victim.Physics.CollisionPoint - m_playerMovement.CollisionPoint).normalized);

            if ( EventTackleOccurred != null)
            {
                // A normal tackle passes the heightAud value from the success calculation as the
                // float and false as the flag. SlideTackle passes an angle and true.
                EventTackleOccurred( this, victim, heightAud, false);
            }


            return true;
        }

        //Start cooldown after real tackle action (fail)
        StartInteractionCooldown( c_interactionCooldownTime);

        m_nudged = true;

        if ( EventTackleFailed != null)
        {
            EventTackleFailed( this);
        }

        return false;
    }

    /// <summary>
    /// Reply to a tackle by the specified tackler...
    /// </summary>
    /// <param name="tackler">Tackler.</param>
    /// <param name="nudgeDirection">Nudge direction.</param>
    public void Nudged( Player tackler, Vector2 nudgeDirection)
    {
        float nudgeForce = StatCalculationsHelper.CalculateNudgeForce( tackler.StrengthSkill, 
                                                                       StrengthSkill,
                                                                       GameSettings.Current.minNudgeForce,        
                                                                       GameSettings.Current.maxNudgeForce);

        // Possession is cleared before ReleaseBall, which only starts the 0.1 s cooldown and
        // resets the action state.
        if ( Ball.Instance.PlayerInPossession == this)
        {
            Ball.Instance.AssignPlayerInPossession( null);
        }

        ReleaseBall();

        // The velocity is replaced, not added to. Whatever the player was doing, the push alone
        // sets their speed.
        m_playerMovement.SetVelocity( nudgeDirection * nudgeForce);

        m_nudged = true;
    }

    /// <summary>
    /// Reply to a tackle with specified tackling force factor.
    /// </summary>
    /// <param name="nudgeForceFactor">Nudge force factor (0.0f - 1.0f)</param>
    /// <param name="nudgeDirection">Nudge direction.</param>
    public void Nudged( float nudgeForceFactor, Vector2 nudgeDirection)
    {
        // Unlike the overload above, this one does not clear ball possession. The force is
        // maxNudgeForce scaled by the factor, so 0.5 gives half the maximum.
        ReleaseBall();

        m_playerMovement.SetVelocity( nudgeDirection * ( GameSettings.Current.maxNudgeForce * nudgeForceFactor));

        m_nudged = true;
    }

    /// <summary>
    /// Do slide action for the player
    /// </summary>
    /// <param name="slideDirection"></param>
    public void DoSlide( Vector2 slideDirection)
    {
        //If we can't do stuff, or are already sliding, do not do a slide. While sliding, we can't redo a slide.
        if ( m_playerMovement.NotInteractable || m_sliding || !GameManager.HasInstance)
        {
            return;
        }

        //Interpret the direction to slide towards. If the player is moving that way, slide towards that
        //direction., otherwise use the input's direction.
        float dot = Vector2.Dot( slideDirection, m_playerMovement.Velocity.normalized);
        Vector2 direction = MathHelper.DetermineGameDirection( dot >= 0.0f ? slideDirection : m_playerMovement.Velocity.normalized);

        // The flag is set directly rather than through SetSliding, so starting a slide never
        // raises EventSlideEnd.
        m_sliding = true;
        m_hasSlideTackledBall = false;

        m_playerMovement.SetVelocity( direction * StatCalculationsHelper.CalculateSlideForce( TacklingSkill,
                                                                                              GameSettings.Current.minSlideForce, 
                                                                                              GameSettings.Current.maxSlideForce) * WeatherManager.SlideLenghtFactor);
        m_playerMovement.UpdateFacingDirection( direction);

        StartInteractionCooldown( c_interactionCooldownTime);

        if ( EventSlideStart != null)
        {
            EventSlideStart.Invoke( this);
        }
    }

    /// <summary>
    /// Perform a slide tackle to target
    /// </summary>
    /// <param name="victim"></param>
    public void SlideTackle( Player victim)
    {
        //let only the other player do the slide recover business
        victim.FallOver();

        // A player who slide-tackles gives up the team's Defender slot.
        if ( this.Team.Defender == this)
        {
            this.Team.Defender = null;
        }

        if ( EventTackleOccurred != null)
        {
            // Vector2.Angle gives 0–180 degrees between the two facing directions.
            EventTackleOccurred( this, victim, Vector2.Angle( FacingDirection, victim.FacingDirection), true);
        }
    }

    public void FallOver( bool forceInjured = false)
    {
        // Order matters: the flag is set first, then the ball and controls are released, then the
        // movement is force-stopped. The 2.5 s cooldown is started before the injury roll, so an
        // injury's 4 s can replace it through the larger-value rule.
        m_fellOver = true;

        ReleaseBall();

        if ( PlayerController.Instance.ControlledPlayer == this)
        {
            PlayerController.Instance.ReleaseControls( false);
        }

        Stop( true);

        StartInteractionCooldown( c_fellOverCooldownTime);

        // An already injured player is not rolled again. forceInjured skips only the random roll.
        if ( !IsInjured)
        {
            if ( forceInjured || UnityEngine.Random.Range( 0.0f, 1.0f) <= GameSettings.Current.slideTackleInjuryRisk)
            {
                Injured();
            }
        }
    }

    /// <summary>
    /// Inflicts an injury onto the player
    /// </summary>
    private void Injured()
    {
        // CALL FOR INJURY PROTECTION!
        if ( CareerManager.InCareer)
        {
            if ( m_team.IsPlayerControlled)
            {
                if ( CareerManager.PlayerData.IsProtectedFromInjury || CareerManager.IsUnderAIControl)
                {
                    return;
                }
            }
        }

        // Energy is scaled by 0.01 before the lookup, so an energy of 75 queries 0.75.
        GameSettings.EnergyIncident energyBasedIncident = GameSettings.Current.GetEnergyBasedIncident(DynamicInfo.Energy*0.01f);
        // The integer Random.Range excludes its upper bound. The +1 makes lengthMax reachable: min
        // 2, max 4 gives 2–4.
        int injuryLength = (energyBasedIncident != null) ? UnityEngine.Random.Range(energyBasedIncident.lengthMin, energyBasedIncident.lengthMax + 1) : 0;

        if ( injuryLength <= 0)
        {
            // This is the fallback when there is no incident or the rolled length is zero: the
            // integer range gives 2, 3 or 4.
            injuryLength = UnityEngine.Random.Range( 2, 5);
        }

        // One is added to every rolled length, so the fallback stores 3–5.
        DynamicInfo.SetInjured( injuryLength + 1, true);

        StartInteractionCooldown( c_injuryCooldownTime);
    }

    /// <summary>
    /// Handle a player requesting a pass
    /// </summary>
    /// <param name="intendedReceiver"></param>
    public void BroadcastPCPassRequested( Player intendedReceiver)
    {
        if ( EventPCPassRequested != null)
        {
            EventPCPassRequested( this, intendedReceiver);
        }
    }

    /// <summary>
    /// Initiate a pass to the intended receiver
    /// </summary>
    /// <param name="intendedReceiver"></param>
    public void RequestPass( Player intendedReceiver, bool firstTimePass = false)
    {
        if ( intendedReceiver == null)
        {
            Debug.LogError( "Can't pass to NULL!");
            return;
        }

        m_passReceiver = intendedReceiver;

        SetState( firstTimePass ? EPlayerAction.FirstTimePass : EPlayerAction.Pass);

        if ( m_team.IsPlayerControlled)
        {
            BroadcastPCPassRequested( intendedReceiver);
        }
    }

    /// <summary>
    /// Set a pass to arbitary point at the pitch
    /// </summary>
    public void RequestPassToPoint( Vector2 point, bool firstTimePass = false)
    {
        m_passReceiver = null;
        m_passDestination = point;

        SetState( firstTimePass ? EPlayerAction.FirstTimePass : EPlayerAction.Pass);

        if ( EventPCPassToPointRequested != null && m_team.IsPlayerControlled)
        {
            EventPCPassToPointRequested( point, firstTimePass);
        }
    }

    public void DoOneTwoRun()
    {
        m_playerMovement.DoOneTwoRun();

        if ( EventOneTwoRunInitiated != null && m_team.IsPlayerControlled)
        {
            EventOneTwoRunInitiated( this);
        }
    }

    public void ForcePass()
    {
        Pass( EPlayerAction.Pass);
    }

    /// <summary>
    /// Pass the ball
    /// </summary>
    /// <param name="passType"></param>
    private void Pass( EPlayerAction passType)
    {
        // The receiver is read before the field is cleared below. Passing still needs it after
        // m_passReceiver is set to null.
        Player receiver = m_passReceiver;

        //If the goalie got the pass far away enough and is a bot, shoot or at least clear away from goal
        if ( !PlayerAI.GotPass && IsGoalKeeper)
        {
            // The target is the receiver's position, or the stored point when passing to a point.
            Vector2 passTarget = receiver == null ? m_passDestination : receiver.Physics.Position;

            // A keeper who did not receive a pass and aims farther than half the pitch height from
            // their own goal centre takes a goal kick instead of passing.
            if ( ( passTarget - Team.GoalCenterPos).magnitude > GameGlobals.Pitch.Bounds.height * 0.5f)
            {
                Vector2 passDir = ( passTarget - Physics.Position).normalized;

                Ball.Instance.GoalKick( this, passDir);

                ResetActionState();
                return;
            }
        }

        m_passReceiver = null;
        m_passDirection = Vector2.zero;

        // If this player no longer has the ball, nothing is kicked, but the pass state is still
        // cleared and the player is reset.
        if ( this == Ball.Instance.PlayerInPossession)
        {
            if ( receiver != null)
            {
                PassToReceiver( receiver, passType);
            }
            else
            {
                PassToPoint( m_passDestination);

                m_passDestination = Vector2.zero;
            }
        }


        ResetActionState();
    }

    /// <summary>
    /// Passes the ball to receiver.
    /// </summary>
    /// <param name="receiver">Receiver.</param>
    private void PassToReceiver( Player receiver, EPlayerAction passType)
    {
        //Interpret the pass direction using the collision point of the receiver
        //in the time they would receive it
        Ball ball = Ball.Instance;

        float passForce = StatCalculationsHelper.CalculatePassForce( receiver.Physics.CurrentDesiredPosition, true);

        //How much time does it take for the ball to get to the pass receiver's current desired position?
        float passBallTime = Ball.Instance.TimeToCoverDistance( receiver.Physics.CurrentDesiredPosition, passForce, true);

        //If ball time is less than 0 (is not moving in that direction), set it to 1 second so
        //we can still interpret a position for the receiver.
        if ( passBallTime < 0.0f)
        {
            Debug.LogWarning( "Player.Pass: ballTime < 0. This should not happen");
            passBallTime = 1.0f;
        }

        //The point where the receiver will be whait passBallTime is after the pass was made
        Vector2 receiverCollisionPoint = receiver.Physics.CollisionPoint;
        float distanceReceiverWillCoverInTheFuture = receiver.Physics.DistanceCoveredInTime( passBallTime);

        Vector2 idealPassDstDir = (receiver.Physics.CurrentDesiredPosition - receiver.Physics.CollisionPoint);

        //Allow corrections only if the idealPassDir is larger than the radius since if we aren't moving anywhere
        //nor going to go, the direction vector is zero, meaning nowhere relative to our position
        if ( receiver.Physics.Velocity.sqrMagnitude > 0.0f
            && idealPassDstDir.sqrMagnitude > receiver.Physics.Radius * receiver.Physics.Radius)
        {
            // The predicted run is capped at the desired position. Example: desired point 6 away,
            // 9 could be covered in the time → 6.
            Vector2 receiverDirectionVectorEstimate = Vector2.ClampMagnitude( idealPassDstDir.normalized 
                                                                              * distanceReceiverWillCoverInTheFuture,
                                                                              idealPassDstDir.magnitude);

            receiverCollisionPoint = receiver.Physics.CollisionPoint + receiverDirectionVectorEstimate;
            passForce = StatCalculationsHelper.CalculatePassForce( receiverCollisionPoint, true);
        }
        
        //And the time it takes for the ball to reach that point
        float ballTime = ball.TimeToCoverDistance( receiverCollisionPoint, passForce, true);
        float receiverTime = receiver.Physics.TimeToCoverDistance( receiverCollisionPoint);

        //if we are already slower than the ball is, try hitting the pass harder to make it reach the pass first.
        //This should mitigate strange behaviour for the air ball pass in cases where the collisionpoint
        //of the receiver is lagging behind.
        if ( ballTime < receiverTime && ballTime > 0.0f && receiverTime > 0.0f)
        {
            passForce = StatCalculationsHelper.CalculatePassForce( receiverCollisionPoint, false);
            // The extra force is the extraPassForceFactor surplus scaled by ballTime/receiverTime.
            // Example: force 10, factor 1.5, ratio 0.5 → 10 + 5 × 0.5 = 12.5.
            float passForceBoost = ( passForce * GameSettings.Current.extraPassForceFactor - passForce) * ( ballTime / receiverTime);

            passForce += passForceBoost;
        }

        //Interpret the pass direction
        Vector2 passDirSub = receiverCollisionPoint - ball.Position;
        Vector2 passDir = passDirSub.normalized;

        //Pass the ball
        if ( passType == EPlayerAction.HeadingPass)
        {
            ball.HeadingPass( this, passDir, receiver, passForce);
        }
        else
        {
            ball.PassBall( passDir, receiver, passForce);
        }

        //If the ball is a sweet spot, try boosting her
        bool successfulBoost = false;

        // The boost is tried only for non-keepers that are at least the mid/long distance away.
        // For AI receivers, it is also skipped on heading passes.
        if ( !receiver.IsGoalKeeper && ( receiver.IsPCPlayer || passType != EPlayerAction.HeadingPass)
             && ( receiver.Physics.Position - Physics.Position).sqrMagnitude >= GameSettings.Current.midLongPassDistanceSqr)
        {
            successfulBoost = ball.BoostPass( receiver, receiverCollisionPoint);
        }

        //Notify team about who will receive the ball.
        receiver.Physics.SetDesiredPosition( receiverCollisionPoint);
        m_team.SetReceiver( receiver, receiverCollisionPoint);

        //Inform the AI for one-twos
        if ( !IsPCPlayer)
        {
            Vector2 dirToReceiver = receiver.Physics.Position - Physics.Position;
            // 16 and 625 are 4 and 25 squared, so the receiver must be 4–25 units away. The passer
            // must be moving towards them, because a standing passer gives a zero dot. No one-two
            // may already be running.
            bool isGoodChance = this.Team.OneTwoPasser == null && this.Team.OneTwoReceiver == null 
                                && dirToReceiver.sqrMagnitude >= 16.0f
                                && dirToReceiver.sqrMagnitude <= 625.0f
                                && Vector2.Dot( Physics.Velocity.normalized, dirToReceiver.normalized) > 0.0f;

            if ( isGoodChance)
            {
                if ( UnityEngine.Random.Range( 0.0f, 1.0f) <= GameSettings.Current.aiOneTwoPassChance)
                {
                    this.Team.InitiateOneTwoPass( this, receiver);
                    Debug.LogWarning( "DOING ONE-TWO!");
                }    
            }
        }

        receiver.AdaptToPass = false;

        // A receiver is told to run onto the pass only when it was not boosted, is not a heading
        // pass, and they are standing exactly still.
        if ( !successfulBoost && passType != EPlayerAction.HeadingPass)
        {
            receiver.RunTowardsPass = receiver.Physics.Velocity.sqrMagnitude == 0.0f;
        }
        else
        {
            receiver.RunTowardsPass = false;
        }
    }

    /// <summary>
    /// Passes the ball to any point in the pitch.
    /// </summary>
    /// <param name="passDestination"></param>
    private void PassToPoint( Vector2 passDestination)
    {
        //Get the closest receiver to the point
        Player passReceiver = Team.FindClosestPlayer( passDestination, false, this);

        // Without a team-mate to receive, no kick is made. The caller then clears the destination
        // and resets the player anyway.
        if ( passReceiver == null)
        {
            Debug.LogWarning( "No receiver for pass!");
            return;
        }

        // Interpret the pass direction
        Vector2 passDirSub = passDestination - Ball.Instance.Position;
        float passForce = StatCalculationsHelper.CalculatePassForce( passDestination, true);

        // And the time it takes for the ball to reach that point
        float ballTime = Ball.Instance.TimeToCoverDistance( passDestination, passForce, false);

        Vector2 passDir = passDirSub.normalized;

        float passReceiverTime = passReceiver.Physics.TimeToCoverDistance( passDestination);

        // if we are already slower than the ball is, try hitting the pass harder to make it reach the pass first
        if ( ballTime < passReceiverTime)
        {
            // The ball would arrive first here, so the factor is below 1 and the pass is softened.
            float factor = (ballTime / passReceiverTime);
            // This floor is the force without the extra pass factor, and a factor of zero or less
            // leaves the full force. Example: force 12, factor 1.5, ratio 0.5 → max(6, 8) = 8.
            float passDefaultForce = passForce / ( GameSettings.Current.extraPassForceFactor > 0.0f ? GameSettings.Current.extraPassForceFactor : 1.0f);

            passForce = Mathf.Max( passForce * factor, passDefaultForce);
        }

        Ball.Instance.PassBallToPoint( passDir, passReceiver, passDestination, passForce);

        passReceiver.RunTowardsPass = false;
        passReceiver.AdaptToPass = false;
        // The receiver's run flags are cleared before the team records them, so they head to the
        // destination instead of chasing the ball.
        m_team.SetReceiver( passReceiver, passDestination, Physics.Position, true);

        // set the destination for the receiver
        passReceiver.Physics.SetDesiredPosition( passDestination, true);
    }

    [Obsolete("DistanceCoveredInTime is deprecated, please use Physics.DistanceCoveredInTime instead.")]
    public float DistanceCoveredInTime( float time)
    {
        return m_playerMovement.DistanceCoveredInTime( time);
    }

    [Obsolete("TimeToCoverDistance is deprecated, please use Physics.TimeToCoverDistance instead.")]
    public float TimeToCoverDistance( Vector2 position)
    {
        return m_playerMovement.TimeToCoverDistance( position);
    }

    /// <summary>
    /// Initiate a shot on goal
    /// </summary>
    /// <param name="shootDirection"></param>
    public void RequestShoot( Vector2 shootDirection, Vector2 target, Ball.EShotForce forceLevel, float curveAngle, bool firstTimeShot = false)
    {
        if ( shootDirection.sqrMagnitude == 0.0f)
        {
            Debug.LogError( "No direction!");
            return;
        }

        m_shotTarget = target;
        m_shootDirection = shootDirection;
        m_shootCurveAngle = curveAngle;
        m_shotForceLevel = forceLevel;

        SetState( firstTimeShot ? EPlayerAction.FirstTimeShot : EPlayerAction.Shoot);

        // Unlike passes, this event fires for both teams. A zero direction is rejected above and
        // leaves the state unchanged.
        if ( EventPCShotRequested != null)
        {
            EventPCShotRequested( this);
        }
    }

    public void RequestHeadingShot( Vector2 shootDirection, Vector2 target, Ball.EShotForce forceLevel, float curveAngle)
    {
        m_shotTarget = target;
        m_shootDirection = shootDirection;
        m_shootCurveAngle = curveAngle;
        m_shotForceLevel = forceLevel;

        SetState( EPlayerAction.HeadingShot);

        if ( EventPCShotRequested != null)
        {
            EventPCShotRequested( this);
        }
    }

    /// <summary>
    /// Shoot the ball!
    /// </summary>
    public void Shoot( bool isDuringHeading = false)
    {
        // A keeper's shot becomes a goal kick along the direction only. The target, force level
        // and curve are ignored.
        if ( IsGoalKeeper)
        {
            Ball.Instance.GoalKick( this, m_shootDirection);
        }
        else
        {
            Ball.Instance.ShootCurveBall( this, m_shootDirection, m_shotTarget, m_shotForceLevel, m_shootCurveAngle, isDuringHeading);
        }
        
        ResetActionState();
    }

    /// <summary>
    /// Start a heading on a pass
    /// </summary>
    /// <param name="intendedReceiver"></param>
    public void RequestHeadingPass( Player intendedReceiver)
    {
        if ( intendedReceiver == null)
        {
            Debug.LogError( "Can't header pass NULL!");
            return;
        }

        m_shootDirection = (intendedReceiver.Physics.CollisionPoint - Physics.CollisionPoint).normalized;
        m_passReceiver = intendedReceiver;

        SetState( EPlayerAction.HeadingPass);

        if ( m_team.IsPlayerControlled)
        {
            BroadcastPCPassRequested( intendedReceiver);
        }
    }

    /// <summary>
    /// Handles diving headed balls
    /// </summary>
    public void DoDivingHeader()
    {
        //If we can't do stuff like slide, or are already heading, do not do a diving header. While heading, we can't redo a diving header.
        if ( m_playerMovement.NotInteractable || m_heading)
        {
            return;
        }

        //The direction is simply the direction from player's position to the ball. No need for keyboard input or anything
        Vector2 direction = (Ball.Instance.Position - m_playerMovement.Position).normalized;

        m_heading = true;

        // The dive speed uses move speed skill on the slide force scale, not tackling.
        m_playerMovement.SetVelocity( direction * GetDivingHeaderSpeed());

        m_playerMovement.UpdateFacingDirection( direction);

        StartInteractionCooldown( c_interactionCooldownTime);

        // m_heading clears after 0.5 s. Until then FacingDirection follows velocity, and a second
        // diving header is refused.
        Delayer.Delay( 0.5f, () => { m_heading = false;});
    }

    public float GetDivingHeaderSpeed()
    {
        return StatCalculationsHelper.CalculateSlideForce( MoveSpeedSkill, GameSettings.Current.minSlideForce, GameSettings.Current.maxSlideForce);
    }

    public void SetDefending( Player pressureTarget)
    {
        m_team.Defender = this;
        m_team.DefenderPressureTarget = pressureTarget;
    }

    public void ReleaseBall()
    {
        // Every release, including passes and shots via ResetActionState callers, gives at least
        // 0.1 s without interaction.
        StartInteractionCooldown( c_releaseBallCooldownTime);
        ResetActionState();
    }

    /// <summary>
    /// Benches the player
    /// </summary>
    public void BenchPlayer()
    {
        // Components are turned off before the visuals change. The object stays active only when
        // the spin-select type is Normal.
        GetComponent<PlayerAI>().enabled = false;
        GetComponent<CollisionBehaviour>().enabled = false;
        enabled = false;
        CanBeControlled = false;

        UIPlayer ui = GetComponent<UIPlayer>();
        ui.SetSpriteLayer( 1);
        ui.enabled = false;

        ui.Hair.gameObject.SetActive( true);
        ui.PlayAnimation( UIPlayer.EAnimation.IdleSouth, true);

        name = "benched_" + PlayerName;
        gameObject.SetActive( UIGraphicsFXSpinSelect.SelectedType == UIGraphicsFXSpinSelect.EType.Normal);
    }

    public void UnbenchPlayer( bool changeVisualStatus = true)
    {
        UIPlayer ui = GetComponent<UIPlayer>();
        // With false, components and the renderer are left as they were, but the layer, control
        // flag, name and active state are still restored.
        if ( changeVisualStatus)
        {
            ui.enabled = true;
            GetComponent<PlayerAI>().enabled = true;
            GetComponent<CollisionBehaviour>().enabled = true;
            renderer.enabled = true;
            enabled = true;
        }

        ui.SetSpriteLayer( 2);
        CanBeControlled = true;
        name = PlayerName;

        gameObject.SetActive( true);
    }

    public void ReceivedCard( FoulCheck.ECardType cardType, int matchNum)
    {
        //Give 3 match ban for a red card
        DynamicInfo.ReceivedCard( cardType, matchNum, 3);
    }

    public void ReceivedCard( FoulCheck.ECardType cardType, int matchNum, int banLength)
    {
        DynamicInfo.ReceivedCard( cardType, matchNum, banLength);
    }

    public bool UpdateControlledGoalKeeperBehavior()
    {
        //If we got the pass, act like a normal player
        if ( PlayerAI.GotPass)
        {
            return true;
        }

        bool stillControlGoalKeeper = true;

        //If we are holding the ball...
        if ( Ball.Instance.PlayerInPossession == this)
        {
            //get out of penalty line
            if ( IsOnLeftSide)
            {
                // The kick is taken once the keeper holding the ball leaves their own penalty
                // area. Returning false then tells the caller to end keeper control.
                if ( !GameGlobals.Pitch.LeftGoal.PenaltyArea.Contains( Physics.Position))
                {
                    stillControlGoalKeeper = false;

                    Ball.Instance.GoalKick( this);
                }
            }
            //get out of penalty line
            if ( !IsOnLeftSide)
            {
                if ( !GameGlobals.Pitch.RightGoal.PenaltyArea.Contains( Physics.Position))
                {
                    stillControlGoalKeeper = false;

                    Ball.Instance.GoalKick( this);
                }
            }
        }

        return stillControlGoalKeeper;
    }

    /// <summary>
    /// Update how the player should behave based on current team state if we're controlling the player.
    /// </summary>
    public void UpdateControlledPlayerBehavior()
    {
        //When defending
        if ( m_team.IsDefense || IsDefending)
        {
            //If we are the defender, intercept the player
            if ( IsDefending)
            {
                if ( m_team.DefenderPressureTarget != null)
                {
                    //If the player has the ball, intercept the player
                    //Otherwise intercept the defender pressure target

                    Player attacker = Ball.Instance.PlayerInPossession;

                    // The ball holder is intercepted first. Only a loose ball falls back to the
                    // stored pressure target.
                    if ( attacker == null)
                        attacker = m_team.DefenderPressureTarget;

                    InterceptAttacker( attacker);
                }
                else
                {
                    m_playerMovement.RunTowardsDefensivePosition();
                }
            }
            else //Chase the ball if someone else besides us is pressuring
            {
                Player player = Ball.Instance.PlayerInPossession;

                //Override AI, when GK has the ball and close to us to put run towards it (Avoid circling)
                if ( player != null && player.IsGoalKeeper)
                {      
                    //Do something else when GK has the ball
                    if ( !player.PlayerAI.GotPass)
                    {
                        m_playerMovement.SetDesiredPosition( GameGlobals.Pitch.CenterPoint);
                        m_playerMovement.RunTowardsDesiredPosition();
                    }
                    else //Chase the ball if goalkeeper just got the ball and is not re-passing it too fast
                    {
                        m_playerMovement.ChaseBall();
                    }
                }
                else
                {
                    m_playerMovement.ChaseBall();
                }
            }
        }
        else if ( Ball.Instance.IsLoose)
        {
            m_playerMovement.ChaseBall();
        }
        else
        {
            UpdateCollisionStates();
        }
    }

    /// <summary>
    /// Call this method to also let the player to collese with the ball
    /// </summary>
    public void UpdateCollisionStates( bool forceCollisionTrue = false)
    {
        if ( forceCollisionTrue || MathHelper.IsColliding( m_playerMovement, Ball.Instance))
        {
            // In full contact, a pending shot or pass fires and a dribble pushes or tests the
            // ball. A post-dribble stops the ball and returns to Normal.
            if ( m_playerActionState == EPlayerAction.Shoot || m_playerActionState == EPlayerAction.FirstTimeShot)
            {
                Shoot();
            }
            else if ( m_playerActionState == EPlayerAction.Pass || m_playerActionState == EPlayerAction.FirstTimePass)
            {
                Pass( m_playerActionState);
            }
            else if ( m_playerActionState == EPlayerAction.DirectionDribble)
            {
                Dribble();
            }
            else if ( m_playerActionState == EPlayerAction.DestinationDribble)
            {
                TestDestinationDribble();
            }
            else if ( m_playerActionState == EPlayerAction.PostDribble)
            {
                Ball.Instance.StopBall( this);
                ResetActionState();
            }
        }
        else if ( MathHelper.IsAlmostColliding( m_playerMovement, Ball.Instance, m_playerMovement.Radius))
        {
            if ( m_playerActionState == EPlayerAction.Shoot || m_playerActionState == EPlayerAction.FirstTimeShot)
            {
                Shoot();
            }
            else if ( m_playerActionState == EPlayerAction.Pass || m_playerActionState == EPlayerAction.FirstTimePass)
            {
                Pass( m_playerActionState);
            }
            else if ( m_playerActionState == EPlayerAction.DestinationDribble)
            {
                Vector2 directionVector = m_playerMovement.RunDestination - m_playerMovement.CollisionPoint;
                bool doDribbleDestinationTest = DoDestinationDribbleTest( directionVector, m_dribbleDirection);
                // The destination now lies behind the player or within their radius, so the ball
                // is stopped and the dribble ends.
                if ( !doDribbleDestinationTest)
                {
                    Ball.Instance.StopBall( this);

                    ResetActionState();
                }
                else
                {
                    m_playerMovement.ChaseBall();
                }
            }
            else if ( m_playerActionState != EPlayerAction.Normal)
            {
                m_playerMovement.ChaseBall();
            }
            else if ( m_playerActionState == EPlayerAction.Normal)
            {
                m_playerMovement.Stop();
            }
        }
        else
        {
            // Out of reach, the player always chases the ball, whatever the state.
            m_playerMovement.ChaseBall();
        }
    }

    /// <summary>
    /// Starts an interaction cooldown, where player can't interact, only move around.
    /// </summary>
    /// <param name="cooldownTime">Cooldown time.</param>
    private void StartInteractionCooldown( float cooldownTime)
    {
        //Increase cooldown time by the value if it's smaller, and is not greater than the new time
        m_interactionCooldown = Mathf.Max( cooldownTime, m_interactionCooldown);
    }

    // Handle the stopping of dribbling.
    public void StopDribbling()
    {
        if ( m_playerActionState == EPlayerAction.DirectionDribble || m_playerActionState == EPlayerAction.DestinationDribble)
        {
            SetState( EPlayerAction.PostDribble);
        }
        else if ( m_playerActionState == EPlayerAction.Normal)
        {
            Stop();
        }
    }

    /// <summary>
    /// Handle collision with ball during heading
    /// </summary>
    public void CollidingWithBallDuringHeading()
    {
        if ( !m_heading)
        {
            if ( m_playerActionState == EPlayerAction.HeadingShot)
            {
                Shoot( false);
            }
            else if ( m_playerActionState == EPlayerAction.HeadingPass)
            {
                // Without an active dive, a heading pass is made as a plain Pass action, not a
                // HeadingPass.
                Pass( EPlayerAction.Pass);
            }

            return;
        }

        // While diving, the heading action fires with its own type, and the state is reset
        // afterwards.
        if ( m_playerActionState == EPlayerAction.HeadingShot
            || m_playerActionState == EPlayerAction.HeadingPass)
        {
            if ( m_playerActionState == EPlayerAction.HeadingShot)
            {
                Shoot( true);
            }
            else
            {
                Pass( m_playerActionState);
            }

            ResetActionState();
        }
    }
    #endregion
}
