/*
 * Runs a corner kick as a per-frame state machine. Activate moves the ball one unit in from the
 * given spot toward the pitch centre and pauses the game clock. It also sends both teams toward
 * positions built from a penalty-shot cell, then switches off their AIs and the player controller.
 * Run waits for the players to arrive, then attaches a CornerKickAI to the kicking team's closest
 * player and waits for it to reach the ball. After that it waits for the kicker's action and hands
 * control back to the game sequence. The sequence can be postponed only until the kicker is in
 * position, and Deactivate undoes the pauses and disabled systems.
 */
using UnityEngine;

public class CornerKickSequence : PostponableSequence
{
    private TeamAndPositionParams m_params;

    private Player m_player;

    private TemporaryPlayerAI m_eventAI;

    private enum EState
    {
        WaitForPositions,
        WaitForShooter,
        WaitForPlayer,
        Done
    }

    /// <summary>
    /// Activate overwrites this with WaitForPositions, so every run starts from the positioning
    /// step.
    /// </summary>
    private EState m_state = EState.WaitForShooter;

    public override void Activate(bool wasReactivated, SequenceParams data)
    {
        m_postponable = true;

        m_params = data as TeamAndPositionParams;

        // Steps the spot exactly one unit toward the centre, since the direction is normalized.
        // For example, (0, 0) with the centre at (10, 0) becomes (1, 0).
        m_params.Position = m_params.Position + (GameGlobals.Pitch.CenterPoint - m_params.Position).normalized;

		Ball.Instance.ReleaseBall();
        Ball.Instance.SetPosition(m_params.Position);
        
        m_state = EState.WaitForPositions;

		Team team = TeamManager.Instance.GetTeam (true);
		Team team2 = TeamManager.Instance.GetTeam (false);
        
		// position ball
		Cell ballCell = PitchPositionHelper.GetBallCell (GameGlobals.Pitch.GetPenaltyShotPosition (!m_params.Team.IsLeftSide));
		// Desired positions are set while the team AIs are still active, and the AIs are turned
		// off right after.
		team.GetComponent<TeamAI>().UpdatePlayersDesiredPosition (ballCell);
		team2.GetComponent<TeamAI>().UpdatePlayersDesiredPosition (ballCell);
        
		// deactivate their AI?
		TeamManager.Instance.DeactivateTeamAIs ();
		// deactivate playercontroller
		PlayerController.Instance.enabled = false;
        MainGUI.Instance.DisableIndicators();
        
        // The clock stays paused until Deactivate clears this flag.
        GameManager.Instance.GameTimePaused = true;
    }

    public override void Deactivate()
    {
        // m_eventAI is null if the sequence ends before OnPositionsReached, or it was already
        // destroyed in Run.
        Destroy(m_eventAI);
        m_eventAI = null;

        if (PlayerController.HasInstance)
        {
            PlayerController.Instance.enabled = true;
        }

		if (GameGlobals.BallOut != null) {
				GameGlobals.BallOut.TurnChecksOnOff(true, true);
		}
        
        GameManager.Instance.GameTimePaused = false;
    }

    public override bool Run()
    {
        // Without a TeamManager the sequence keeps reporting that it is still running, and no
        // state advances.
        if (!TeamManager.HasInstance) return true;

        switch (m_state)
        {
            case EState.WaitForPositions:
                if (HasPlayersReachedPositions(false))
                {
                    OnPositionsReached();
                }
                break;

            case EState.WaitForShooter:
                // The event AI returns false from Run once the kicker has reached the kick spot.
                if (!m_eventAI.Run())
                {
                    OnShooterInPosition();
                }
                break;

            case EState.WaitForPlayer:
                if (!OnWaitForDecision())
                {
                    // Runs the game-sequence callback before the opponents react and the temporary
                    // AI is removed.
                    OnActivateGameSequence.Invoke();
                    OpponentTeamReact();
                    Destroy(m_eventAI);
                    m_eventAI = null;
                    m_state = EState.Done;
                    // For the PC player's kick, the handlers are attached here. Whichever fires
                    // first, a goal or a change of possession, detaches both, so at most one
                    // attempt is registered per kick.
                    if (m_player.IsPCPlayer)
                    {
                        GameGlobals.BallOut.EventGoalMade += OnGoalMade;
                        Ball.EventBallPossessionChanged += OnBallPossessionChanged;
                    }
                }
                break;

            default:
                break;
        }

        return m_state != EState.Done;
    }

    public override PostponedSequenceState PostponeSequence()
    {
        // Only needed once the kicker AI exists. The kicker is stopped so it doesn't keep moving
        // while the sequence is on hold.
        if (m_eventAI != null)
        {
            m_eventAI.enabled = false;
            m_eventAI.Player.Stop();
        }

        return base.PostponeSequence();
    }

    public override void ResumeSequence()
    {
        if (m_eventAI != null)
        {
            m_eventAI.enabled = true;
        }
    }

    /// <summary>
    /// Picks the kicker, gives it a supporting teammate and a CornerKickAI, and moves on to
    /// WaitForShooter.
    /// </summary>
    protected virtual void OnPositionsReached()
    {
        // get cornerkicker
        m_player = m_params.Team.FindClosestPlayer(m_params.Position, false);

        // let another team player "support" this player
        m_player.Team.SupportRunners.DoSupportFor(m_player);

        m_eventAI = m_player.gameObject.AddComponent<CornerKickAI>();

        // move ball away from line
        Vector2 kickPosition = m_params.Position;
        // Offsets the kick spot by one player radius along x, away from the centre. With a radius
        // of 0.5, ball x of 2 and centre x of 10, the kicker stands at spot x minus 0.5.
        kickPosition.x += Ball.Instance.Position.x < GameGlobals.Pitch.CenterPoint.x ? -m_player.Physics.Radius : m_player.Physics.Radius;

        m_eventAI.Setup(m_player, kickPosition);

        OnDeactivateGameSequence.Invoke();
        
        m_state = EState.WaitForShooter;
    }

    protected virtual void OnShooterInPosition()
    {
        // From here the sequence can no longer be postponed. Collision checks and normal time
        // scale come back for the kick itself.
        m_postponable = false;
        CollisionChecker.Instance.enabled = true;
        TimeHandler.UsePlayerMaxSpeed = false;
        GameGlobals.ResetTimeScale();

        // The argument is the inverse of the kicker's side flag, so the kicker faces that goal
        // line centre.
        m_player.Physics.UpdateFacingDirection(GameGlobals.Pitch.GetGoalLineCenter(!m_player.IsOnLeftSide));
        m_state = EState.WaitForPlayer;
    }

    protected virtual bool OnWaitForDecision()
    {
        return m_eventAI.WaitForAction();
    }
    /// <summary>
    /// Assigns the opposing team's player closest to the kicking team's Receiver to defend it. If
    /// that defender is the PC player, the controller switches to it. Does nothing when there is no
    /// receiver or no opposing team.
    /// </summary>
    private void OpponentTeamReact()
    {
        Player opponentPlayer = m_player.Team.Receiver;
        if (opponentPlayer == null) return;

        Team defTeam = TeamManager.Instance.GetOpposingTeam(m_player.Team);
        if (defTeam == null) return;

        Player defendingPlayer = defTeam.FindClosestPlayer(opponentPlayer.Physics.Position);
        if (defendingPlayer != null)
        {
            defendingPlayer.SetDefending(opponentPlayer);

            if (defendingPlayer.IsPCPlayer)
            {
                PlayerController.Instance.AssignControlledPlayer(defendingPlayer);
            }
        }
    }
    /// <summary>
    /// Counts a shot attempt for the player-controlled team, then detaches both handlers so this
    /// fires at most once.
    /// </summary>
    private void OnGoalMade(Team team, Player player)
    {
    	// set statistics
		if (GameManager.HasInstance) {
			GameManager.Instance.PlayerControlledTeamStatistics.RegisterAttempt ();
		}
        GameGlobals.BallOut.EventGoalMade -= OnGoalMade;
        Ball.EventBallPossessionChanged -= OnBallPossessionChanged;
    }
     /// <summary>
     /// A change of possession ends the watch without registering an attempt.
     /// </summary>
     private void OnBallPossessionChanged(Player player, Player previousPlayer)
    {
        GameGlobals.BallOut.EventGoalMade -= OnGoalMade;
        Ball.EventBallPossessionChanged -= OnBallPossessionChanged;
    }

}
