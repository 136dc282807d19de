/*
 * Handles a keeper holding the ball after a goal kick. Activate pauses the clock, keeps both teams
 * out of the penalty area and sends them to positions around the centre. It picks the team's
 * keeper, or its closest player if there is none, ends any dive, and swaps the keeper's animations
 * for a hold pose with the ball hidden. Run pins that player in place each frame. For the
 * opponent-controlled team it runs a GKPossessionAI until the ball is released. Otherwise it gives
 * the player control and possession, and forces a goal kick if no action comes before the timer
 * runs out. Deactivate lifts the restrictions and restores animations and the ball.
 */
using UnityEngine;

public class GKPossessionSequence : Sequence
{

    /// <summary>
    /// Copied into the GKPossessionAI when it is attached.
    /// </summary>
    public float m_aiGoalKeeperWaitTime = 2.5f;

    private enum EState
    {
        WaitForPositions,
        WaitForShooter,
        WaitForPlayer,
        WaitForBall,
        Done
    }

    /// <summary>
    /// Activate overwrites this with WaitForPositions.
    /// </summary>
    private EState m_state = EState.WaitForShooter;
    
    /// <summary>
    /// Counts down from GameGlobals.GKForceActionTime, but only while the player-controlled keeper
    /// is holding the ball and not diving or jumping.
    /// </summary>
    private float m_forceActionTimer;
    private GoalKickParams m_params;

    private Player m_player;

    private GKPossessionAI m_eventAI;

    /// <summary>
    /// Set only when the chosen player is the team's GoalKeeper. When it stays null, every dive and
    /// jump check is skipped.
    /// </summary>
    private UIGoalKeeper m_uiGoalKeeper;
    private UIPlayer m_uiPlayer;
    private bool m_ballIsHidden;
    private bool m_animationsOverridden;

    private bool m_hasRequestedAction; // to avoid removing player from controlling him due to his inaction in the first frame

    public override void Activate(bool wasReactivated, SequenceParams data)
    {
        m_params = data as GoalKickParams;
        Team startingTeam = m_params.Team;
        Team otherTeam = TeamManager.Instance.GetOpposingTeam(m_params.Team);

        // A ball already held by a keeper stays in possession, and any other holder releases it.
        if (Ball.Instance.PlayerInPossession != null && !Ball.Instance.PlayerInPossession.IsGoalKeeper)
        {
            Ball.Instance.ReleaseBall();
        }

        m_state = EState.WaitForPositions;
        m_hasRequestedAction = false;
        DeactivateControl();

        // Both teams get the same penalty-area restriction. Deactivate clears it for both.
        startingTeam.SetForbiddenArea(m_params.PenaltyArea);
        otherTeam.SetForbiddenArea(m_params.PenaltyArea);

        Ball.Instance.SetPosition(GameGlobals.Pitch.CenterPoint);

        // change desired positions of players
        startingTeam.GetComponent<TeamAI>().UpdatePlayersDesiredPosition(Ball.Instance.BallCell);
        otherTeam.GetComponent<TeamAI>().UpdatePlayersDesiredPosition(Ball.Instance.BallCell);

        m_forceActionTimer = GameGlobals.GKForceActionTime;

        MainGUI.Instance.DisableIndicators();

        // determine goal keeper
        m_player = m_params.Team.GoalKeeper == null ? m_params.Team.FindClosestPlayer(m_params.Position, false) : m_params.Team.GoalKeeper;
        if (m_player == m_params.Team.GoalKeeper)
        {
            // The goalkeeper object is expected to carry a UIGoalKeeper component, because it is
            // dereferenced right away.
            m_uiGoalKeeper = m_player.GetComponent<UIGoalKeeper>();
            if (m_uiGoalKeeper.IsDiving)
            {
                m_player.PlayerAI.GoalKeeperAI.EndDive();
            }
        }
        m_uiPlayer = m_player.GetComponent<UIPlayer>();

        GameManager.Instance.GameTimePaused = true;

        if (!m_player.IsPCPlayer)
        {
            // Only a non-PC keeper has its regular PlayerAI switched off. The sequence's own AI
            // drives it later.
            m_player.GetComponent<PlayerAI>().enabled = false;
        }

        OverrideAnimations();
        // The ball is hidden only when the keeper is standing, since OverrideAnimations applies
        // only in that case.
        if (m_uiGoalKeeper != null && !m_uiGoalKeeper.IsDiving && !m_uiGoalKeeper.IsJumping )
        {
            HideBall(true);
        }

        Ball.Instance.SetPosition(m_player.Physics.Position);

        PrepareShooterAndBallPosition();
    }

    public override void Deactivate()
    {
        if (GameManager.HasInstance)
        {
            GameManager.Instance.GameTimePaused = false;
        }

        // Deactivate also clears the forbidden area for the opposing team, and turns ball-out
        // checks back on unless the ball is already in the goal.
        m_params.Team.SetForbiddenArea(null);
        if (TeamManager.HasInstance)
        {
            TeamManager.Instance.GetOpposingTeam(m_params.Team).SetForbiddenArea(null);
        }

        Destroy(m_eventAI);
        m_eventAI = null;

        ActivateControl();

        if (GameGlobals.BallOut != null && !GameGlobals.BallOut.BallIsInGoal)
        {
            GameGlobals.BallOut.TurnChecksOnOff(true, true);
        }

        ResetAnimationOverride();
        HideBall(false);
    }

    public override bool Run()
    {
        if (!TeamManager.HasInstance) return true;

        // force the player to not move
        if (m_player.Physics.Velocity.sqrMagnitude > 0f)
        {
            m_player.Physics.Stop(true);
        }

        // The opponent-controlled team goes through the AI-driven states. The other branch hands
        // the keeper to the player.
        if (m_player.Team == TeamManager.Instance.OpponentControlledTeam)
        {

            switch (m_state)
            {
                case EState.WaitForPositions:
                    if (HasPlayersReachedPositions(false))
                    {
                        PrepareShooterAndBallPosition();
                        AttachAndSetupAI();

                        TimeHandler.UsePlayerMaxSpeed = false;
                        // Time goes back to normal speed once the players are in position.
                        GameGlobals.ResetTimeScale();
                        m_state = EState.WaitForShooter;
                    }
                    break;

                case EState.WaitForShooter:
                    if (!m_eventAI.Run())
                    {
                        OnShooterInPosition();
                    }
                    break;

                case EState.WaitForPlayer:
                    if (!OnWaitForDecision())
                    {
                        OnActivateGameSequence.Invoke();
                        
                        Destroy(m_eventAI);
                        m_eventAI = null;
                        // After the AI acts, the sequence waits until the ball is no longer held
                        // before finishing.
                        m_state = EState.WaitForBall;
                    }
                    break;

                case EState.WaitForBall:
                    if (Ball.Instance.PlayerInPossession == null && Ball.Instance.PlayerInPossession != m_player)
                    {
                        // ball is released and not picked up by player?
                        m_state = EState.Done;
                    }
                    break;

                default:
                    break;
            }

        }
        else
        {
            if (!m_hasRequestedAction)
            {
                // Latches true on the first frame the player's action state is no longer Normal,
                // and re-places the ball on the keeper then.
                m_hasRequestedAction = m_player.ActionState != Player.EPlayerAction.Normal;
                if (m_hasRequestedAction)
                {
                    PrepareShooterAndBallPosition();
                }
            }

            switch (m_state)
            {
                case EState.WaitForPositions:
                    PrepareShooterAndBallPosition();
                    // The player branch skips positioning and the shooter step and goes straight
                    // to handing over control.
                    m_state = EState.WaitForPlayer;
                    break;

                case EState.WaitForPlayer:
                    PlayerController.Instance.enabled = true;
                    PlayerController.Instance.AssignControlledPlayer(m_player);

                    // Possession, control and the team's offense flag are set in a single frame,
                    // then the branch waits in WaitForBall.
                    Ball.Instance.AssignPlayerInPossession(m_player);
                    Ball.Instance.SetPosition(m_player.Physics.Position);
                    m_player.Team.SetIsOffense(true);

                    GameGlobals.ResetTimeScale();
                    TimeHandler.UsePlayerMaxSpeed = false;

                    m_state = EState.WaitForBall;
                    break;

                case EState.WaitForBall:

                    // If the override didn't apply during Activate, because the keeper was diving
                    // or jumping, it is retried here until it succeeds. The timer doesn't run on
                    // those frames.
                    if (m_uiGoalKeeper != null && !m_uiGoalKeeper.IsDiving && !m_uiGoalKeeper.IsJumping && !m_animationsOverridden)
                    {
                        if (OverrideAnimations())
                        {
                            HideBall(true);
                        }
                    }
                    else if (m_uiGoalKeeper == null || (!m_uiGoalKeeper.IsDiving && !m_uiGoalKeeper.IsJumping))
                    {
                        if (Ball.Instance.PlayerInPossession != m_player)
                        {
                            // Losing the ball, by a throw, kick or any other release, ends the
                            // sequence.
                            m_state = EState.Done;
                        }
                        else
                        {
                            if (m_forceActionTimer < 0f)
                            {
                                // With a GKForceActionTime of 3 seconds at 60 frames per second,
                                // the kick is forced after about 180 frames held while standing.
                                Ball.Instance.GoalKick(m_player); 
                                m_state = EState.Done;
                            }
                            else if (Ball.Instance.PlayerInPossession == m_player)
                            {
                                m_forceActionTimer = m_forceActionTimer - Time.deltaTime;
                            }
                        }
                    }
                    

                    break;

                default:
                    break;
            }
        }

        return m_state != EState.Done;
    }


    /// <summary>
    /// Always returns true. The incoming direction is replaced by the direction toward the ball, or
    /// by the direction toward the pitch centre while holding.
    /// </summary>
    private bool OnOverridePlayerAnimation(UIPlayer.EDirection direction, UIPlayer player, out UIPlayer.EAnimation animation)
    {
        if (Ball.HasInstance)
        {
            Vector2 dir = (Ball.Instance.Position - m_player.Physics.CollisionPoint).normalized;
            direction = UIPlayer.GetDirection(dir);
        }


        // The keeper counts as running when its speed exceeds the UIGoalKeeper RunSpeed.
        bool isRunning = m_player.Physics.Velocity.magnitude > m_uiGoalKeeper.RunSpeed;

        // The hold pose, with the ball hidden, is used only while the keeper stands holding the
        // ball and GoalKeeperAI.GotPass is false. Otherwise it runs or idles with the ball shown.
        if (!isRunning &&
            Ball.Instance.PlayerInPossession == m_player &&
            !m_player.PlayerAI.GoalKeeperAI.GotPass)
        {
            Vector2 dir = (GameGlobals.Pitch.CenterPoint - m_player.Physics.CollisionPoint).normalized;
            direction = UIPlayer.GetDirection(dir);

            animation = UIPlayer.GetAnimation(UIPlayer.EAnimationGroup.Hold, direction);

            if (!m_ballIsHidden)
            {
                HideBall(true);
            }
        }
        else
        {
            animation = UIPlayer.GetAnimation(isRunning ? UIPlayer.EAnimationGroup.Run : UIPlayer.EAnimationGroup.Idle, direction);
            if (m_ballIsHidden)
            {
                HideBall(false);
            }
        }
        return true;
    }

    private void HideBall(bool hide)
    {
        Ball.Instance.SetActiveChildren(!hide);
        // The flag lets the animation callback toggle the ball's children only when visibility
        // actually changes.
        m_ballIsHidden = hide;
    }

    private bool OverrideAnimations()
    {
        // Applies at most once per activation, and only to a standing keeper. It returns whether
        // the handler was attached, and ResetAnimationOverride detaches it again.
        if ( m_uiGoalKeeper != null && !m_uiGoalKeeper.IsDiving && !m_uiGoalKeeper.IsJumping && !m_animationsOverridden )
        {
            m_uiGoalKeeper.StopOverrideAnimations();
            m_uiPlayer.EventAnimationOverride += OnOverridePlayerAnimation;
            m_animationsOverridden = true;
            return true;
        }

        return false;
    }

    private void ResetAnimationOverride()
    {
        if ( m_animationsOverridden )
        {
            m_uiPlayer.EventAnimationOverride -= OnOverridePlayerAnimation;
            m_animationsOverridden = false;
        }
    }

    private Vector2 CalculateBallPosition(Vector2 relativePosition)
    {
        // Shifts y by three ball radii: upward for a left-side player and downward otherwise. With
        // a radius of 0.2, that is 0.6.
        return new Vector2(relativePosition.x, m_player.IsOnLeftSide ? 
            relativePosition.y + Ball.Instance.Radius * 3f : relativePosition.y - Ball.Instance.Radius * 3f);
    }

    private Vector2 CalculateGoalKeeperPosition(Vector2 relativePosition)
    {
        // The mirror of CalculateBallPosition: three ball radii the other way in y.
        return new Vector2(relativePosition.x, m_player.IsOnLeftSide ? 
            relativePosition.y - Ball.Instance.Radius * 3f : relativePosition.y + Ball.Instance.Radius * 3f);
    }

    private void PrepareShooterAndBallPosition()
    {
        Ball.Instance.SetPosition(m_player.Physics.Position);
    }

    private void AttachAndSetupAI()
    {
        m_eventAI = m_player.gameObject.AddComponent<GKPossessionAI>();
        m_eventAI.WaitTime = m_aiGoalKeeperWaitTime;

        // The AI's target is the keeper's current collision point, so the shooter step needs
        // little or no movement.
        m_eventAI.Setup(m_player, m_player.Physics.CollisionPoint);
    }

    protected virtual void OnShooterInPosition()
    {
        if (Ball.Instance.PlayerInPossession != m_player)
        {
            // Takes the ball if the keeper doesn't already hold it, then faces the pitch centre.
            Ball.Instance.TrySnatchBall(m_player);
        }

        m_player.Physics.UpdateFacingDirection(GameGlobals.Pitch.CenterPoint);

        m_state = EState.WaitForPlayer;
    }

    protected virtual bool OnWaitForDecision()
    {
        return m_eventAI.WaitForAction();
    }

    private bool BallHasLeftBox()
    {
        // True when the ball's position lies outside the PenaltyArea rect.
        return !m_params.PenaltyArea.Contains(Ball.Instance.Position);
    }

}
