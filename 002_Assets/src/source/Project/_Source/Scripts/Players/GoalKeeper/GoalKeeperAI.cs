/*
 * Runs a goalkeeper through a state machine keyed by EGoalKeeperState, with one state object per
 * value. The constructor registers the states, and Initialize then binds the player and UI, picks
 * the defended goal, derives the dive stats from technique and enters TendGoal. Initialize must
 * run before OnEnable, which uses the player and UI it stores. MakeDecision advances the current
 * state, and the state objects call the Start/End helpers here to drive physics and animation.
 * While enabled, the half-time event swaps the defended goal.
 */
using UnityEngine;
using Velverix.Utilities;

// ####################################################################################################
// ====================================================================================================
public class GoalKeeperAI 
{

    public enum EGoalKeeperState 
    {
        TendGoal,
        SnatchBall,
        InBallPossession,
        Dive,
        ChaseBall,
        Jump,
        PenaltyShot,
        FollowDesired,
        AdaptToOwnTeamAction
    };

    // MEMBERS ================================================================================
    Player m_goalKeeper;
	UIGoalKeeper m_goalKeeperUI;
	StateMachineClass<EGoalKeeperState> m_stateMachine = new StateMachineClass<EGoalKeeperState>();
	/// <summary>
	/// The same instance is registered under Dive and exposed through DiveState.
	/// </summary>
	GKDiveToBall m_diveState;

    Goal m_goal;
    Vector2 m_goalCenterPoint = Vector2.zero;

    bool m_gotPass;
	
	// PROPERTIES =============================================================================
	public Player Player { get { return m_goalKeeper; } }
	public UIGoalKeeper GoalKeeperUI { get { return m_goalKeeperUI; } }
    public GKDiveToBall DiveState { get { return m_diveState; } }
	public PlayerMovement Physics { get { return m_goalKeeper.Physics; } }
	
	public bool GotPass
	{
		get { return m_gotPass; }
		set { m_gotPass = value; }
	}

	public Goal Goal { get { return m_goal; } }
	public Rect GoalArea { get { return m_goal.GoalArea; } }

    /// <summary>
    /// False before any state has been triggered, such as before Initialize.
    /// </summary>
    public bool IsPlayerAllowedToControl { get { return m_stateMachine.HasCurrentState == true && m_stateMachine.CurrentStateType == EGoalKeeperState.InBallPossession; } }
	
	// CONSTRUCT ==============================================================================
	public GoalKeeperAI() 
    {
		m_diveState = new GKDiveToBall(this);
		
		m_stateMachine.AddState(EGoalKeeperState.TendGoal, new GKTendGoal(this));
		m_stateMachine.AddState(EGoalKeeperState.SnatchBall, new GKSnatchBall(this));
		m_stateMachine.AddState(EGoalKeeperState.InBallPossession, new GKInBallPossession(this));
		m_stateMachine.AddState(EGoalKeeperState.Dive, m_diveState);
		m_stateMachine.AddState(EGoalKeeperState.ChaseBall, new GKChaseBall(this));
        m_stateMachine.AddState(EGoalKeeperState.Jump, new GKJump(this));
        m_stateMachine.AddState(EGoalKeeperState.PenaltyShot, new GKPenaltyShot(this));
        m_stateMachine.AddState(EGoalKeeperState.FollowDesired, new GKFollowDesired(this));
        m_stateMachine.AddState(EGoalKeeperState.AdaptToOwnTeamAction, new GKAdaptToTeam(this));
	}

	// DEFAULT FUNCTIONS ======================================================================
	public void OnEnable() 
    {
		// Without a GameManager the half-time swap is never subscribed, and OnDisable skips the
		// removal to match.
		if(GameManager.HasInstance == true) 
			GameManager.Instance.OnHalfTime += OnHalfTime;
        
        CollisionBehaviour.OnBounceOffPlayer += OnBallBounce;
        m_goalKeeperUI.enabled = true;
		// Clears any dive left over so the keeper starts upright.
		m_goalKeeper.DisableDive();
	}
	
	public void OnDisable()
	{
		if(GameManager.HasInstance == true)
			GameManager.Instance.OnHalfTime -= OnHalfTime;
        CollisionBehaviour.OnBounceOffPlayer -= OnBallBounce;
	}
	
	// USER FUNCTIONS =========================================================================
	public void Initialize(Player goalKeeper, UIGoalKeeper gkUI)
	{
		GameSettings.Settings gSetting = GameSettings.Current;

		m_goalKeeper = goalKeeper;
	    m_goalKeeperUI = gkUI;

		SetGoal();

		// Normalises technique to a fraction of the skill maximum, e.g. a skill of half SkillMax
		// gives 0.5.
		Technique01 = (float)m_goalKeeper.TechniqueSkill / (float)GameGlobals.SkillMax;

		// Linear blend between the min and max settings, e.g. min 1, max 2 and Technique01 0.5
		// give 1.5; the range and radius below work the same way.
		DiveSpeedFactor = gSetting.diveMinSpeedFactor + (gSetting.diveMaxSpeedFactor - gSetting.diveMinSpeedFactor) * Technique01;
		DiveRangeMin = gSetting.diveMinRange;
		DiveRange = gSetting.diveMinRange + (gSetting.diveMaxRange - gSetting.diveMinRange) * Technique01;
		DiveRadius = gSetting.diveRadiusMin + (gSetting.diveRadiusMax - gSetting.diveRadiusMin) * Technique01;
		// Uses 1 - Technique01, so better technique shortens the time spent lying after a dive.
		LandStayTime = gSetting.diveStayTimeMin + (gSetting.diveStayTimeMax - gSetting.diveStayTimeMin) * (1 - Technique01);

		// Entered last, so the goal and dive values are already set when the first state runs.
		m_stateMachine.TriggerState(EGoalKeeperState.TendGoal);
	}
	
	void OnBallBounce(Player player, bool isGK)
	{
	}
	
	/// <summary>
	/// Returns the GK to his patrolling area (goal area)
	/// </summary>
	public void RestrictPositionToPatrolArea(ref Vector2 targetPosition)
	{
		Vector2 posDiff = targetPosition - m_goal.GoalLineCenterPoint;
		
		// In the penalty area with a possessed ball, the target is pulled in radially toward the
		// goal line centre.
		if(m_goal.PenaltyArea.Contains(targetPosition) == true && Ball.Instance.IsLoose == false) 
		{
			float gkDistance = posDiff.magnitude;
			// Shrinks as the target moves beyond the goal area depth: at exactly that depth it
			// gives 1, 0.03 beyond gives 0.5, and 0.054 or more beyond bottoms out at 0.1.
			float proxyFac = Mathf.Clamp(1 - (gkDistance - m_goal.GoalArea.height) / 0.06f, 0.1f, 1);
			// Keeps the direction but caps the length at depthMin + depthMax * proxyFac; the min
			// with gkDistance means a close target is never pushed outward.
			targetPosition = m_goal.GoalLineCenterPoint + posDiff.normalized * 
				Mathf.Min(gkDistance, (GameSettings.Current.gkTendGoalPatrolDepthMin + (GameSettings.Current.gkTendGoalPatrolDepthMax * proxyFac)));
		}
		else 
		{
			// Otherwise the target slides along the goal line, limited to half the goal width or
			// the configured maximum, whichever is smaller.
			float halfGoal = Mathf.Min(GameGlobals.Pitch.Info.goalWidth * 0.5f, GameSettings.Current.gkTendGoalPatrolWidthMax);
			targetPosition.x = Mathf.Clamp(targetPosition.x, 
				m_goal.GoalLineCenterPoint.x - halfGoal, 
				m_goal.GoalLineCenterPoint.x + halfGoal);

			// Depth is fixed at depthMin, with its sign taken from the keeper's side.
			targetPosition.y = m_goal.GoalLineCenterPoint.y + 
				((m_goalKeeper.IsOnLeftSide == true) ? GameSettings.Current.gkTendGoalPatrolDepthMin : (-GameSettings.Current.gkTendGoalPatrolDepthMin));
		}
	}

    public void SetGoal(Goal goal = null)
    {
        // Get goal
        if (goal != null)
        {
            m_goal = goal;
        }
        else
        {
            // Needs m_goalKeeper to be set, which Initialize does before calling this.
            m_goal = m_goalKeeper.Team.IsLeftSide == true ? GameGlobals.Pitch.LeftGoal : GameGlobals.Pitch.RightGoal;
        }
    }

    public void MakeDecision()
    {
        m_stateMachine.Update();
    }

    public void StartTendGoal()
    {
        m_goalKeeperUI.OverrideAnimations();
    }

    public void EndTendGoal()
    {
        m_goalKeeperUI.StopOverrideAnimations();
    }

    public void StartDive()
    {
        // Stops current motion so the dive starts from rest.
        m_goalKeeper.Physics.Stop(false);
        m_goalKeeper.EnableDive(DiveSpeedFactor);
        m_goalKeeperUI.StartDive();
    }

    public void UpdateDiveVisuals(float height, bool hasBall)
    {
        UIPlayer.EDiveState prevState = m_goalKeeperUI.DiveState;
        m_goalKeeperUI.UpdateDiveState(height, false, hasBall);
    }

    public void EndDive()
    {
        m_goalKeeper.DisableDive();

        // Visuals are reset only if the UI is mid-dive; the ball-possession flag picks the landing
        // pose.
        if (m_goalKeeperUI.IsDiving == true)
        {
            m_goalKeeperUI.UpdateDiveState(0, false, Ball.Instance.PlayerInPossession == this.Player);
            m_goalKeeperUI.EndDive();
            m_goalKeeper.PlayerUI.UpdateAnimation(true);
        }
    }

    public void StartJump()
    {
        PlayerMovement physics = m_goalKeeper.Physics;
        physics.Stop(false);
        // Shifts the keeper 0.5 along +x before enabling the jump.
        physics.Teleport(physics.Position + Vector2.right * 0.5f, false);

        m_goalKeeper.EnableJump();
        m_goalKeeperUI.StartJump();
    }

    public void EndJump()
    {
        m_goalKeeper.Physics.Stop(false);
        m_goalKeeper.DisableJump();
        m_goalKeeperUI.EndJump();
    }

    /// <summary>
    /// Clears both jump and dive whatever the current state is, then restarts TendGoal.
    /// </summary>
    public void ForceTendGoal()
    {
        m_goalKeeper.DisableJump();
        m_goalKeeperUI.EndJump();
        m_goalKeeperUI.EndDive();
        m_goalKeeper.DisableDive();
        m_goalKeeper.PlayerUI.UpdateAnimation(true);

        m_stateMachine.TriggerState(EGoalKeeperState.TendGoal);
    }

    public void PreparePenaltyShot(bool isDefender)
    {
        // The defending keeper takes the PenaltyShot state; otherwise the keeper uses
        // FollowDesired.
        m_stateMachine.TriggerState(isDefender == true ? EGoalKeeperState.PenaltyShot : EGoalKeeperState.FollowDesired);
    }  

    void OnHalfTime(int homeTeamGoals, int awayTeamGoals)
    {
        // Swaps to the opposite goal; the scores are ignored.
        if (m_goal == GameGlobals.Pitch.LeftGoal)
        {
            SetGoal(GameGlobals.Pitch.RightGoal);
        }
        else
        {
            SetGoal(GameGlobals.Pitch.LeftGoal);
        }
    }

    #region Player Info
    /// <summary>
    /// Set only in Initialize and zero until then.
    /// </summary>
    public float Technique01 { get; private set; }
    public float DiveRange { get; private set; }
    public float DiveRangeMin { get; private set; }
    public float DiveSpeedFactor { get; private set; }
    public float DiveRadius { get; private set; }
    public float LandStayTime { get; private set; }
    #endregion
}
