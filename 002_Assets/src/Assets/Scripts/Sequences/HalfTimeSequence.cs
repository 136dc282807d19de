/*
 * Plays the half-time break. Players walk off into two lines beside the pitch, the tactics screen
 * can be used, and then the teams switch sides and walk back to their kick-off positions. Activate
 * starts ActivateRoutine, which after a short camera and scoreboard lead-in gives every field
 * player a temporary StepwiseRunAI in place of its PlayerAI. Run polls those AIs each frame
 * through HavePlayersFinishedPath. When the walk-out is done, ReadyForNextHalfRoutine waits for
 * the tactics screen to close, and PreparePitchEntry sets up the walk-in. A tap speeds up time
 * until Deactivate restores normal speed and the players' own AIs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HalfTimeSequence : Sequence
{
    private float m_sequenceTimer;
    private EHalfTimeState m_state;
    private CameraFollowTarget m_cameraFollowScript;
    private List<StepwiseRunAI> m_tempAIs;
    private Player m_kickOffPlayer;
    private Player m_kickOffSupportPlayer;
    private bool m_hasShownAds;
    /// <summary>
    /// Counts down from m_runOutDelay during the walk-out; the walk-out cannot end before it
    /// reaches zero.
    /// </summary>
    private float m_runDelay;
    public float m_playerSpacing = 2.0f;
    public float m_teamSpacing = 2.0f;
    /// <summary>
    /// Sets how far beyond the pitch's minimum x the waiting lines begin.
    /// </summary>
    public float m_pitchXMinOffset = 10.0f;
    public int m_minMatchesPlayedForAds = 6;
    public float m_fastForwardSpeed = 2.0f;
    public float m_runOutDelay = 2.0f;

    public enum EHalfTimeState
    {
        WaitForWalkOut,
        WalkOutAgain,
        WaitForTeamToEnter,
        WaitForWalkIn,
        Done,
        ShowAdvertisement
    }

    public EHalfTimeState State { get { return m_state; } }

    public override void Activate(bool wasReactivated, SequenceParams sequenceParams)
    {

        m_cameraFollowScript = Camera.main.GetComponent<CameraFollowTarget>();
        Ball.Instance.ReleaseBall();
        GameGlobals.BallOut.TurnChecksOnOff(false);
        m_runDelay = m_runOutDelay;
        DeactivateControl();
        StartCoroutine(ActivateRoutine());
        m_state = EHalfTimeState.WaitForWalkOut;
        GameManager.Instance.GameTimePaused = true;
        MainGUI.Instance.ShowOrHideTimeAndControlledPlayer(false);
        InputWrapper.EventTap += OnSimpleTap;
    }

    private IEnumerator ActivateRoutine()
    {
        if (Camera.main != null)
        {
            if (!m_cameraFollowScript)
            {
                m_cameraFollowScript = Camera.main.GetComponent<CameraFollowTarget>();
            }

            if (m_cameraFollowScript)
            {
                m_cameraFollowScript.SetStateToArenaView(false);
            }
        }

        // WaitForSeconds counts scaled time, so a fast-forward tap also shortens these waits.
        yield return new WaitForSeconds(0.5f);

        MainGUI.Instance.ShowOrHideScoreBoardObject(true, false);
        MainGUI.Instance.DisableIndicators();

        yield return new WaitForSeconds(1.0f);

        // Until this runs, m_tempAIs is null and HavePlayersFinishedPath keeps returning false.
        SetupTempAIs();
    }

    /// <summary>
    /// Gives each field player a two-waypoint path. The first waypoint is its team's gathering
    /// point on the pitch edge at minimum x, at centre y minus m_teamSpacing for the away team and
    /// plus it for the home team. The second is its place in a line off the pitch at xMin -
    /// m_pitchXMinOffset - m_playerSpacing × n. With xMin -50 and the defaults, the third player (n
    /// = 2) waits at x -64. Each player's PlayerAI is disabled while the run AI drives it.
    /// </summary>
    private void SetupTempAIs()
    {
        Pitch pitch = GameGlobals.Pitch;
        float pitchMinX = pitch.Bounds.xMin - m_pitchXMinOffset;
        Vector2 teamPosition = new Vector2(pitch.Bounds.xMin, pitch.Bounds.center.y);
        Vector2 playerPosition = Vector2.zero;
        Vector2[] waypoints = new Vector2[2];
        teamPosition.y = pitch.Bounds.center.y - m_teamSpacing;
        waypoints[0] = teamPosition;
        Team leftTeam = TeamManager.Instance.AwayTeam;
        Team rightTeam = TeamManager.Instance.HomeTeam;
        Player firstAway = leftTeam.FindClosestPlayer(GameGlobals.Pitch.CenterPoint, false, null, true);
        Player secondAway = leftTeam.FindClosestPlayer(GameGlobals.Pitch.CenterPoint, false, firstAway, true);

        int cnt = 0;
        m_tempAIs = new List<StepwiseRunAI>();
        foreach (Player other in leftTeam.AllFieldPlayers)
        {
            other.GetComponent<PlayerAI>().enabled = false;
            playerPosition = new Vector2(pitchMinX - (m_playerSpacing * cnt), pitch.Bounds.center.y - m_teamSpacing);
            waypoints[1] = playerPosition;
            StepwiseRunAI stepwiseRunAI = other.gameObject.AddComponent<StepwiseRunAI>();
            stepwiseRunAI.Setup(other, waypoints, false, false, false);
            m_tempAIs.Add(stepwiseRunAI);
            cnt++;
        }

        cnt = 0;
        teamPosition.y = pitch.Bounds.center.y + m_teamSpacing;
        waypoints[0] = teamPosition;
        foreach (Player other in rightTeam.AllFieldPlayers)
        {
            other.GetComponent<PlayerAI>().enabled = false;
            playerPosition = new Vector2(pitchMinX - (m_playerSpacing * cnt), pitch.Bounds.center.y + m_teamSpacing);
            waypoints[1] = playerPosition;
            StepwiseRunAI stepwiseRunAI = other.gameObject.AddComponent<StepwiseRunAI>();
            stepwiseRunAI.Setup(other, waypoints, false, false, false);
            m_tempAIs.Add(stepwiseRunAI);
            cnt++;
        }
    }

    public override void Deactivate()
    {
        InputWrapper.EventTap -= OnSimpleTap;
        if (m_cameraFollowScript != null)
        {
            m_cameraFollowScript.TargetTransform = null;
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

        if (MainGUI.HasInstance)
        {
            MainGUI.Instance.ShowOrHideScoreBoardObject(false, false);
        }

        // If m_tempAIs is still null, for instance when the sequence ends before SetupTempAIs ran,
        // the foreach throws. The exception is only logged, so the rest of Deactivate still runs.
        try
        {
            foreach (StepwiseRunAI stepRun in m_tempAIs)
            {
                stepRun.gameObject.GetComponent<PlayerAI>().enabled = true;
                Destroy(stepRun);
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Got rare half time crash! Error: " + e.ToString());
        }

        // Undoes any fast-forward set by OnSimpleTap.
        TimeHandler.SetTimeScale(1, false);
        m_tempAIs = null;
    }

    public override bool Run()
    {
        if (!TeamManager.HasInstance)
        {
            return true;
        }

        m_sequenceTimer += Time.deltaTime;
        if (m_state == EHalfTimeState.WaitForWalkOut)
        {
            // The kick-off player exists only after PreparePitchEntry; while it stands still it
            // keeps turning toward its support player.
            if (m_kickOffPlayer != null && m_kickOffPlayer.Physics != null)
            {
                if (m_kickOffPlayer.Physics.Velocity.sqrMagnitude == 0)
                {
                    m_kickOffPlayer.Physics.UpdateFacingDirection(m_kickOffSupportPlayer.Physics.Position);
                }
             }
            // Delay so that characters have started running, thus set forbidden areas.
            m_runDelay -= Time.deltaTime;
            // Because of short-circuiting, HavePlayersFinishedPath, and with it every
            // StepwiseRunAI.Run call, is reached only once the delay is used up.
            if (m_runDelay <= 0 && HavePlayersFinishedPath())
            {
                // In the ShowAdvertisement state Run does nothing; ReadyForNextHalfRoutine later
                // moves the state on to WalkOutAgain.
                m_state = EHalfTimeState.ShowAdvertisement;
                ShowAdvertisement();
            }
        }
        else if (m_state == EHalfTimeState.WalkOutAgain)
        {
            if (m_kickOffPlayer != null && m_kickOffPlayer.Physics != null)
            {
                if (m_kickOffPlayer.Physics.Velocity.sqrMagnitude == 0)
                {
                    m_kickOffPlayer.Physics.UpdateFacingDirection(m_kickOffSupportPlayer.Physics.Position);
                }
            }

            // Finishing needs both the walk-in paths to be done and the team positions set in
            // PreparePitchEntry to be reached; until then Run keeps returning true.
            if (HavePlayersFinishedPath())
            {
                m_cameraFollowScript.TargetTransform = null;
                if (HasPlayersReachedPositions(true))
                {
                    if (m_cameraFollowScript != null)
                    {
                        m_cameraFollowScript.SetStateToNormalView();
                    }

                    m_state = EHalfTimeState.Done;
                }
            }
        }

        return m_state != EHalfTimeState.Done;
    }

    /// <summary>
    /// Only starts ReadyForNextHalfRoutine; nothing else happens in this step.
    /// </summary>
    private void ShowAdvertisement()
    {
        StartCoroutine(ReadyForNextHalfRoutine());
    }

    private IEnumerator ReadyForNextHalfRoutine()
    {
        MainGUI.Instance.HideTacticsButton();
        // Checks once per frame until the tactics screen is no longer active.
        while (TacticsScreenMenu.IsActive)
        {
            yield return new WaitForEndOfFrame();
        }

        m_state = EHalfTimeState.WalkOutAgain;
        PreparePitchEntry();
    }

    private void PreparePitchEntry()
    {
        Ball.Instance.SetPosition(GameGlobals.Pitch.CenterPoint, true);
        // Sides are switched first, so the teams fetched below already reflect their second-half
        // sides.
        TeamManager.Instance.SwitchSides();
        m_cameraFollowScript.TargetTransform = null;
        Vector2 teamPosition = new Vector2(GameGlobals.Pitch.Bounds.xMin, GameGlobals.Pitch.Bounds.center.y);
        Vector2[] waypoints = new Vector2[1];
        Team leftTeam = TeamManager.Instance.GetTeam(true);
        Team rightTeam = TeamManager.Instance.GetTeam(false);
        // Each team is kept out of the opposite half while it takes up its positions.
        leftTeam.SetForbiddenArea(GameGlobals.Pitch.RightTeamHalf);
        rightTeam.SetForbiddenArea(GameGlobals.Pitch.LeftTeamHalf);
        leftTeam.GetComponent<TeamAI>().UpdatePlayersDesiredPosition(Ball.Instance.BallCell);
        rightTeam.GetComponent<TeamAI>().UpdatePlayersDesiredPosition(Ball.Instance.BallCell);
        // The left team's closest and second-closest players to the centre take the kick-off. The
        // kicker stands one unit left of centre and faces kickOffFace, a point 3 units right of
        // centre and 2 units toward the support player's side. The support player runs to that
        // point. Both lose their forbidden area so they can enter the centre circle.
        m_kickOffPlayer = leftTeam.FindClosestPlayer(GameGlobals.Pitch.CenterPoint, false, null, true);
        m_kickOffSupportPlayer = leftTeam.FindClosestPlayer(GameGlobals.Pitch.CenterPoint, false, m_kickOffPlayer, true);
        Vector2 kickOffFace = GameGlobals.Pitch.CenterPoint + new Vector2(3f, m_kickOffSupportPlayer.IsOnLeftSide ? -2 : 2);
        m_kickOffPlayer.Physics.SetForbiddenArea(null);
        m_kickOffPlayer.Physics.SetDesiredPosition(GameGlobals.Pitch.CenterPoint - new Vector2(1f, 0), false);
        m_kickOffPlayer.Physics.UpdateFacingDirection(kickOffFace);
        m_kickOffSupportPlayer.Physics.SetForbiddenArea(null);
        m_kickOffSupportPlayer.Physics.SetDesiredPosition(kickOffFace, false);

        // Move the right team players if they are to close to the center circle.
        Vector2 direction = Vector2.zero;
        float distance = 0;
        foreach (Player player in rightTeam.FieldPlayers)
        {
            direction = player.Physics.CurrentDesiredPosition - GameGlobals.Pitch.CenterPoint;
            distance = direction.magnitude;
            // A player whose target lies inside the centre circle is pushed out to its edge. If
            // that spot is within one bounding-box width of the nearest teammate's target, it
            // moves two widths further. With radius 9 and a target 6 away, it moves 3 outward to
            // 9, or on to 11 with a width of 1 and a crowded neighbour.
            if (distance < GameGlobals.Pitch.CenterPointRadius)
            {
                Vector2 newPosition = player.Physics.CurrentDesiredPosition + (direction.normalized * (GameGlobals.Pitch.CenterPointRadius - distance));
                Player closest = rightTeam.FindClosestPlayer(newPosition, false, player, true);
                if ((newPosition - closest.Physics.CurrentDesiredPosition).magnitude < player.Physics.m_boundingBoxWidth)
                {
                    newPosition += direction.normalized * (player.Physics.m_boundingBoxWidth * 2.0f);
                }

                player.Physics.SetDesiredPosition(newPosition, false);
            }
        }

        // New run AIs are created for the walk-in; the loop below replaces their off-pitch
        // waypoints with one waypoint at the team's gathering point on the pitch edge.
        SetupTempAIs();

        foreach (StepwiseRunAI stepRun in m_tempAIs)
        {
            if (stepRun.Player.IsOnLeftSide)
            {
                teamPosition.y = GameGlobals.Pitch.Bounds.center.y - m_teamSpacing;
            }
            else
            {
                teamPosition.y = GameGlobals.Pitch.Bounds.center.y + m_teamSpacing;
            }

            waypoints[0] = teamPosition;

            // Goalkeepers among the field players get their own goal area's centre as desired
            // position.
            if (stepRun.Player.IsGoalKeeper)
            {
                stepRun.Player.Physics.SetDesiredPosition(stepRun.Player.IsOnLeftSide ? 
                    GameGlobals.Pitch.LeftGoal.GoalArea.center : GameGlobals.Pitch.RightGoal.GoalArea.center, false);
            }

            stepRun.SetNewPath(waypoints, true);
        }
    }

    /// <summary>
    /// Calls Run on every temporary AI without stopping early, so all of them advance on each call.
    /// Returns true only when none is still running, which an empty list also satisfies, and false
    /// before SetupTempAIs has run.
    /// </summary>
    private bool HavePlayersFinishedPath()
    {
        if (m_tempAIs == null)
        {
            return false;
        }

        bool haveFinished = true;
        foreach (StepwiseRunAI stepRun in m_tempAIs)
        {
            if (stepRun.Run())
            {
                haveFinished = false;
            }
        }

        return haveFinished;
    }

    private void OnSimpleTap(Gesture gesture)
    {
        if (Pause.IsGamePaused())
        {
            return;
        }

        // Multiplies the inherited TimeWarp by m_fastForwardSpeed, 2 by default, to fast-forward
        // the break.
        TimeHandler.SetTimeScale(TimeWarp * m_fastForwardSpeed, false);
    }
}
