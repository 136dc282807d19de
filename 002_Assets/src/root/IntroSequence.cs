/*
 * Stages the pre-match walk-on. Both teams are teleported into two queues beyond the left edge of
 * the pitch and led in by temporary StepwiseRunAI components, while the regular player AI, team
 * AIs, controller and collision checks are switched off. Activate builds the queues and kick-off
 * spots, Run advances a timed state machine each frame and steps the temporary AIs, and Deactivate
 * undoes the setup. A tap jumps to WaitForPositions and speeds up time, which Deactivate resets to
 * a scale of 1.
 */
using UnityEngine;
using System.Collections.Generic;
using Velverix.Utilities;

public class IntroSequence : Sequence
{
    /// <summary>
    /// Activate starts at TeamEnter, and Run then moves through WaitForArrival and WaitForPositions
    /// to Done. A tap sets WaitForPositions from any state.
    /// </summary>
    private enum EState
    {
        WaitForArrival,
        TeamEnter,
        WaitForPositions,
        Done,
    }

    /// <summary>
    /// Seconds spent in TeamEnter before Run starts stepping the temporary AIs.
    /// </summary>
    public float m_teamEnterDelay = 2.0f;
    /// <summary>
    /// Seconds spent in WaitForArrival before the intro screen is shown and the state moves on.
    /// </summary>
    public float m_showOverlayDelay = 2.0f;
    /// <summary>
    /// Multiplied by TimeWarp to give the time scale used after a tap.
    /// </summary>
    public float m_fastForwardSpeed = 2.0f;
    /// <summary>
    /// Gap along x between queued players. With 2, the home players stand at x = xMin, xMin - 2,
    /// xMin - 4 and so on.
    /// </summary>
    public float m_playerSpacing = 2.0f;
    public float m_teamSpacing = 2.0f;
    /// <summary>
    /// How far left of the pitch's xMin the queues start.
    /// </summary>
    public float m_pitchXMinOffset = 10.0f;

    /// <summary>
    /// Replaced by TeamEnter in Activate. Run returns false once the state is Done.
    /// </summary>
    private EState m_state = EState.WaitForPositions;

    private CameraFollowTarget m_cameraFollowScript = null;

    private float m_introSequenceTimer = 0.0f;

    /// <summary>
    /// Left edge of the pitch at mid-height. Its x becomes the single waypoint each player walks
    /// to, and y is shifted per team.
    /// </summary>
    private Vector2 m_walkInPoint = Vector2.zero;
    /// <summary>
    /// Holds one entry per field player of both teams, each added to that player's game object. Run
    /// steps them and Deactivate destroys them.
    /// </summary>
    private List<StepwiseRunAI> m_tempAIs = null;

    /// <summary>
    /// The home player nearest the centre spot, who takes the kick-off spot. Run turns this player
    /// towards the support player whenever it stands still.
    /// </summary>
    private Player m_kickOffPlayer;
    private Player m_kickOffSupportPlayer;

    /// <summary>
    /// Invoked on Start
    /// </summary>
    public override void Activate(bool wasReactivated, SequenceParams sequenceParams)
    {
        Ball ball = Ball.Instance;

        m_cameraFollowScript = Camera.main.GetComponent<CameraFollowTarget>();

        Pitch pitch = GameGlobals.Pitch;
        Team homeTeam = TeamManager.Instance.HomeTeam;
        Team awayTeam = TeamManager.Instance.AwayTeam;
 
        m_introSequenceTimer = 0.0f;

        m_tempAIs = new List<StepwiseRunAI>();

        // The ball goes to the centre first because both team AIs compute desired positions from
        // its cell on the next lines.
        ball.SetPosition(GameGlobals.Pitch.CenterPoint, true);

        homeTeam.GetComponent<TeamAI>().UpdatePlayersDesiredPosition(ball.BallCell); 
        awayTeam.GetComponent<TeamAI>().UpdatePlayersDesiredPosition(ball.BallCell);

        // Example: with pitch xMin 0 and offset 10, the first queued player of each team is
        // teleported to x = -10.
        float xMin = pitch.Bounds.xMin - m_pitchXMinOffset;
        m_walkInPoint = new Vector2(pitch.Bounds.xMin, pitch.Bounds.center.y);

        Vector2[] waypoints = new Vector2[1] { m_walkInPoint };

        // Each team is kept out of the other's half. The kick-off pair is freed from this below so
        // both can reach the centre.
        homeTeam.SetForbiddenArea(GameGlobals.Pitch.RightTeamHalf);
        awayTeam.SetForbiddenArea(GameGlobals.Pitch.LeftTeamHalf);

        int count = 0;

        // The home queue walks in m_teamSpacing below the centre line. The same waypoint is later
        // moved above it for the away team.
        waypoints[0].y = pitch.Bounds.center.y - m_teamSpacing;

        m_kickOffPlayer = homeTeam.FindClosestPlayer(GameGlobals.Pitch.CenterPoint, false , null, true);
        // The second lookup passes the kick-off player in, and its result becomes the support
        // player.
        m_kickOffSupportPlayer = homeTeam.FindClosestPlayer(GameGlobals.Pitch.CenterPoint, false, m_kickOffPlayer, true);

        // The support spot is 3 units right of centre, and 2 down if the support player is on the
        // left side, else 2 up. The kicker stands 1 unit left of centre, facing it.
        Vector2 KickOffPlayerNewPosition = GameGlobals.Pitch.CenterPoint + new Vector2(3.0f, m_kickOffSupportPlayer.IsOnLeftSide ? -2 : 2);

        m_kickOffPlayer.Physics.SetForbiddenArea(null);
        m_kickOffPlayer.Physics.SetDesiredPosition(GameGlobals.Pitch.CenterPoint - new Vector2(1.0f, 0.0f));
        m_kickOffPlayer.Physics.UpdateFacingDirection(KickOffPlayerNewPosition);

        m_kickOffSupportPlayer.Physics.SetForbiddenArea(null);
        m_kickOffSupportPlayer.Physics.SetDesiredPosition(KickOffPlayerNewPosition);

        foreach (var player in homeTeam.AllFieldPlayers)
        {
            player.GetComponent<PlayerAI>().enabled = false; // hack: prevent AI from messing with the routine
            player.Physics.Teleport(new Vector2(xMin - m_playerSpacing * count, pitch.Bounds.center.y - m_teamSpacing), true);

            // A goalkeeper's destination is its goal area centre: the left goal for home, the
            // right goal for away.
            if (player.IsGoalKeeper)
            {
                player.Physics.SetDesiredPosition(GameGlobals.Pitch.LeftGoal.GoalArea.center);
            }

            // Each temporary AI gets the one-point path. Players only move when Run steps these
            // AIs.
            StepwiseRunAI tempAI = player.gameObject.AddComponent<StepwiseRunAI>();
            tempAI.Setup(player, waypoints, false, true);
            m_tempAIs.Add(tempAI);
            count++;

        }

        Vector2 targetDir = Vector2.zero;
        float distFromTargetFromCenter = 0.0f;
        // An away player whose desired spot lies inside the centre circle is pushed radially onto
        // its edge. With radius 9 and a spot 5 from centre, it moves 4 further out. A spot exactly
        // on the centre has a zero direction and stays where it is.
        foreach (Player player in awayTeam.FieldPlayers)
        {
            targetDir = player.Physics.CurrentDesiredPosition - GameGlobals.Pitch.CenterPoint;
            distFromTargetFromCenter = targetDir.magnitude;
            if (distFromTargetFromCenter < GameGlobals.Pitch.CenterPointRadius)
            {
                Vector2 pointOutSide = player.Physics.CurrentDesiredPosition + (targetDir.normalized * (GameGlobals.Pitch.CenterPointRadius - distFromTargetFromCenter));

                // If the nearest teammate's spot is closer than one bounding-box width, the point
                // moves out by two more widths.
                var closest = awayTeam.FindClosestPlayer(pointOutSide, false, player, true);
                if ((pointOutSide - closest.Physics.CurrentDesiredPosition).magnitude < player.Physics.m_boundingBoxWidth)
                {
                    pointOutSide += (targetDir.normalized * (player.Physics.m_boundingBoxWidth * 2.0f));
                 }

                player.Physics.SetDesiredPosition(pointOutSide);
            }
        }

        count = 0;
        waypoints[0].y = pitch.Bounds.center.y + m_teamSpacing;

        foreach (var player in awayTeam.AllFieldPlayers)
        {
            player.GetComponent<PlayerAI>().enabled = false; // hack: prevent AI from messing with the routine
            player.Physics.Teleport(new Vector2(xMin - m_playerSpacing * count, pitch.Bounds.center.y + m_teamSpacing), true);

            if (player.IsGoalKeeper)
            {
                player.Physics.SetDesiredPosition(GameGlobals.Pitch.RightGoal.GoalArea.center);
            }

            StepwiseRunAI tempAI = player.gameObject.AddComponent<StepwiseRunAI>();
            tempAI.Setup(player, waypoints, false, true);
            m_tempAIs.Add(tempAI);

            count++;
        }

        m_state = EState.TeamEnter;

        // With the team AIs, controller and collision checks off and game time paused, only the
        // temporary AIs move players until Deactivate.
        TeamManager.Instance.DeactivateTeamAIs();
        PlayerController.Instance.enabled = false;
		CollisionChecker.Instance.enabled = false;

        GameManager.Instance.GameTimePaused = true;

        // Removed again in Deactivate.
        InputWrapper.EventTap += OnSimpleTap;

        if( m_cameraFollowScript != null )
        {
            m_cameraFollowScript.SetStateToArenaView( true );
        }

		if (MainGUI.HasInstance) 
			MainGUI.Instance.ShowOrHideTimeAndControlledPlayer(false);
    }

    /// <summary>
    /// Invoked on Update()
    /// Should return true if we are not done, and false if we are done
    /// </summary>
    public override bool Run()
    {
        // Keeps the sequence alive, doing nothing, while no TeamManager exists.
        if (!TeamManager.HasInstance)
        {
            return true;
        }

        if (m_state == EState.TeamEnter)
        {
            // The temporary AIs are not stepped during TeamEnter, so the queues stand still for
            // m_teamEnterDelay seconds.
            m_introSequenceTimer += Time.deltaTime;
            if (m_introSequenceTimer >= m_teamEnterDelay)
            {
                m_introSequenceTimer = 0.0f;
                m_state = EState.WaitForArrival;


                m_cameraFollowScript.TargetTransform = null;       
            }
        }
        else if (m_state == EState.WaitForArrival)
        {
            foreach (var tempAI in m_tempAIs)
            {
                tempAI.Run();
            }

            m_introSequenceTimer += Time.deltaTime;
            if ( m_introSequenceTimer >= m_showOverlayDelay )
            {
                m_introSequenceTimer = m_teamEnterDelay + m_showOverlayDelay;
                m_state = EState.WaitForPositions;
                MainGUI.Instance.ShowOrHideIntroScreen(true);
            }      

            // Exactly zero velocity means the kicker has stopped. It then turns to face its
            // support partner.
            if (m_kickOffPlayer.Physics.Velocity.sqrMagnitude == 0.0f)
            {
                m_kickOffPlayer.Physics.UpdateFacingDirection(m_kickOffSupportPlayer.Physics.Position);
            }

            if (HasPlayersReachedPositions(true)) // the parameter tells the function we are currently in the intro sequence
            {
                m_cameraFollowScript.TargetTransform = null;    
            }

        }
        else if (m_state == EState.WaitForPositions)
        {
            foreach (var tempAI in m_tempAIs)
            {
                tempAI.Run();
            }

            if (m_kickOffPlayer.Physics.Velocity.sqrMagnitude == 0.0f)
            {
                m_kickOffPlayer.Physics.UpdateFacingDirection(m_kickOffSupportPlayer.Physics.Position);
            }

            // Done makes Run return false, which ends the sequence.
            if (HasPlayersReachedPositions(true)) // the parameter tells the function we are currently in the intro sequence
            {
                m_state = EState.Done;
            }

        }


        return (m_state != EState.Done);
    }

    /// <summary>
    /// Invoked on destroy.
    /// </summary>
    public override void Deactivate()
    {
        InputWrapper.EventTap -= OnSimpleTap;

        m_cameraFollowScript.SetStateToNormalView();

        if (MainGUI.HasInstance)
            MainGUI.Instance.ShowOrHideIntroScreen(false);

        ActivateControl();


        // Each temporary AI sits on a player's game object, so GetComponent finds that player's
        // PlayerAI. It is re-enabled before the temporary AI is destroyed.
        foreach (var tempAI in m_tempAIs)
        {
            tempAI.GetComponent<PlayerAI>().enabled = true;
            Destroy(tempAI);
        }

        // Undoes any fast-forward set by a tap.
        TimeHandler.SetTimeScale(1.0f, false);

        m_tempAIs = null;
    }

    void OnSimpleTap(Gesture gesture)
    {
        // Taps made while the game is paused are ignored.
        if ( Pause.IsGamePaused() )
        {
            return;
        }

        // Skips the remaining timed stages. From here Run only steps the AIs until everyone is in
        // position.
        m_state = EState.WaitForPositions;

        m_cameraFollowScript.TargetTransform = null;

        TimeHandler.SetTimeScale(TimeWarp * m_fastForwardSpeed, false);
    }
}
