/*
 * Runs each frame's behaviour for one player. Update routes goalkeepers to a GoalKeeperAI, sends
 * players to their desired position while the ball is out, and otherwise picks between loose-ball,
 * defensive, offensive and, for defenders of teams using AI zones, zone decisions. The ball
 * carrier takes a major decision (pass, shot, clearance or dribble) whenever
 * m_decisionIntervalTimer runs out and dribbles in between; OnGotBallDecision resets that timer
 * for a new possession. Random rolls against the chance fields and GameSettings.Current make
 * outcomes vary from run to run.
 */
using System;
using UnityEngine;

[RequireComponent (typeof (Player))]
public class PlayerAI : MonoBehaviour
{
	/// <summary>
	/// Rolled once per possession in OnGotBallDecision; a success lets OpponentSideDecision shoot
	/// from up to 25 units out.
	/// </summary>
	public Single m_potShotChance = 0.15f;
	/// <summary>
	/// Pass chances for midfield and own-side decisions; the threatened variant applies when any
	/// opponent is within Player.ThreatDistance.
	/// </summary>
	public Single m_midfielderPassChance = 0.6f;
	public Single m_midfielderThreatenedPassChance = 0.8f;
	public Single m_defenderPassChance = 0.65f;
	public Single m_defenderThreatenedPassChance = 0.9f;
	public Single m_fieldDefendingPercentage = 0.25f;
	public Single m_fieldAttackingPercentage = 0.75f;
	public Single m_midFieldPercentage = 0.6f;
	/// <summary>
	/// True after the mid-interval dribble refresh, so DribbleDecision next refreshes when the
	/// timer reaches zero.
	/// </summary>
	private Boolean m_halfWayDribbleUpdate = false;
	private Single m_decisionInterval = 0.75f;
	/// <summary>
	/// Counts down to the next major decision while the player has the ball.
	/// </summary>
	private Single m_decisionIntervalTimer = 1f;
	/// <summary>
	/// Stored as a 0–1 probability; Start scales the percentage setting by 0.01.
	/// </summary>
	private Single m_instantDecisionChance = 1f;
	private Single m_aiZoneRadius = 8f;
	private Vector2 m_aiZonePosition = Vector2.zero;
	/// <summary>
	/// A zero vector marks the dribble direction as unset and forces a recompute.
	/// </summary>
	private Vector2 m_lastDribbleDirection = Vector2.zero;
	private Player m_player;
	private Rect m_pitchBounds = new Rect ();
	/// <summary>
	/// Non-null only while this player is a goalkeeper; Update then hands every frame to it.
	/// </summary>
	private GoalKeeperAI m_goalKeeperAI = null;
	private Boolean m_useAIZones = false;
	private Boolean m_doPotChanceShoot = false;
	
	/// <summary>
	/// Default reach for DetermineDribbleDirection when no avoidDistance is passed.
	/// </summary>
	private static Single s_avoidOpponentsDistance = 15f;
	private static Single s_avoidWallsDistance = 3f;
	/// <summary>
	/// One-shot callback that replaces the next major offensive decision and is cleared after it
	/// runs.
	/// </summary>
	public Action<PlayerAI> NextDecisionOverride;

	/// <summary>
	/// While positive, PassCheck refuses to pass; DetermineDribbleDirection sets it when swerving
	/// around an opponent and Update counts it down.
	/// </summary>
	public Single ForceDribbleTime {
		get;
		set;
	}

	/// <summary>
	/// Always false for players without a GoalKeeperAI.
	/// </summary>
	public Boolean GotPass
	{
		get
		{
			if (m_goalKeeperAI != null)
				return m_goalKeeperAI.GotPass;
			return false;
		}
	}

	public GoalKeeperAI GoalKeeperAI
	{
		get { return m_goalKeeperAI; }
	}


	private void Awake ()
	{
		m_player = gameObject.GetComponent<Player> ();
	}
	
	private void Start ()
	{	
		Team team = m_player.Team;

		m_pitchBounds = GameGlobals.Pitch.Bounds;
		m_decisionInterval = TeamManager.Instance.AISettings.decisionInterval;
		// E.g. an instantDecisionChance of 40 becomes 0.4.
		m_instantDecisionChance = TeamManager.Instance.AISettings.instantDecisionChance * 0.01f;
		m_useAIZones = team.Info.useAIZones;

		// A PC player's zone radius comes from GameSettings; others use the team radius if
		// positive, else the GameSettings default.
		if (m_player.IsPCPlayer)
			m_aiZoneRadius = GameSettings.Current.aiPlayerZoneRadius;
		else
			m_aiZoneRadius = team.Info.aiZoneRadius > 0 ? team.Info.aiZoneRadius : GameSettings.Current.aiZoneRadius;
	}
	
	
	/// <summary>
	/// Keeps the goalkeeper AI in step with the player's role: a keeper reuses or adds a
	/// UIGoalKeeper and gets a newly created, enabled GoalKeeperAI on each call; a former keeper
	/// loses both.
	/// </summary>
	public void UpdateGoalKeeperStatus ()
	{
		if (m_player.IsGoalKeeper) {
			UIGoalKeeper uiGoalKeeperAI = gameObject.GetComponent<UIGoalKeeper> ();
			if (uiGoalKeeperAI == null)
				uiGoalKeeperAI = gameObject.AddComponent<UIGoalKeeper> ();
			
			m_goalKeeperAI = new GoalKeeperAI ();
			m_goalKeeperAI.Initialize (m_player, uiGoalKeeperAI);
			m_goalKeeperAI.OnEnable ();
		} else {
			if (m_goalKeeperAI != null) {
				m_goalKeeperAI = null;
				UIGoalKeeper uiGoalKeeper = GetComponent<UIGoalKeeper> ();
				if (uiGoalKeeper != null)
					Destroy (uiGoalKeeper); 
			}
		}
	
	}

	private void OnEnable ()
	{
		if (m_goalKeeperAI != null)
			m_goalKeeperAI.OnEnable ();
	}
	
	private void OnDisable ()
	{
		if (m_goalKeeperAI != null)
			m_goalKeeperAI.OnDisable ();

		if (m_player != null)
			m_player.Stop (false);
	}
	
	private void Update ()
	{		
		// Nothing is decided until both the team manager and the ball exist.
		if (!enabled || !TeamManager.HasInstance || !Ball.HasInstance)
			return;
	
		// Checks run in priority order and each returns early: goalkeeper, ball out of play,
		// another keeper holding the ball, then normal play.
		if (m_goalKeeperAI != null) {
			m_goalKeeperAI.MakeDecision ();
			return;
		}
		
		if (GameGlobals.BallOut.BallIsOut) {
			HivemindDecision ();
			return;
		}
	
		// Any other goalkeeper still holding the ball (no GotPass) sends this player to defensive
		// positioning.
		Player playerInPosession = Ball.Instance.PlayerInPossession;
		if ((playerInPosession != null) && (playerInPosession != m_player) && playerInPosession.IsGoalKeeper && !playerInPosession.PlayerAI.GotPass) {
			OnDefensiveDecision ();
			return;
		}
		
		// While a game sequence runs, AI zones are ignored and the general decision is used.
		if (GameManager.HasInstance && GameManager.Instance.GetSequenceOverseer.IsRunningAnySequence) {
			MakeDecision ();
		} else {
			if (m_useAIZones && m_player.IsDefense && !Ball.Instance.IsLoose) {
				// A player counts as closest when the team has no best-positioned player or it is
				// this one.
				Player favourableDefender = m_player.Team.BestPositionedPlayer;
				MakeAIZoneDecision ((favourableDefender == null) || (favourableDefender == m_player));
			} else
				MakeDecision ();
		}
		
		// Only reached on the normal-play paths, so forced dribbling does not count down for
		// goalkeepers, while the ball is out, or while a keeper holds it.
		ForceDribbleTime -= Time.deltaTime;
	}

	
	/// <summary>
	/// Zone defence: a player away from the ball and not closest returns to its zone centre;
	/// otherwise it registers as a defender against the ball carrier and either closes the ball or
	/// marks, falling back to MakeDecision if registration fails.
	/// </summary>
	private void MakeAIZoneDecision (Boolean isClosestToBall)
	{
		// Squared distances avoid a square root; e.g. radius 8 covers the ball when its squared
		// distance is under 64.
		Boolean insideZone = (Ball.Instance.Position - m_aiZonePosition).sqrMagnitude < (m_aiZoneRadius * m_aiZoneRadius);
		
		if (!insideZone && !isClosestToBall) {
			// The desired position is only reset when it differs, so an unchanged target is not
			// set again every frame.
			if (m_player.Physics.TrueDesiredPosition != m_aiZonePosition)
				m_player.Physics.SetDesiredPosition (m_aiZonePosition, false);
			
			m_player.Physics.RunTowardsDesiredPosition ();
			return;
		}
	
		Player playerInPosession = Ball.Instance.PlayerInPossession; 
		// A loose ball or a keeper still holding it leaves the player's movement untouched this
		// frame.
		if (playerInPosession == null)
			return;
	
		if (playerInPosession.IsGoalKeeper && !playerInPosession.PlayerAI.GotPass)
			return;
	
		Team defenderTeam = m_player.Team;
		if (defenderTeam.RegisterDefender (m_player, playerInPosession)) {
			if (isClosestToBall)
				CloseBall ();
			else
				m_player.InterceptAttacker (playerInPosession);
		} else
			MakeDecision ();
	
	}
	
	private void MakeDecision ()
	{

		if (m_player.IsDoingSupportRun)
			return;

		Ball ball = Ball.Instance;
	
		if (ball.IsLoose) {
			BallIsLooseDecision ();
			return;
		}
		
		// A ball that is not loose is taken to have a player in possession here.
		if (ball.PlayerInPossession.IsGoalKeeper) {
			if (!ball.PlayerInPossession.PlayerAI.GotPass)
				HivemindDecision ();
			else
				OnDefensiveDecision ();
			return;
		}
	
		if (m_player.IsOffense)
			OnOffensiveDecision ();
		else
			OnDefensiveDecision ();
	}
	
	/// <summary>
	/// Runs toward whatever desired position has already been set on the player's physics.
	/// </summary>
	private void HivemindDecision ()
	{	
		m_player.Physics.RunTowardsDesiredPosition ();
	}
	
	
	/// <summary>
	/// Priority: a pass receiver collects the ball, a non-PC defending player intercepts, hivemind
	/// players and the one-two passer hold position, and of the rest only the team's
	/// best-positioned player intercepts.
	/// </summary>
	private void BallIsLooseDecision ()
	{
		if (m_player.IsReceivingPass)
			m_player.Physics.ReceiveBall (false);
		else if (!m_player.IsPCPlayer && m_player.IsDefending)
			DoInterception ();
		else if (m_player.IsHivemindPlayer || m_player.Team.OneTwoPasser == m_player)
			HivemindDecision ();
		else if (m_player.Team.BestPositionedPlayer == m_player)
			DoInterception ();
		else 
			HivemindDecision ();
	}
	
	/// <summary>
	/// Marks the opposing team's receiver if there is one, otherwise chases the ball; a failure in
	/// the lookup is logged and also falls back to chasing.
	/// </summary>
	private void DoInterception ()
	{	
		try {
			Player possibleReceiver = TeamManager.Instance.GetOpposingTeam (m_player.Team).Receiver;
			if (possibleReceiver != null)
				m_player.InterceptAttacker (possibleReceiver);
			else
				m_player.Physics.ChaseBall ();
		} catch (Exception ex) {
			m_player.Physics.ChaseBall ();
			Debug.LogError ("Failed to get possible receiver in opponent team! Details: " + ex);
		}
	}
	
	/// <summary>
	/// Resets per-possession state; PC players and sliding players are skipped.
	/// </summary>
	public void OnGotBallDecision ()
	{
		if (m_player.IsPCPlayer || m_player.IsSliding)
			return;

		m_lastDribbleDirection.Set (0, 0);
		m_halfWayDribbleUpdate = false;
		// A full interval normally passes before the first major decision.
		m_decisionIntervalTimer = m_decisionInterval;
		
		Goal goal = m_player.IsOnLeftSide ? GameGlobals.Pitch.RightGoal : GameGlobals.Pitch.LeftGoal;
		// Inside the opponent's penalty area the decision is immediate when their keeper is
		// diving, the ball is in the goal area, or the instant-decision roll succeeds.
		if (goal.PenaltyArea.Contains (Ball.Instance.Position)) {
			TeamManager teamMan = TeamManager.Instance;
			Team oppo = teamMan.GetOpposingTeam (m_player.Team);
			
			if (oppo.GoalKeeper.IsDiving || goal.GoalArea.Contains (Ball.Instance.Position) || UnityEngine.Random.Range (0f, 1f) < m_instantDecisionChance)
				m_decisionIntervalTimer = 0;
		}
		
		m_doPotChanceShoot = UnityEngine.Random.Range (0f, 1f) <= m_potShotChance;
	}
	
	private void OnOffensiveDecision ()
	{	
		if (Ball.Instance.PlayerInPossession == m_player) {
			
			Boolean threatAhead = false;
			// threatAhead is filled in by the vicinity check; threatened means at least one
			// opponent is within threat distance.
			Boolean threatened = CollisionChecker.Instance.CheckOpponentsInVicinity (m_player, Player.ThreatDistance, out threatAhead) > 0;
			
			if (m_decisionIntervalTimer <= 0) {
				m_decisionIntervalTimer = m_decisionInterval;
				
				if (NextDecisionOverride != null)
				{
					NextDecisionOverride(this);
					NextDecisionOverride = null;
				}
				else
				{
					// Ranges about -1 to 1 across the pitch; e.g. height 100 with centre y 50: y
					// 40 gives 0.2 (midfield), y 20 gives 0.6, which is own side for a left-side
					// player and opponent side otherwise.
					Single zonePercentage = (GameGlobals.Pitch.CenterPoint.y - m_player.Physics.Position.y) / (m_pitchBounds.height * 0.5f);
					
					if (Mathf.Abs (zonePercentage) < 0.25f) {
						MidFieldDecision (threatened, threatAhead);
					} else if (((m_player.IsOnLeftSide && zonePercentage > 0) || (!m_player.IsOnLeftSide && zonePercentage < 0))) {
						OwnSideDecision (threatened, threatAhead);
					} else {
						// Near the penalty area the next decision comes four times sooner.
						Boolean penaltyAreaNearby = OpponentSideDecision (threatened, threatAhead);
						
						// Shorter decision timers on opponent side
						if (penaltyAreaNearby)
							m_decisionIntervalTimer *= 0.25f;
					}
				}
				
			} else {
				// Between major decisions the player keeps dribbling.
				m_decisionIntervalTimer -= Time.deltaTime;
				DribbleDecision (threatAhead);
			}
			
			// Runs every frame the player has the ball, whichever branch was taken.
			m_player.UpdateControlledPlayerBehavior ();
			return;
		}
		
		if (m_player.IsDoingSupportRun)
			return;
		
		HivemindDecision ();
	}

	/// <summary>
	/// Reuses the last dribble direction, refreshing it when unset, once when the timer falls to
	/// half the interval, and again when it reaches zero; e.g. interval 0.75 refreshes at 0.375 and
	/// at 0.
	/// </summary>
	private void DribbleDecision (Boolean threatAhead)
	{
		Boolean firstDecisionUpdateTime = !m_halfWayDribbleUpdate && m_decisionIntervalTimer <= (m_decisionInterval * 0.5f);
		Boolean secondDecisionUpdateTime = m_halfWayDribbleUpdate && m_decisionIntervalTimer <= 0.0f;
		
		if ((m_lastDribbleDirection.sqrMagnitude == 0) || firstDecisionUpdateTime || secondDecisionUpdateTime) {
			// Only a refresh with time still left arms the second, end-of-interval refresh.
			m_halfWayDribbleUpdate = (m_decisionIntervalTimer > 0.0f);
			m_lastDribbleDirection = DetermineDribbleDirection (m_player, m_pitchBounds, threatAhead);
		}
		
		m_player.SetDribbleDirection (m_lastDribbleDirection);
	}
	
	private Boolean OpponentSideDecision (Boolean threatened, Boolean threatAhead)
	{
		GameSettings.Settings gameSettings = GameSettings.Current;
		
		Goal goal = m_player.IsOnLeftSide ? GameGlobals.Pitch.RightGoal : GameGlobals.Pitch.LeftGoal;
		TeamManager teamMan = TeamManager.Instance;
		Team opposingTeam = teamMan.GetOpposingTeam (m_player.Team);
		
		Boolean goalAreaNearby = goal.PenaltyArea.Contains (Ball.Instance.Position);
		Single distanceToGoal = (goal.GoalLineCenterPoint - m_player.Physics.Position).magnitude;
		
		// Shooting is chosen from distance to the goal line centre: a pot-shot within 25, always
		// within 12 or when the keeper is diving, and half the time within 20.
		Boolean shouldShootOnTarget = m_doPotChanceShoot && distanceToGoal <= 25;
		if (!shouldShootOnTarget) {
			if (distanceToGoal <= 12 || (opposingTeam.GoalKeeper != null && opposingTeam.GoalKeeper.IsDiving)) {
				shouldShootOnTarget = true;
			} else if (distanceToGoal <= 20 && UnityEngine.Random.Range (0f, 1f) < 0.5f) {
				shouldShootOnTarget = true;
			}
		}
		
		if (shouldShootOnTarget) {
			// From inside the goal area the player shoots low at the goal line centre, as a header
			// if the ball is in the air.
			if (goal.GoalArea.Contains (m_player.Physics.Position)) {
				AttemptShot (goal.GoalLineCenterPoint, true, true, Ball.Instance.InAir, Ball.EShotForce.Low);
			} else {
				Vector2 shotTarget;
				Boolean shotPossible = m_player.ShotOnGoalPossible (Ball.Instance.Position, !m_player.IsOnLeftSide, out shotTarget, gameSettings.maxShootForce * 3);
				
				if (shotPossible) {
					AttemptShot (shotTarget, false, goalAreaNearby, Ball.Instance.InAir);
				} else {
					DribbleDecision (threatAhead);
				}
			}
		} else {
			// Away from threats and the penalty area, a pass is only tried from wide positions (x
			// below 15 or above 50), e.g. x 10 may pass while x 30 dribbles; near the box with no
			// threat ahead the player dribbles, and with one it tries a pass that may go to a
			// point.
			if (!threatAhead && !goalAreaNearby)
			{
				Vector2 playerPosition = m_player.Physics.Position;
				Boolean isFarInDistanceToMiddle = playerPosition.x < 15.0f || playerPosition.x > 50.0f;
				if (!isFarInDistanceToMiddle || !PassCheck (threatAhead, 1f, gameSettings.aiOffensePassCandidates, false, false, true)) {
					DribbleDecision (threatAhead);
				}
			} else if (!threatAhead || !PassCheck (threatAhead, 1f, gameSettings.aiOffensePassCandidates, true, m_player.Team.IsPlayerLoneAttacker (m_player), true))
				DribbleDecision (threatAhead);
		}
		
		// The caller uses this to shorten the next decision interval.
		return goalAreaNearby;
	}
	
	/// <summary>
	/// Tries a pass, which may go to a point ahead of the receiver, and dribbles if none is made.
	/// </summary>
	private void MidFieldDecision (Boolean threatened, Boolean threatAhead)
	{
		if (!PassCheck (threatAhead, threatened ? m_midfielderThreatenedPassChance : m_midfielderPassChance, GameSettings.Current.aiMidfieldPassCandidates, true, false, false))
			DribbleDecision (threatAhead);
	}
	
	private void OwnSideDecision (Boolean threatened, Boolean threatAhead)
	{
		// A threatened player, other than a keeper without GotPass, with the ball in its own
		// penalty area may clear it.
		if (threatened && (!m_player.IsGoalKeeper || GotPass)) {
			Goal goal = m_player.IsOnLeftSide ? GameGlobals.Pitch.LeftGoal : GameGlobals.Pitch.RightGoal;
			
			Boolean goalAreaNearby = goal.PenaltyArea.Contains (Ball.Instance.Position);
			// Integer Random.Range excludes its maximum, so the roll is 1..SkillMax; e.g. SkillMax
			// 10 and strength 7 clears on 1–6, a 60% chance.
			if (goalAreaNearby && (UnityEngine.Random.Range (1, GameGlobals.SkillMax + 1) < m_player.StrengthSkill)) {
				
				ClearBallShoot ();
				return;
				
			}
		}
		
		if (!PassCheck (threatAhead, threatened ? m_defenderThreatenedPassChance : m_defenderPassChance, GameSettings.Current.aiDefensePassCandidates, false, false, false))
			DribbleDecision (threatAhead);
	}
	
	/// <summary>
	/// Returns true only when a pass was requested; on false the callers dribble instead.
	/// </summary>
	private Boolean PassCheck (Boolean threatAhead, Single passChance, Int32 passCandidates, Boolean canDoPassToPoint, Boolean ignorePassBack, Boolean isOnOpponentSide)
	{
		if (ForceDribbleTime > 0)
			return false;

		Player bestPlayer;
		// A pending one-two is always cleared here; the ball goes back to the passer only if this
		// player faces it.
		if (m_player.Team.OneTwoReceiver == m_player) {
			bestPlayer = m_player.Team.OneTwoPasser;
			m_player.Team.ClearOneTwo ();
			if (Vector2.Dot (m_player.FacingDirection, (bestPlayer.Physics.Position - m_player.Physics.Position).normalized) > 0)
			{
				m_player.RequestPass (bestPlayer, false);
				return true;
			}


		}
		
		// Without a threat ahead the chance is scaled, e.g. 0.6 times an aiNoThreatPassFactor of
		// 0.5 gives 0.3.
		if (UnityEngine.Random.Range (0f, 1f) < (threatAhead ? passChance : (passChance * GameSettings.Current.aiNoThreatPassFactor)))
		{
			// Sometimes only the single best candidate is considered.
			Int32 candidates = UnityEngine.Random.Range (0f, 1f) <= GameSettings.Current.aiBestCandidateChance ? 1 : passCandidates;
			if (m_player.Team.FindPass (m_player, threatAhead, out bestPlayer, isOnOpponentSide, candidates))
			{
				// Rejects receivers clearly behind the player's facing direction.
				if (ignorePassBack && (Vector2.Dot (m_player.FacingDirection, (bestPlayer.Physics.Position - m_player.Physics.Position).normalized) < -0.1f))
					return false;

				if (canDoPassToPoint)
				{
					// The sign test picks receivers further forward in the attacking direction.
					Single height = m_player.Physics.Position.y - bestPlayer.Physics.Position.y;
					if ((m_player.IsOnLeftSide && height < 0) || (!m_player.IsOnLeftSide && height > 0))
					{
						Single zonePercentage = (GameGlobals.Pitch.CenterPoint.y - m_player.Physics.Position.y) / (m_pitchBounds.height * 0.5f);
						
						if (!(m_player.IsOnLeftSide && zonePercentage > 0) || ((!m_player.IsOnLeftSide) && zonePercentage < 0 && UnityEngine.Random.Range(0f, 1f) <= GameSettings.Current.aiPassToPointChance))
						{
							// The target lies a random distance, between the configured minimum
							// and maximum, past the receiver in the attacking direction, and is
							// used only if inside the pitch and approved by IsPassSafe; otherwise
							// a normal pass follows.
							Vector2 facingDirection = new Vector2(0f, m_player.IsOnLeftSide ? 1f : -1f);
							Vector2 randomPointInfrontOfOtherPlayer = bestPlayer.Physics.Position + facingDirection * UnityEngine.Random.Range(GameSettings.Current.aiAdvancedPassMinDistance, GameSettings.Current.aiAdvancedPassMaxDistance);
							if (GameGlobals.Pitch.Bounds.Contains(randomPointInfrontOfOtherPlayer ) && m_player.Team.IsPassSafe(m_player.Physics.Position, randomPointInfrontOfOtherPlayer))
							{
								m_player.RequestPassToPoint (randomPointInfrontOfOtherPlayer, false);
								return true;
							}
						}
					}
				}	

				m_player.RequestPass (bestPlayer, false);
				
				return true;
			}
		}
		
		return false;
	}
	
	public void UpdateAIZonePosition (Vector2 centerPoint)
	{
		m_aiZonePosition = centerPoint;
	}
	
	private void OnDefensiveDecision ()
	{
		if (m_player.IsDoingSupportRun)
			return;
		
		// Only a non-PC best-positioned player presses; everyone else keeps to its desired
		// position.
		if (!m_player.IsPCPlayer && m_player.IsBestPositionedPlayer)
			ClosestDefenderDecision ();
		else
			HivemindDecision ();
	}
	
	/// <summary>
	/// A keeper still holding the ball is not pressed.
	/// </summary>
	private void ClosestDefenderDecision ()
	{
		Player playerInPosession = Ball.Instance.PlayerInPossession;
		if ((playerInPosession != null) && playerInPosession.IsGoalKeeper && !playerInPosession.PlayerAI.GotPass)
		{
			HivemindDecision ();
			return;
		}
		
		CloseBall ();
	}
	
	private void CloseBall ()
	{
		Vector2 toBallVec = Ball.Instance.Position - m_player.Physics.Position;
		if (CanSlideTackle (toBallVec))
			m_player.DoSlide (toBallVec.normalized);
		else
			m_player.InterceptAttacker (Ball.Instance.PlayerInPossession);
	}

	private Boolean CanSlideTackle (Vector2 toBallVec)
	{
		if (m_player.IsPCPlayer)
			return false;
		
		// A negative team chance defers to the GameSettings override.
		Single chance = m_player.Team.SlideTacklChance;
		if (chance < 0)
			chance = GameSettings.Current.aiSlideTackleChanceOverride;
		
		// Needs a successful roll, the ball within slide distance, and the two players not facing
		// the same general way (dot of their facings at most 0).
		return (UnityEngine.Random.Range (0f, 1f) < chance) && (toBallVec.magnitude < Player.SlideTackleDistance) && (Vector2.Dot (Ball.Instance.PlayerInPossession.FacingDirection, m_player.FacingDirection) <= 0);
	}
	
	public void AttemptShot (Vector2 shotTarget, Boolean onOwnHalf, Boolean insidePenaltyArea, Boolean isHeader, Ball.EShotForce forceLevel = Ball.EShotForce.None)
	{	
		Vector2 shootDirection = (shotTarget - m_player.Physics.Position).normalized;
		
		// Without an explicit level, force is picked at random from own-half and penalty-area
		// status.
		if (forceLevel == Ball.EShotForce.None)
			forceLevel = StatCalculationsHelper.GetRandomShotForceLevel (onOwnHalf, insidePenaltyArea);
		
		Single curveAngle = 0;
		// Curve is only added outside own half and not for headers: a 25% chance inside the
		// penalty area, 50% outside.
		if (!onOwnHalf && !isHeader) {
			Single rand = UnityEngine.Random.Range (0f, 1f);
			
			if ((insidePenaltyArea && rand <= 0.25f) || (!insidePenaltyArea && rand <= 0.5f))
				curveAngle = DetermineShotCurveAngle (shotTarget) * (isHeader ? 0.5f : 1.0f);
		}

		if (!isHeader)
			m_player.RequestShoot (shootDirection, shotTarget, forceLevel, curveAngle);
		else
			m_player.RequestHeadingShot (shootDirection, shotTarget, forceLevel, curveAngle);
	}
	
	public void ClearBallShoot ()
	{
		Ball.EShotForce forceLevel = Ball.EShotForce.High;
		
		Vector2 shootDirection = GameGlobals.Pitch.CenterPoint - m_player.Physics.Position;
		// Aims at the pitch centre and targets a point ten times the player's offset beyond it.
		Vector2 shotTarget = GameGlobals.Pitch.CenterPoint + shootDirection * 10.0f;
		
		m_player.RequestShoot (shootDirection, shotTarget, forceLevel,0);
	}
	
	/// <summary>
	/// Static so it can be evaluated for any player; it may also set that player's
	/// ForceDribbleTime.
	/// </summary>
	public static Vector2 DetermineDribbleDirection (Player selectedPlayer, Rect pitchBounds, Boolean threatAhead, Single avoidDistance = -1)
	{
		Vector2 direction = Vector2.zero;
		
		if (avoidDistance < 0)
			avoidDistance = s_avoidOpponentsDistance;
		
		Vector2 directionToGoal = GameGlobals.Pitch.GetGoalLineCenter (!selectedPlayer.IsOnLeftSide) - selectedPlayer.Physics.Position;

		Vector2 offensiveSideDir = new Vector2(0, selectedPlayer.IsOnLeftSide ? 1f : -1f);

		if (!threatAhead) {
			// Without a threat, a winger at least 30 units from the target goal line centre runs
			// straight up the pitch; others head for the goal.
			if(FormationPositionHelper.IsPositionWing(selectedPlayer.DynamicInfo.CurrentPosition) && directionToGoal.sqrMagnitude >= (30f * 30f))
			{
				direction = new Vector2(0, selectedPlayer.IsOnLeftSide?1:-1);
			}
			else
			{
				direction = directionToGoal;
			}
			

		} else {
			Vector2 currentPosition = selectedPlayer.Physics.Position;
			Player closestOpponent = TeamManager.Instance.GetOpposingTeam (selectedPlayer.Team).FindClosestPlayer (currentPosition, false, null, false);
			if (closestOpponent != null) {
				
				Vector2 vecTowardsPlayer = closestOpponent.Physics.Position - currentPosition;
				Single dot = Vector2.Dot (vecTowardsPlayer.normalized, selectedPlayer.FacingDirectionReal);
				
				// Only an opponent in front (positive dot with the real facing) and within
				// avoidDistance is avoided, and not when it is almost directly to the side
				// (absolute sideways dot 0.9 or more).
				if (dot > 0 && vecTowardsPlayer.sqrMagnitude <= avoidDistance * avoidDistance) {
					dot = Vector2.Dot (new Vector2 (selectedPlayer.FacingDirectionReal.y, -selectedPlayer.FacingDirectionReal.x), vecTowardsPlayer.normalized);
					
					if (Mathf.Abs (dot) < 0.9f) {
						vecTowardsPlayer.Normalize ();
						
						// Swerves halfway between the direction to the opponent and that direction
						// turned a right angle clockwise, and blocks passing for 2–2.5 s if not
						// already blocked.
						direction = (vecTowardsPlayer + new Vector2 (vecTowardsPlayer.y, -vecTowardsPlayer.x)) * 0.5f;
						if (selectedPlayer.PlayerAI.ForceDribbleTime <= 0)
							selectedPlayer.PlayerAI.ForceDribbleTime = UnityEngine.Random.Range (2f, 2.5f);
					}
				}

			} 
		}
		
		// Falls back to heading for goal if no direction was chosen, and also if a point 10 units
		// along it would leave the pitch.
		if (direction.sqrMagnitude == 0)
			direction = directionToGoal;

		direction.Normalize ();
		if (!pitchBounds.Contains (selectedPlayer.Physics.Position + direction * 10))
			direction = directionToGoal.normalized;

		return direction;
	}
	
	/// <summary>
	/// Compares a reference along the pitch length with the vector from target to ball and returns
	/// that signed angle in degrees scaled randomly by 0.5–1; e.g. 20° gives 10–20°.
	/// </summary>
	private Single DetermineShotCurveAngle (Vector2 shotTarget)
	{
		Vector2 forwardDirection = m_player.IsOnLeftSide ? new Vector2(0, -1f) : new Vector2(0, 1f);
		Vector2 attackToGoalVec = (Ball.Instance.Position - shotTarget).normalized;
		
		Single angle = MathHelper.AngleSigned (forwardDirection, attackToGoalVec, Vector3.forward) * Mathf.Rad2Deg;		
		return UnityEngine.Random.Range (0.5f, 1f) * angle;
	}
}
