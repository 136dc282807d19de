/*
 * Runs a kick-off. It picks the kicking team, places the ball on the centre spot, moves everyone
 * to kick-off positions, then lets a KickOffAI and a TemporaryPlayerAI carry out the kick. Run
 * advances through WaitForPositions, WaitForShooter, WaitForPlayer and Done, calling the virtual
 * hooks OnPositionsReached, OnShooterInPosition and OnWaitForDecision at the transitions. Activate
 * switches off control and pauses game time. Deactivate destroys both temporary AIs, clears
 * forbidden areas, re-enables the controller and collision checks, restarts the clock and starts a
 * coroutine that cancels an early first-time hold pass.
 */
using UnityEngine;
using System.Collections;
using System;
using Velverix.Utilities;

public class KickOffSequence : Sequence
{
    private enum EState
    {
        WaitForPositions,
        WaitForShooter,
        WaitForPlayer,
        Done,
    }

    /// <summary>
    /// Raised from OnShooterInPosition after the kicker has tried to take the ball. A null value
    /// means nothing is listening.
    /// </summary>
    public static Action OnPlayerInPosition = null;

    private Team m_team;

    /// <summary>
    /// Activate overwrites this with WaitForPositions.
    /// </summary>
    private EState m_state = EState.WaitForShooter;

    private Player m_player;
    private Player m_supportPlayer;

    /// <summary>
    /// Both are created in SetupKickoffPlayers. They stay null until positions are reached and are
    /// set back to null in Deactivate.
    /// </summary>
    private KickOffAI m_eventAI;
    private TemporaryPlayerAI m_supportAI;

    private CameraFollowTarget m_cameraFollowScript = null;

    /// <summary>
    /// Seconds WaitForShooter holds before stepping the two AIs. Set to 1 in Activate.
    /// </summary>
    private float m_wait;
    /// <summary>
    /// Replaced by the pitch's centre radius in Activate, before SetupForbiddenAreas reads it.
    /// </summary>
    private float m_centerRingradius = 9.0f;
    /// <summary>
    /// Invoked on Start
    /// </summary>
    public override void Activate(bool wasReactivated, SequenceParams sequenceParams)
    {
        Ball ball = Ball.Instance;
        m_isRegularSequence = false;
        m_cameraFollowScript = Camera.main.GetComponent<CameraFollowTarget>();

        GameManager gameManager = null;
        if( GameManager.HasInstance )
            gameManager = GameManager.Instance;

        TeamAndPositionParams tapParams;
        // At game time zero, the team from GetTeam(true) kicks off. Otherwise the kick-off goes to
        // the team on the opposite side from the latest goal scorer.
        if ( gameManager != null && gameManager.GameTimeSeconds == 0.0f )
        {
            tapParams = new TeamAndPositionParams(TeamManager.Instance.GetTeam(true), GameGlobals.Pitch.CenterPoint);
        }
        else
        {
            tapParams = new TeamAndPositionParams(TeamManager.Instance.GetTeam(!GameManager.Instance.GetLatestGoalScorer().IsLeftSide), GameGlobals.Pitch.CenterPoint);
        }

        m_team = tapParams.Team;
        m_centerRingradius = GameGlobals.Pitch.CenterPointRadius;

        ball.ReleaseBall();
        ball.SetPosition(tapParams.Position);

        var homeTeam = TeamManager.Instance.GetTeam(true);
        var awayTeam = TeamManager.Instance.GetTeam(false);

        homeTeam.SetReceiver(null);
        awayTeam.SetReceiver(null);

        // Desired positions are recomputed from the newly placed ball. This happens before the
        // kicker and support are picked and before opponents are pushed out of the centre ring.
        homeTeam.GetComponent<TeamAI>().UpdatePlayersDesiredPosition(Ball.Instance.BallCell);
        awayTeam.GetComponent<TeamAI>().UpdatePlayersDesiredPosition(Ball.Instance.BallCell);


        // These are the nearest and next-nearest players of the kicking team to the ball. The
        // second lookup passes the first in.
        m_player = m_team.FindClosestPlayer(ball.Position, false, null, false);
        m_supportPlayer = m_team.FindClosestPlayer(ball.Position, false, m_player, false);

        SetupForbiddenAreas(homeTeam, awayTeam);

        // set positions
        Vector2 offen = GameGlobals.Pitch.CenterPoint + new Vector2(3.0f, m_supportPlayer.IsOnLeftSide ? -2 : 2);
        // The kicker waits 1 unit left of centre, facing the support spot: 3 right of centre, and
        // 2 down if the support player is on the left side, else 2 up. Both players are freed from
        // their forbidden areas.
        m_player.Physics.SetForbiddenArea(null);
        m_player.Physics.SetDesiredPosition(GameGlobals.Pitch.CenterPoint - new Vector2(1.0f, 0.0f));
        m_player.Physics.UpdateFacingDirection(offen);

        m_supportPlayer.Physics.SetForbiddenArea(null);
        m_supportPlayer.Physics.SetDesiredPosition(offen);

        m_state = EState.WaitForPositions;

        DeactivateControl();

        GameManager.Instance.GameTimePaused = true;

        if (MainGUI.HasInstance)
            MainGUI.Instance.ShowOrHideTimeAndControlledPlayer(true);
        
        m_cameraFollowScript.SetStateToNormalView();
		// Capped here and lifted again to float.MaxValue in Deactivate.
		m_cameraFollowScript.SpeedScaleMax = 2.0f;
        m_wait = 1.0f;
    }

    /// <summary>
    /// Invoked on destroy.
    /// </summary>
    public override void Deactivate()
    {
        Destroy(m_eventAI);
        m_eventAI = null;

        Destroy(m_supportAI);
        m_supportAI = null;

        if (TeamManager.HasInstance)
        {
            var homeTeam = TeamManager.Instance.GetTeam(true);
            var awayTeam = TeamManager.Instance.GetTeam(false);

            homeTeam.SetForbiddenArea(null);
            awayTeam.SetForbiddenArea(null);

            // Forbidden areas are cleared before the recompute, so the team AIs can use the whole
            // pitch again.
            homeTeam.GetComponent<TeamAI>().UpdatePlayersDesiredPosition(Ball.Instance.BallCell);
            awayTeam.GetComponent<TeamAI>().UpdatePlayersDesiredPosition(Ball.Instance.BallCell);
        }

        if (PlayerController.HasInstance)
        {
            PlayerController.Instance.enabled = true;
            // Started through Coroutiner rather than StartCoroutine on this component.
            Coroutiner.StartRoutine(BlockFirstTimePassRoutine());
        }

        if (CollisionChecker.HasInstance)
		{
			CollisionChecker.Instance.enabled = true;
		}

        if( GameGlobals.BallOut != null )
		    GameGlobals.BallOut.TurnChecksOnOff(true, true);

        if (GameManager.HasInstance)
            GameManager.Instance.GameTimePaused = false;

		m_cameraFollowScript.SpeedScaleMax = float.MaxValue;
    }
    
    IEnumerator BlockFirstTimePassRoutine()
    {
        Ball ball = Ball.Instance;

        // Checks once per frame while the ball is loose. The first FirstTimeHoldPass queued in
        // that time is cleared and the loop stops. The loop also ends as soon as the ball is no
        // longer loose.
        while( ball.IsLoose == true )
        {
            if( PlayerController.Instance.LastFutureSpecialAction == PlayerController.EActionType.FirstTimeHoldPass )
            {
                PlayerController.Instance.ClearSpecialAction(true);
                break;
            }
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Called with the home and away teams. Each is barred from the other's half, then opponents of
    /// the kicking team whose desired spot lies inside the centre ring are pushed radially onto its
    /// edge. For example, with radius 9 a spot 6 from centre moves 3 further out.
    /// </summary>
    void SetupForbiddenAreas(Team leftTeam, Team rightTeam)
    {
        leftTeam.SetForbiddenArea(GameGlobals.Pitch.RightTeamHalf);
        rightTeam.SetForbiddenArea(GameGlobals.Pitch.LeftTeamHalf);

        Vector2 targetDir = Vector2.zero;
        float distFromTargetFromCenter = 0.0f;
        foreach (Player player in m_team.IsLeftSide ? rightTeam.FieldPlayers : leftTeam.FieldPlayers)
        {
            targetDir = player.Physics.CurrentDesiredPosition - GameGlobals.Pitch.CenterPoint;
            distFromTargetFromCenter = targetDir.magnitude;
            if (distFromTargetFromCenter < m_centerRingradius)
            {
                Vector2 pointOutSide = player.Physics.CurrentDesiredPosition + (targetDir.normalized * (m_centerRingradius - distFromTargetFromCenter));

                Player closest = m_team.IsLeftSide ? rightTeam.FindClosestPlayer(pointOutSide, false, player, true) : leftTeam.FindClosestPlayer(pointOutSide, false, null, true);
                
                // If the nearest player's spot is within one bounding-box width of the new point,
                // the point moves out by two more widths.
                if ((pointOutSide - closest.Physics.CurrentDesiredPosition).magnitude < player.Physics.m_boundingBoxWidth)
                {
                    pointOutSide += (targetDir.normalized * (player.Physics.m_boundingBoxWidth * 2.0f));
                }

                player.Physics.SetDesiredPosition(pointOutSide);
            }
        }
    }

    /// <summary>
    /// Invoked on Update()
    /// Should return true if we are not done, and false if we are done
    /// </summary>
    public override bool Run()
    {
        if (!TeamManager.HasInstance)
        {
            return true;
        }

        if (m_state == EState.WaitForPositions)
        {
            // Exactly zero velocity means the kicker has stopped, so it turns to face the support
            // player.
            if (m_player.Physics.Velocity.sqrMagnitude == 0.0f)
            {
                m_player.Physics.UpdateFacingDirection(m_supportPlayer.Physics.Position);
            }

            // Positions count only once the camera has also stopped zooming and arrived. Without a
            // camera script, that wait is skipped.
            if (HasPlayersReachedPositions(false))
            {           
                if ( m_cameraFollowScript != null )
                {
                    if ( m_cameraFollowScript.IsZooming == false && m_cameraFollowScript.IsAtTargetPosition )
                    {
                        OnPositionsReached();
                    }
                }
                else
                {
                    OnPositionsReached();
                }
            }
        }
        else if (m_state == EState.WaitForShooter)
        {
            m_wait -= Time.deltaTime;
            // The single & makes both AIs step on every frame once the wait is over; with && the
            // support AI would not be stepped while the kicker's AI keeps running. Neither AI is
            // stepped during the first second.
            if (m_wait <= 0.0f && (m_eventAI.Run() == false & m_supportAI.Run() == false))
            {
                OnShooterInPosition();
            }
        }
        else if (m_state == EState.WaitForPlayer)
        {
            // When the kicker's AI stops waiting, the game sequence is reactivated, the kicker's
            // AI is destroyed and the time scale returns to 1.
            if (!OnWaitForDecision())
            {
                OnActivateGameSequence.Invoke(); 

                Destroy(m_eventAI);
                m_eventAI = null;

                TimeHandler.SetTimeScale(1.0f, false);
                m_state = EState.Done;
            }
        }

        return (m_state != EState.Done);
    }

    virtual protected void OnPositionsReached()
    {
        // The kick-off AIs are set up before the simulation is paused and the state advances.
        SetupKickoffPlayers();
        OnDeactivateGameSequence.Invoke(); // pause simulation
        m_state = EState.WaitForShooter;
        MainGUI.Instance.DisableIndicators();
    }

    void SetupKickoffPlayers()
    {   
        // The support destination is recomputed from the ball: 3 right, and 2 down or up depending
        // on the support player's side.
        Vector2 supportindDestination = Ball.Instance.Position + new Vector2(3.0f, m_supportPlayer.IsOnLeftSide ? -2 : 2);
        m_supportAI = m_supportPlayer.gameObject.AddComponent<TemporaryPlayerAI>();
        m_supportAI.Setup(m_supportPlayer, supportindDestination);
       
        m_supportPlayer.Physics.SetForbiddenArea(null);
        m_supportPlayer.Physics.SetDesiredPosition(supportindDestination);
        
        m_eventAI = m_player.gameObject.AddComponent<KickOffAI>();
        
        // The kicker's AI targets a point 0.25 left of centre. Possession is handed to the kicker
        // at the end of this method.
        m_eventAI.Setup(m_player, GameGlobals.Pitch.CenterPoint - new Vector2(0.25f, 0.0f));
        m_eventAI.SupportPlayer = m_supportPlayer;

        m_player.Physics.UpdateFacingDirection(supportindDestination);

        Ball.Instance.AssignPlayerInPossession(m_player);
    }

    virtual protected void OnShooterInPosition()
    {
		Ball.Instance.TrySnatchBall(m_player);

        m_state = EState.WaitForPlayer;

		if (OnPlayerInPosition != null)
			OnPlayerInPosition();

        // In about a quarter of kick-offs, the pass target becomes the nearest teammate in the
        // direction of the team's GoalCenterPos, if one is found. The facing below still uses the
        // original support player.
        if( UnityEngine.Random.Range( 0.0f , 1.0f ) < 0.25f )
        {
            Vector3 direction = (m_player.Team.GoalCenterPos - m_player.Physics.Position).normalized;
            Player closestTeammate = m_player.Team.FindClosestPlayerInDirection(m_player, direction );
            if( closestTeammate != null )
            {
                m_eventAI.SupportPlayer = closestTeammate;
            }
        }

        if (m_supportPlayer != null)
        {
            m_player.Physics.UpdateFacingDirection(m_supportPlayer.Physics.Position);
        }
    }

    /// <summary>
    /// Returns true while the kicker's AI is still waiting for an action. False lets Run finish the
    /// sequence.
    /// </summary>
    virtual protected bool OnWaitForDecision()
    {
        return m_eventAI.WaitForAction();
    }
}
