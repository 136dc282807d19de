/*
 * Runs an alternating penalty shootout as a per-frame state machine driven by Run, reusing the
 * delay timer, shot AI hookup and decision check from PenaltyShotSequence. Activate resets the
 * ball, pauses game time and subscribes to goal events that Deactivate must unsubscribe, and the
 * first Run then sorts both squads and places everyone. Each kick flows through
 * SetupShooterAndGoalie, PrepareShot, the shooter AI's decision, a post-shot delay and
 * CheckVictory. After that, either NextShooter swaps the kicking team, or a one-second coroutine
 * sets m_teamHasWon, which makes Run return false. m_kickingTeam, m_roundCount and
 * m_homeTeamStarted together define where the shootout stands.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PenaltyShootoutSequence : PenaltyShotSequence
{
    private enum ESequenceState
    {
        SetupSequence,
        WaitForPositions,
        WaitForShotSetup,
        WaitForDelay,
        WaitForShot,
        WaitForPostShotDelay,
        Shootout,
        SuddenDeath,
        Done
    }

    
    /// <summary>
    /// Number of regulation rounds. From this many completed rounds on, CheckVictory decides only
    /// after both teams have kicked in a round; before it, the lead is compared with the rounds
    /// still left.
    /// </summary>
    private const int c_regularRoundsNum = 5;

    private PenaltyShootoutParams m_params;
    private ESequenceState m_sequenceState = ESequenceState.WaitForPositions;
    /// <summary>
    /// Added to the target goal's goal-line centre to park the kicking team's own keeper beside the
    /// goal.
    /// </summary>
    private readonly Vector2 m_waitingOffset = new Vector2(-15, 0f);
    private Team m_homeTeam;
    private Team m_awayTeam;
    private Team m_kickingTeam;
    private bool m_leftSideGoal = false;
    /// <summary>
    /// Whether the team in the params kicks first in each round; NextShooter and CheckVictory use
    /// it to tell a round's first kick from its second.
    /// </summary>
    private bool m_homeTeamStarted;
    private bool m_teamHasWon = false;
    /// <summary>
    /// Counts rounds in which both teams have kicked, and also indexes the sorted shooter lists
    /// with modulo.
    /// </summary>
    private int m_roundCount = 0;
    private Player m_homeGoalkeeper;
    private Player m_awayGoalkeeper;
    private Player m_defendingKeeper;
    /// <summary>
    /// Field players in ascending ShootSkill order, so the weakest shooter kicks first.
    /// </summary>
    private List<Player> m_sortedHomeTeamPlayers;
    private List<Player> m_sortedAwayTeamPlayers;
    private CameraFollowTarget m_cameraFollowScript;

    public PenaltyShootoutSequence()
        : base()
    {
    }

    public override void Activate(bool wasReactivated, SequenceParams sequenceParams)
    {
        // Without shootout params, the home team kicks at the left goal.
        m_params = sequenceParams as PenaltyShootoutParams;
        if (m_params == null)
        {
            m_params = new PenaltyShootoutParams(TeamManager.Instance.HomeTeam, GameGlobals.Pitch.LeftGoal);
        }
        m_sequenceState = ESequenceState.WaitForPositions;

        m_homeTeam = TeamManager.Instance.HomeTeam;
        m_awayTeam = TeamManager.Instance.AwayTeam;

        m_leftSideGoal = m_params.TargetGoal == GameGlobals.Pitch.LeftGoal;
        m_homeTeamStarted = m_params.Team == m_homeTeam;

        m_homeTeam.SetReceiver(null);
        m_awayTeam.SetReceiver(null);

        m_homeTeam.SetForbiddenArea(null);
        m_awayTeam.SetForbiddenArea(null);

        Ball.Instance.ReleaseBall();
        Ball.Instance.SetPosition(m_params.Position, true);

        GameSettings.Current.usePenaltyNoise = true;

        DeactivateControl();

        // Left at SetupSequence so the first Run call does the team setup.
        m_sequenceState = ESequenceState.SetupSequence;

        MainGUI.Instance.DisableIndicators();
        GameManager.Instance.GameTimePaused = true;

        if(m_cameraFollowScript == null)
        {
            m_cameraFollowScript = Camera.main.GetComponent<CameraFollowTarget>();
        }

        // Must be removed again in Deactivate; the handler only flashes the score display.
        GameGlobals.BallOut.EventGoalMade += OnGoalScored;

		MainGUI.Instance.ShowOrHideTimeAndControlledPlayer(true);
        MainGUI.Instance.ShowOrHideSubsButton(false);
    }

    public override void Deactivate()
    {
		GameGlobals.BallOut.EventGoalMade -= OnGoalScored;
        MainGUI.Instance.StopAllCoroutines();
        MainGUI.Instance.ShowOrHideSubsButton(false);
        // Uses the camera script cached in Activate, so Activate must have run first.
        m_cameraFollowScript.SetStateToNormalView();
        GameSettings.Current.usePenaltyNoise = false;
    }

    private void SetupTeams(bool usingLeftGoal)
    {
        m_kickingTeam = m_params.Team;

        // Both teams get the same side flag, the opposite of the goal used, because every kick
        // goes at the one target goal.
        m_homeTeam.IsLeftSide = !usingLeftGoal;
        m_awayTeam.IsLeftSide = !usingLeftGoal;

        m_sortedHomeTeamPlayers = new List<Player>(m_homeTeam.FieldPlayers);
        m_sortedAwayTeamPlayers = new List<Player>(m_awayTeam.FieldPlayers);

        // Ascending comparison: skills 3, 9, 5 sort to 3, 5, 9, so round 0 uses the skill-3
        // player.
        m_sortedHomeTeamPlayers.Sort((Player p1, Player p2) => p1.ShootSkill.CompareTo(p2.ShootSkill));
        m_sortedAwayTeamPlayers.Sort((Player p1, Player p2) => p1.ShootSkill.CompareTo(p2.ShootSkill));

        foreach(Player player in m_sortedHomeTeamPlayers)
        {
            // Non-kickers gather at random central spots; the WaitForPositions state waits for
            // them to arrive.
            player.Physics.SetDesiredPosition(PitchPositionHelper.GetRandomPitchCenterPosition(), false);
        }
        foreach (Player player in m_sortedAwayTeamPlayers)
        {
            player.Physics.SetDesiredPosition(PitchPositionHelper.GetRandomPitchCenterPosition(), false);
        }

		m_homeGoalkeeper = m_homeTeam.GoalKeeper;
		m_awayGoalkeeper = m_awayTeam.GoalKeeper;

		SetupKeepers(m_kickingTeam == m_homeTeam);
    }

    private void SetupKeepers(bool homeTeamIsKicking)
    {
		Player newKeeper = null;

        // The non-kicking team's keeper defends, and the kicking team's keeper steps aside to the
        // waiting offset.
        if(homeTeamIsKicking)
        {
			m_defendingKeeper = m_awayGoalkeeper;
			newKeeper = m_homeGoalkeeper;
        }
        else
        {
			m_defendingKeeper = m_homeGoalkeeper;
			newKeeper = m_awayGoalkeeper;
        }

        m_defendingKeeper.PlayerAI.GoalKeeperAI.PreparePenaltyShot(true);

		newKeeper.Physics.SetDesiredPosition(m_params.TargetGoal.GoalLineCenterPoint + m_waitingOffset, false);
		newKeeper.PlayerAI.GoalKeeperAI.PreparePenaltyShot(false);
    }

    public override bool Run()
    {
        // Runs once, on the first tick after Activate.
        if(m_sequenceState == ESequenceState.SetupSequence)
        {
            MainGUI.Instance.ShowOrHideScoreBoardObject(true, false);
            SetupTeams(m_params.TargetGoal == GameGlobals.Pitch.LeftGoal);
            m_sequenceState = ESequenceState.WaitForPositions;
        }
        else if(m_sequenceState == ESequenceState.WaitForPositions)
        {
            // Once the winner flag is set, no further kick is started.
            if(HasPlayersReachedPositions(true) && !m_teamHasWon)
            {
                MainGUI.Instance.ShowOrHideScoreBoardObject(false, false);

                SetupShooterAndGoalie(m_kickingTeam == m_homeTeam);
            }
        }
        else if(m_sequenceState == ESequenceState.WaitForShotSetup)
        {
            // The shot is prepared only after both the shooter and the defending keeper have
            // reached their targets.
            if(m_shooter.Physics.HasReachedPosition() && m_defendingKeeper.Physics.HasReachedPosition())
            {
                PrepareShot();
            }
        }
        else if (m_sequenceState == ESequenceState.WaitForDelay)
        {
            if(WaitForDelay())
            {
                m_sequenceState = ESequenceState.WaitForShot;
            }
        }
        else if(m_sequenceState == ESequenceState.WaitForShot)
        {
            // False means the shooter AI has acted; GoToWait restarts the shared one-second timer
            // for the post-shot pause.
            if(!OnWaitForDecision())
            {
                GoToWait();
                m_sequenceState = ESequenceState.WaitForPostShotDelay;
            }
        }
        else if(m_sequenceState == ESequenceState.WaitForPostShotDelay)
        {
            if(WaitForDelay())
            {
                if(CheckVictory() != null)
                {
                    // Ending is deferred one second through the coroutine, and Run keeps returning
                    // true until it sets m_teamHasWon.
                    StartCoroutine(EarlyEndRoutine());
                }
                else
                {
                    NextShooter();
                }
                
                // Every kick passes back through the position check before its shot setup.
                m_sequenceState = ESequenceState.WaitForPositions;
            }
        }

        return !m_teamHasWon;
    }

    private IEnumerator EarlyEndRoutine()
    {
        yield return new WaitForSeconds(1f);

        m_teamHasWon = true;
    }

    private void SetupShooterAndGoalie(bool homeTeamIsKicking)
    {
		Ball.Instance.ReleaseBall();
		Ball.Instance.SetPosition(m_params.Position, true);

        // Modulo wraps the shooter order: with 10 field players, round 10 picks index 0 again.
        m_shooter = homeTeamIsKicking ? m_sortedHomeTeamPlayers[m_roundCount % m_sortedHomeTeamPlayers.Count] :
             m_sortedAwayTeamPlayers[m_roundCount % m_sortedAwayTeamPlayers.Count];

		// The shooter stands at the spot's x, on the penalty area's yMax edge for the left goal
		// and yMin otherwise.
		m_shooter.Physics.SetDesiredPosition(new Vector2(
			m_params.Position.x,
			m_leftSideGoal ? m_params.TargetGoal.PenaltyArea.yMax : m_params.TargetGoal.PenaltyArea.yMin
			), false);

		SetupKeepers(homeTeamIsKicking);

        m_sequenceState = ESequenceState.WaitForShotSetup;

        GameGlobals.BallOut.TurnChecksOnOff(true, false);

        // Players move at max speed under the TimeWarp scale until PrepareShot resets both.
        TimeHandler.UsePlayerMaxSpeed = true;
        TimeHandler.SetTimeScale(TimeWarp, false);

        m_cameraFollowScript.SetStateToPenaltyView();
    }

    private void PrepareShot()
    {
        m_shooterAI = m_shooter.gameObject.AddComponent<PenaltyShotAI>();

        Vector2 lookingPosition = m_params.Position;
        // The looking point is offset one ball radius along y: positive for the left goal,
        // negative otherwise.
        lookingPosition.y += m_params.TargetGoal == GameGlobals.Pitch.LeftGoal ? Ball.Instance.Radius : -Ball.Instance.Radius;

        m_shooterAI.Setup(m_shooter, lookingPosition);
		m_shooterAI.AICurveRange = m_aiCurveRange;
        Ball.Instance.TrySnatchBall(m_shooter);


        // Collision checking is on only while the shot plays out; NextShooter turns it off again.
        if (CollisionChecker.HasInstance)
        {
            CollisionChecker.Instance.enabled = true;
        }

        TimeHandler.UsePlayerMaxSpeed = false;
        GameGlobals.ResetTimeScale();

        OnDeactivateGameSequence();
        GoToWait();

        // GoToWait has just reset the base delay timer, which the WaitForDelay state then runs
        // down.
        m_sequenceState = ESequenceState.WaitForDelay;
    }

    private void NextShooter()
    {
        // DestroyImmediate removes the component now rather than at frame end.
        DestroyImmediate(m_shooterAI);
        m_shooterAI = null;
        m_shooter = null;

        if(CollisionChecker.HasInstance)
        {
            CollisionChecker.Instance.enabled = false;
        }

        // Next round now
        if(m_kickingTeam == m_homeTeam)
        {
            if(!m_homeTeamStarted)
            {
                NextRound(m_kickingTeam);
            }
            m_kickingTeam = m_awayTeam;
        }
        else
        {
            if(m_homeTeamStarted)
            {
                NextRound(m_kickingTeam);
            }
            m_kickingTeam = m_homeTeam;
        }

        SetupShooterAndGoalie(m_kickingTeam == m_homeTeam);
    }

    private void NextRound(Team lastKickingTeam)
    {
        m_roundCount++;
    }

    private Team CheckVictory()
    {
        GameManager gameManager = GameManager.Instance;
        // Goal totals are stored per controller, so each team's controller is looked up before
        // comparing.
        int homeTeamGoals = m_homeTeam.IsPlayerControlled ? gameManager.PlayerControlledTeamGoals : gameManager.OpponentControlledTeamGoals;
        int awayTeamGoals = m_awayTeam.IsPlayerControlled ? gameManager.PlayerControlledTeamGoals : gameManager.OpponentControlledTeamGoals;

        // m_roundCount is not yet raised for the kick just taken, so one is added when the second
        // kicker just shot. Example: home started and away just kicked with m_roundCount 4, giving
        // 4 + 1 = 5.
        int completedRounds = m_roundCount + (m_homeTeamStarted != (m_kickingTeam == m_homeTeam) ? 1 : 0);

		if(completedRounds >= c_regularRoundsNum)
        {
            // From five completed rounds on, a level score or a kick by the round's first kicker
            // returns null; otherwise the leader wins.
            if (homeTeamGoals == awayTeamGoals ||
                m_homeTeamStarted && m_kickingTeam == m_homeTeam ||
                !m_homeTeamStarted && m_kickingTeam == m_awayTeam)
            {
                return null;
            }

            return homeTeamGoals > awayTeamGoals ? m_homeTeam : m_awayTeam;
        }

        // Early win when the lead exceeds the rounds left: after 3 completed rounds at 3-0, 3 > 5
        // - 3 = 2, so the leader wins.
        if(Mathf.Abs(homeTeamGoals - awayTeamGoals) > c_regularRoundsNum - completedRounds)
        {
            return homeTeamGoals > awayTeamGoals ? m_homeTeam : m_awayTeam;
        }

        return null;
    }

	private void OnGoalScored(Team team, Player player)
	{
		bool playerWasControlled = false;
		// The flag says whether the scoring side, player-controlled or opponent, is the home team;
		// the second argument is its negation.
		if (player.IsPCPlayer)
		{
			playerWasControlled = TeamManager.Instance.PlayerControlledTeam == TeamManager.Instance.HomeTeam;
		}
		else
		{
			playerWasControlled = TeamManager.Instance.OpponentControlledTeam == TeamManager.Instance.HomeTeam;
		}

		MainGUI.Instance.FlashInformationScore(playerWasControlled, !playerWasControlled, 2.5f);
	}
}
