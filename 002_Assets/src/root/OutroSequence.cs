/*
 * Plays the end-of-match walk-off. Activate turns off ball-out checks, control and game time. The
 * first Run starts a coroutine that gives every field player of both teams a StepwiseRunAI path,
 * first to the pitch's left edge and then to a queue beyond it, and shows the outro screen and
 * scoreboard after ten seconds. Run then waits m_runOutDelay and steps all temporary AIs each
 * frame until none is still running. A tap speeds up time.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class OutroSequence : Sequence
{
    private enum EState
    {
        WaitForEnd,
		WaitForPositions,
        Done,
    }   

    private EState m_state = EState.WaitForEnd;

    private CameraFollowTarget m_cameraFollowScript = null;

    /// <summary>
    /// Queue gap along x. With xMin 0, offset 10 and spacing 5, the first players of each team stop
    /// at x = -15, -20, -25.
    /// </summary>
    public float m_playerSpacing = 5;
    public float m_teamSpacing = 1;
    public float m_pitchXMinOffset = 10;
    
    /// <summary>
    /// Filled by EndRoutine before its first yield, because StartCoroutine runs a routine up to
    /// that point at once.
    /// </summary>
    List<StepwiseRunAI> m_tempAIs = null;

    /// <summary>
    /// Decremented in place and never reset. HavePlayersFinishedPath isn't called until it reaches
    /// zero, so the players stand still until then.
    /// </summary>
    public float m_runOutDelay = 2.0f;
    public float m_fastForwardSpeed = 2.0f;

    /// <summary>
    /// Invoked on Start
    /// </summary>
    public override void Activate(bool wasReactivated, SequenceParams sequenceParams)
    {
        Ball ball = Ball.Instance;

        ball.ReleaseBall();

        GameGlobals.BallOut.TurnChecksOnOff(false, true);

        DeactivateControl();
        m_state = EState.WaitForEnd;

        GameManager.Instance.GameTimePaused = true;

        // Unsubscribed in Deactivate.
        InputWrapper.EventTap += OnSimpleTap;
    }

    void DoEndStuff()
    {
        m_state = EState.WaitForPositions;
        MainGUI.Instance.ShowOrHideTimeAndControlledPlayer(false);
        MainGUI.Instance.DisableIndicators();
		
        if( m_cameraFollowScript == null )
		{
			m_cameraFollowScript = Camera.main.GetComponent<CameraFollowTarget>();
		}

		StartCoroutine(EndRoutine());


    }

    IEnumerator EndRoutine()
    {
        m_cameraFollowScript.SetStateToArenaView(false);

        Pitch pitch = GameGlobals.Pitch;
        Team leftTeam = TeamManager.Instance.GetTeam(true);
        Team rightTeam = TeamManager.Instance.GetTeam(false);

        float xMin = pitch.Bounds.xMin - m_pitchXMinOffset;

        Vector2 WalkOutPoint = new Vector2(pitch.Bounds.xMin, pitch.Bounds.center.y);
        Vector2 finalDestination = Vector2.zero;

        Vector2[] waypoints = new Vector2[2];
        
        // Counting from 1 puts the first queue spot one gap beyond xMin - m_pitchXMinOffset.
        int count = 1;
        // The left team leaves m_teamSpacing below the centre line, the right team above it.
        WalkOutPoint.y = pitch.Bounds.center.y - m_teamSpacing;
        waypoints[0] = WalkOutPoint;

        m_tempAIs = new List<StepwiseRunAI>();
        foreach (var left in leftTeam.AllFieldPlayers)
        {
            left.PlayerAI.enabled = false; // hack: prevent AI from messing with the routine

            finalDestination = new Vector2(xMin - m_playerSpacing * count, pitch.Bounds.center.y - m_teamSpacing);
            waypoints[1] = finalDestination;

            StepwiseRunAI tempAI = left.gameObject.AddComponent<StepwiseRunAI>();
            tempAI.Setup(left, waypoints, false, false);
            m_tempAIs.Add(tempAI);
            count++;
        }

        count = 1;
        WalkOutPoint.y = pitch.Bounds.center.y + m_teamSpacing;
        waypoints[0] = WalkOutPoint;
        foreach (var right in rightTeam.AllFieldPlayers)
        {
            right.PlayerAI.enabled = false; // hack: prevent AI from messing with the routine

            finalDestination = new Vector2(xMin - m_playerSpacing * count, pitch.Bounds.center.y + m_teamSpacing);
            waypoints[1] = finalDestination;

            StepwiseRunAI tempAI = right.gameObject.AddComponent<StepwiseRunAI>();
            tempAI.Setup(right, waypoints, false, false);
            m_tempAIs.Add(tempAI);
            count++;
        }

        // wait

        float wait = 10.0f;
        // Counts down ten seconds of Time.deltaTime, one frame at a time, before the outro screen
        // and scoreboard appear.
        while (wait > 0.0f)
        {
            wait -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        MainGUI.Instance.ShowOrHideOutroScreen(true);
        MainGUI.Instance.ShowOrHideScoreBoardObject(true, false);
    }

    /// <summary>
    /// Invoked on destroy.
    /// </summary>
    public override void Deactivate()
    {
		if(Ball.HasInstance)
			Ball.Instance.SetPosition(GameGlobals.Pitch.CenterPoint);

        InputWrapper.EventTap -= OnSimpleTap;
    }

    /// <summary>
    /// Invoked on Update()
    /// Should return true if we are not done, and false if we are done
    /// </summary>
    public override bool Run()
    {
        if (m_state == EState.WaitForEnd)
        {
            // The first call starts the walk-off and leaves WaitForEnd, so this branch runs once.
            DoEndStuff();
        }
        else if (m_state == EState.WaitForPositions)
        {
            m_runOutDelay -= Time.deltaTime;
            if (m_runOutDelay <= 0.0f && HavePlayersFinishedPath())
            {
                m_state = EState.Done;
            }
        }

        return (m_state != EState.Done);
    }

    private bool HavePlayersFinishedPath()
    {
        // A null list, before the walk-off has started, counts as not finished.
        if (m_tempAIs == null)
        {
            return false;
        }

        // Every AI is stepped with no early exit, so all of them keep moving. The result is true
        // only when none reports that it is still running.
        bool allHaveArrived = true;
        foreach (var a in m_tempAIs)
        {
            if (a.Run() == true)
            {
                allHaveArrived = false;
            }
        }

        return allHaveArrived;
    }

    private void OnSimpleTap(Gesture gesture)
    {
        if ( Pause.IsGamePaused() )
        {
            return;
        }

        TimeHandler.SetTimeScale(TimeWarp * m_fastForwardSpeed, false);
    }
}
