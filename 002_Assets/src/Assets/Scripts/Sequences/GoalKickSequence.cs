/*
 * Stages a goal kick. Activate places the ball at the kick spot, keeps both teams out of the
 * penalty area, pauses game time and gives the goalkeeper, or the nearest player if there is none,
 * a temporary GoalKickAI. Run then moves through four states: players reach their positions, the
 * AI brings the kicker into place, the AI decides, and finally the ball leaves the kicker's
 * possession. Deactivate destroys the AI and undoes the forbidden areas and pauses, checking each
 * singleton before touching it.
 */
using UnityEngine;

/// <summary>
/// Adds the penalty area that Activate forbids to both teams while the kick is set up.
/// </summary>
public class GoalKickParams : TeamAndPositionParams
{
    public GoalKickParams(Team team, Vector2 position, Rect penaltyArea) : base(team, position)
    {
        PenaltyArea = penaltyArea;
    }

    public Rect PenaltyArea { get; set; }
}

public class GoalKickSequence : PostponableSequence
{
    private GoalKickParams m_params;
    private Player m_player;
    private GoalKickAI m_eventAI;
    private EState m_state = EState.WaitForShooter;

    private enum EState
    {
        WaitForPositions,
        WaitForShooter,
        WaitForPlayer,
        WaitForBall,
        Done
    }

    public override void Activate(bool wasReactivated, SequenceParams data)
    {
        m_postponable = true;
        m_params = data as GoalKickParams;
        Team team = m_params.Team;
        Team otherTeam = TeamManager.Instance.GetOpposingTeam(m_params.Team);
        Ball.Instance.ReleaseBall();
        team.SetForbiddenArea(m_params.PenaltyArea);
        otherTeam.SetForbiddenArea(m_params.PenaltyArea);
        Ball.Instance.SetPosition(m_params.Position, true);
        Cell ballCell = PitchPositionHelper.GetBallCell(GameGlobals.Pitch.CenterPoint);
        team.GetComponent<TeamAI>().UpdatePlayersDesiredPosition(ballCell);
        otherTeam.GetComponent<TeamAI>().UpdatePlayersDesiredPosition(ballCell);
        m_state = EState.WaitForPositions;
        DeactivateControl();
        MainGUI.Instance.DisableIndicators();
        GameManager.Instance.GameTimePaused = true;
        AttachEventAI();

        if (m_params.Team.GoalKeeper)
        {
            // The keeper is forced to tend goal; AttachEventAI, called just before, has already
            // made that keeper the kicker.
            m_params.Team.GoalKeeper.PlayerAI.GoalKeeperAI.ForceTendGoal();
        }
    }

    public override void Deactivate()
    {
        Destroy(m_eventAI);
        m_eventAI = null;
        m_params.Team.SetForbiddenArea(null);
        if (TeamManager.HasInstance)
        {
            TeamManager.Instance.GetOpposingTeam(m_params.Team).SetForbiddenArea(null);
        }

        if (PlayerController.HasInstance)
        {
            PlayerController.Instance.enabled = true;
        }

        if (CollisionChecker.HasInstance)
        {
            CollisionChecker.Instance.enabled = true;
        }

        if (GameGlobals.BallOut)
        {
            GameGlobals.BallOut.TurnChecksOnOff(true);
        }

        if (GameManager.HasInstance)
        {
            GameManager.Instance.GameTimePaused = false;
        }
    }

    public override bool Run()
    {
        // While no TeamManager exists, Run returns true without advancing, so the sequence stays
        // active.
        if (!TeamManager.HasInstance)
        {
            return true;
        }

        if (m_state == EState.WaitForPositions)
        {
            if (HasPlayersReachedPositions(false))
            {
                OnPositionsReached();
            }
        }
        else if (m_state == EState.WaitForShooter)
        {
            if (!m_eventAI.Run())
            {
                OnShooterInPosition();
            }
        }
        else if (m_state == EState.WaitForPlayer)
        {
            // Once the AI's decision is made, normal play resumes and the temporary AI is
            // destroyed. The sequence still waits until the ball is no longer held by m_player
            // before it finishes.
            if (!OnWaitForDecision())
            {
                OnActivateGameSequence();
                Destroy(m_eventAI);
                m_eventAI = null;
                m_state = EState.WaitForBall;
            }
        }
        else if (m_state == EState.WaitForBall)
        {
            if (Ball.Instance.PlayerInPossession != m_player)
            {
                m_state = EState.Done;
            }
        }

        return m_state != EState.Done;
    }

    /// <summary>
    /// Only the AI is disabled and its player stopped; m_state is untouched, so Run carries on from
    /// the same state after resuming.
    /// </summary>
    public override PostponedSequenceState PostponeSequence()
    {
        if (m_eventAI != null)
        {
            m_eventAI.enabled = false;
            m_eventAI.Player.Stop(false);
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

    protected virtual void OnPositionsReached()
    {
        GameGlobals.ResetTimeScale();
        OnDeactivateGameSequence();
        m_state = EState.WaitForShooter;
    }

    protected virtual void OnShooterInPosition()
    {
        // From here on the sequence can no longer be postponed.
        m_postponable = false;
        GameGlobals.ResetTimeScale();
        TimeHandler.UsePlayerMaxSpeed = false;
        Ball.Instance.AssignPlayerInPossession(m_player);
        // The ball goes half of PlayerMovement.NormalRadius in front of the kicker along its
        // current facing direction.
        Ball.Instance.SetPosition(m_player.Physics.Position + (m_player.FacingDirection * PlayerMovement.NormalRadius * 0.5f), true);
        m_state = EState.WaitForPlayer;

        if (m_player != null)
        {
            m_player.Physics.UpdateFacingDirection(GameGlobals.Pitch.CenterPoint);
        }
    }

    protected virtual bool OnWaitForDecision()
    {
        return m_eventAI.WaitForAction();
    }

    private void AttachEventAI()
    {
        m_player = m_params.Team.GoalKeeper == null
            ? m_params.Team.FindClosestPlayer(m_params.Position, false)
            : m_params.Team.GoalKeeper;

        m_eventAI = m_player.gameObject.AddComponent<GoalKickAI>();
        // The AI's target is the kick spot shifted by one ball radius in y: lower for a player on
        // the left side, higher otherwise.
        Vector2 position = new Vector2(m_params.Position.x, 
            m_player.IsOnLeftSide ? m_params.Position.y - Ball.Instance.Radius : m_params.Position.y + Ball.Instance.Radius);
        
        m_eventAI.Setup(m_player, position);
    }
}
