/*
 * Stops the match for a throw-in and advances a small state machine from Run each frame. It first
 * waits for both teams to reach positions set around the ball's cell, then for the added ThrowInAI
 * to bring the team's closest player to the spot, then for that player to make the throw. Open
 * play is switched off once the thrower is chosen and back on when the throw is made, after which
 * Run returns false and the overseer ends the sequence. Deactivate removes the AI, re-enables the
 * player controller and the ball-out checks, and unpauses the clock.
 */
using System;
using UnityEngine;

/// <summary>
/// A throw-in: the team's closest player goes to the touchline where the ball left and throws it in (ThrowInAI).
/// </summary>
public class ThrowInSequence : PostponableSequence
{
    /// <summary>
    /// Static hook raised right after open play is handed back at the moment of the throw; it is
    /// null by default.
    /// </summary>
    public static Action OnThrowInDone = null;

    private enum EState
    {
        WaitForPositions,
        WaitForThrower,
        WaitForPlayer,
        Done
    }

    private EState m_state = EState.WaitForPositions;
    private TeamAndPositionParams m_params;
    private Player m_player;
    private ThrowInAI m_eventAI;

    public override void Activate(bool wasReactivated, SequenceParams data)
    {
        // Postponable only while players walk into place; OnThrowerInPosition turns this off.
        m_postponable = true;
        // Position is where the ball is placed and where the thrower heads.
        m_params = data as TeamAndPositionParams;

        Ball.Instance.ReleaseBall();
        Ball.Instance.SetPosition(m_params.Position);

        Cell ballCell = PitchPositionHelper.GetBallCell(m_params.Position);
        // Both teams reposition relative to the same ball cell.
        TeamManager.Instance.GetTeam(true).GetComponent<TeamAI>().UpdatePlayersDesiredPosition(ballCell);
        TeamManager.Instance.GetTeam(false).GetComponent<TeamAI>().UpdatePlayersDesiredPosition(ballCell);

        DeactivateControl();
        MainGUI.Instance.DisableIndicators();
        // The clock stays paused until Deactivate.
        GameManager.Instance.GameTimePaused = true;

        m_state = EState.WaitForPositions;
    }

    public override void Deactivate()
    {
        Destroy(m_eventAI);
        m_eventAI = null;

        if (PlayerController.HasInstance)
        {
            PlayerController.Instance.enabled = true;
        }

        if (GameGlobals.BallOut != null)
        {
            GameGlobals.BallOut.TurnChecksOnOff(true, true);
        }

        if (GameManager.HasInstance)
        {
            GameManager.Instance.GameTimePaused = false;
        }
    }

    public override bool Run()
    {
        // Without a team manager the sequence keeps running but does nothing, rather than ending.
        if (!TeamManager.HasInstance) return true;

        switch (m_state)
        {
            case EState.WaitForPositions:
                if (HasPlayersReachedPositions(false))
                {
                    OnPositionsReached();
                }
                break;

            case EState.WaitForThrower:
                // The AI's Run returns false once the thrower has reached the spot.
                if (!m_eventAI.Run())
                {
                    OnThrowerInPosition();
                }
                break;

            case EState.WaitForPlayer:
                if (!m_eventAI.WaitForAction())
                {
                    // Open play is handed back before Run reports Done.
                    OnActivateGameSequence.Invoke();
                    Destroy(m_eventAI);
                    m_eventAI = null;
                    m_state = EState.Done;

                    if (OnThrowInDone != null)
                    {
                        OnThrowInDone();
                    }
                }
                break;
        }

        return m_state != EState.Done;
    }

    public override PostponedSequenceState PostponeSequence()
    {
        // The AI exists only after the thrower is chosen; stopping and disabling it keeps him
        // still while another sequence runs.
        if (m_eventAI != null)
        {
            m_eventAI.enabled = false;
            m_eventAI.Player.Stop();
        }

        return base.PostponeSequence();
    }

    /// <summary>
    /// Only the AI is re-enabled, so Run carries on from the state it was in when postponed.
    /// </summary>
    public override void ResumeSequence()
    {
        if (m_eventAI != null)
        {
            m_eventAI.enabled = true;
        }
    }

    private void OnPositionsReached()
    {
        m_player = m_params.Team.FindClosestPlayer(m_params.Position, false);
        m_player.Team.SupportRunners.DoSupportFor(m_player);

        // The AI is added to the chosen player's object and destroyed again when the throw is made
        // or in Deactivate.
        m_eventAI = m_player.gameObject.AddComponent<ThrowInAI>();
        m_eventAI.Setup(m_player, m_params.Position);

        OnDeactivateGameSequence.Invoke();

        m_state = EState.WaitForThrower;
    }

    private void OnThrowerInPosition()
    {
        // From here an interrupting sequence ends this one instead of postponing it.
        m_postponable = false;
        if (CollisionChecker.HasInstance)
        {
            CollisionChecker.Instance.enabled = true;
        }

        // He faces the pitch centre before he is given the ball.
        m_player.Physics.UpdateFacingDirection(GameGlobals.Pitch.CenterPoint);
        Ball.Instance.AssignPlayerInPossession(m_player);

        m_state = EState.WaitForPlayer;
    }
}
