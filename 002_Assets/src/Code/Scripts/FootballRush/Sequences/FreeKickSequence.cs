/*
 * Runs a free kick as a per-frame state machine. Activate pauses the clock and, when the kick is
 * close enough to the target goal, lines up a wall of defenders. It keeps the other defenders out
 * of a square around the ball, pulls attackers back to the offside line and points the camera at
 * the kick spot. Run waits for the kicking team to get up, speeds time up while players move, then
 * attaches a FreeKickAI to the closest teammate. It waits for that AI to reach the ball and for
 * its decision, then disperses the wall and returns control to the game sequence.
 */
using UnityEngine;
using System.Collections.Generic;

public class FreeKickSequence : PostponableSequence
{

    /// <summary>
    /// 0.5 - edge of scoring area of field, so rebounds will go back to opponents
    /// 0.33 - a little bit into scoring area
    /// </summary>
    public float m_downfieldReachedForWall = 0.33f;
    /// <summary>
    /// Wall members are taken from the end of the defending team's FieldPlayers list, so that list
    /// needs at least this many entries when a wall is built.
    /// </summary>
    public int m_wallPlayersCount = 4;
    /// <summary>
    /// Also sets the half-width of the square that non-wall defenders may not enter.
    /// </summary>
    public float m_wallDistance = 6f;
    public float m_playerSpacing = 1f;
    public float m_disperseDelay = 0.6f;
    /// <summary>
    /// the chance a player will shoot on a place down field, closer to the opponent's goal
    /// the lower the more likely
    /// </summary>
    public float m_aiShotChance = 0.5f;
    /// <summary>
    /// center point of the wall
    /// </summary>
    private Vector2 m_wallCenterPoint = Vector2.zero;

    private TeamAndPositionParams m_params;

    private Player m_player;

    private FreeKickAI m_eventAI;

    private enum EState
    {
        WaitForGetUp,
        WaitForPositions,
        WaitForShooter,
        WaitForPlayer,
        Done
    }
    private List<WallPlayerAI> m_wallPlayers;


    /// <summary>
    /// Activate overwrites this with WaitForGetUp.
    /// </summary>
    private EState m_state = EState.WaitForPositions;

    private Team m_defendingTeam;
    private Goal m_targetGoal;
    private CameraFollowTarget m_cameraFollowScript;

    public override void Activate(bool wasReactivated, SequenceParams sequenceParams = null)
    {
        m_postponable = true;

        m_params = sequenceParams as TeamAndPositionParams;
        Ball.Instance.ReleaseBall();

        // Each activation starts from WaitForGetUp.
        m_state = EState.WaitForGetUp;
        DeactivateControl();
        MainGUI.Instance.DisableIndicators();


        GameManager.Instance.GameTimePaused = true;
        GameGlobals.ResetTimeScale();
        TimeHandler.UsePlayerMaxSpeed = false;

        m_defendingTeam = TeamManager.Instance.GetOpposingTeam(m_params.Team);
        m_targetGoal = m_params.Team.IsLeftSide ? GameGlobals.Pitch.RightGoal : GameGlobals.Pitch.LeftGoal;

        SetupWall();
        SetupRemainingOpponents();
        SetupTeammates();

        m_cameraFollowScript = Camera.main.GetComponent<CameraFollowTarget>();
        if (m_cameraFollowScript != null)
        {
            // The sequence's own transform acts as a camera target at the kick spot, until
            // OnPositionsReached clears it.
            transform.localPosition = MathHelper.ConvertWorldPosToScreen(m_params.Position);
            m_cameraFollowScript.TargetTransform = transform;
        }

    }

    private void SetupWall()
    {
        // For a pitch height of 90 and the default 0.33, the threshold is 29.7 when the defenders
        // are on the left side and 60.3 otherwise.
        float downfieldWallThreshold = m_defendingTeam.IsLeftSide ?
            GameGlobals.Pitch.Bounds.height * m_downfieldReachedForWall : GameGlobals.Pitch.Bounds.height * (1 - m_downfieldReachedForWall);
        bool withinWallRange = m_defendingTeam.IsLeftSide ? 
            m_params.Position.y < downfieldWallThreshold : m_params.Position.y > downfieldWallThreshold;
        // Out of range, the list is left empty so later loops over wall players do nothing.
        if (!withinWallRange)
        {
            m_wallPlayers = new List<WallPlayerAI>();
            return;
        }

        // calculate where the wall should be - center of wall

        Vector2 line = m_targetGoal.GoalLineCenterPoint - m_params.Position;

        Vector2 wallerDir = line.normalized;
        m_wallCenterPoint = m_params.Position + wallerDir * m_wallDistance;

        float width = m_wallPlayersCount * m_playerSpacing;
        // lineDir is wallerDir rotated 90 degrees, so the wall stands across the line from the
        // ball to the goal.
        Vector2 lineDir = new Vector2(-wallerDir.y, wallerDir.x);

        // The players step from here by -lineDir times spacing. With 4 players and spacing 1,
        // their offsets from the wall centre are +2, +1, 0 and -1.
        Vector2 leftMostWallerPos = m_wallCenterPoint + lineDir * (width * 0.5f);

        // setup wall
        m_wallPlayers = new List<WallPlayerAI>(m_wallPlayersCount);
        var fieldPlayers = m_defendingTeam.FieldPlayers;
        int fieldCount = fieldPlayers.Count;
        for(int i=0; i<m_wallPlayersCount; i++)
        {
            Player player = fieldPlayers[fieldCount - 1 - i];
            WallPlayerAI ai = player.gameObject.AddComponent<WallPlayerAI>();

            // Each wall AI gets its slot, the ball spot and the delay used when the wall
            // disperses.
            ai.Setup(player, leftMostWallerPos + -lineDir * m_playerSpacing * i, m_params.Position, m_disperseDelay);
            m_wallPlayers.Add(ai);
        }
    }

    private void SetupRemainingOpponents()
    {
        // A Rect centred on the kick. With a wall distance of 6 and a kick at (20, 30), it is x
        // 14..26 and y 24..36.
        Rect freeArea = GetKickerFreeArea(m_params.Position);

        foreach(Player player in m_defendingTeam.FieldPlayers)
        {
            // Skips wall players, who must stand inside the square.
            if (player.GetComponent<WallPlayerAI>() == null)
            {
                player.Physics.SetForbiddenArea(freeArea);
            }
        }
    }

    private void SetupTeammates()
    {
        // teammates should be before the defenders
        float offsideLine;
        // If the offside line can't be read, teammates keep their desired positions.
        if(!GameGlobals.OffsideCheck.GetOffsideLine(m_params.Team, out offsideLine))
        {
            Debug.LogError("Failed to get offside line!");
            return;
        }

        foreach (Player player in m_params.Team.FieldPlayers)
        {
            // An attacker is past the line when its desired y is greater than the line for a
            // left-side player, or smaller for a right-side player. Only its y is clamped to the
            // line.
            bool betweenDefenders = player.IsOnLeftSide ? player.Physics.CurrentDesiredPosition.y > offsideLine
                : player.Physics.CurrentDesiredPosition.y < offsideLine;

            if (betweenDefenders)
            {
                // set it to the line
                player.Physics.SetDesiredPosition(new Vector2(player.Physics.CurrentDesiredPosition.x, offsideLine));
            }
            
        }
    }

    private Rect GetKickerFreeArea(Vector2 kickPosition)
    {
        return new Rect(kickPosition.x - m_wallDistance, kickPosition.y - m_wallDistance, m_wallDistance * 2, m_wallDistance * 2);
    }

    public override void Deactivate()
    {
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

        foreach (Player player in m_defendingTeam.FieldPlayers)
        {
            // Matches SetupRemainingOpponents: only defenders without a WallPlayerAI had a
            // forbidden area set.
            if (player.GetComponent<WallPlayerAI>() == null)
            {
                player.Physics.SetForbiddenArea(null);
            }
        }
    }

    public override bool Run()
    {
        if (!TeamManager.HasInstance) return true;

        switch (m_state)
        {
            case EState.WaitForGetUp:
                // Only the kicking team's field players are checked. Once all are up, time runs at
                // TimeWarp with max player speed until OnShooterInPosition resets both.
                if (AllPlayersUp())
                {
                    m_state = EState.WaitForPositions;
                    TimeHandler.SetTimeScale(TimeWarp);
                    TimeHandler.UsePlayerMaxSpeed = true;
                }
                break;
            case EState.WaitForPositions:
                if (HasPlayersReachedPositions(false))
                {
                    OnPositionsReached();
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
                    // Wall players disperse once the kick decision is made, before the state
                    // reaches Done.
                    InitiateWallPlayersDestroy();
                    m_state = EState.Done;
                }
                break;

            default:
                break;
        }

        return m_state != EState.Done;
    }

    private bool AllPlayersUp()
    {
        foreach (var player in m_params.Team.FieldPlayers)
        {
            if (player.FellOver)
            {
                return false;
            }
        }
        return true;
    }

    private void InitiateWallPlayersDestroy()
    {
        foreach (var wallPlayer in m_wallPlayers)
        {
            wallPlayer.DisperseAndDestroy();
        }
    }

    public override PostponedSequenceState PostponeSequence()
    {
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

    public override bool HasPlayersReachedPositions(bool includeGoalKeeper)
    {
        return base.HasPlayersReachedPositions(includeGoalKeeper);
    }

    private bool HasWallPlayersReachedPositions()
    {
        bool isReached = true;
        // Every wall AI's Run is called, even after one reports it hasn't arrived. The result is
        // true only if none still returns true.
        foreach(var wallPlayer in m_wallPlayers)
        {
            if (wallPlayer.Run())
            {
                isReached = false;
            }
        }

        return isReached;
    }


    protected virtual void OnPositionsReached()
    {
        // The ball is placed on the spot only after everyone has arrived.
        Ball.Instance.SetPosition(m_params.Position);

        if (m_cameraFollowScript != null)
        {
            m_cameraFollowScript.TargetTransform = null;
        }

        foreach (var wallPlayer in m_wallPlayers)
        {
            wallPlayer.WaitInWall();
        }

        // The closest player of the kicking team becomes the kicker. Its action state is reset
        // before the AI is attached.
        m_player = m_params.Team.FindClosestPlayer(m_params.Position, false);

        m_player.ResetActionState();

        m_eventAI = m_player.gameObject.AddComponent<FreeKickAI>();
        
        Vector2 goalDirection = (m_targetGoal.GoalLineCenterPoint - m_params.Position).normalized;
        Vector2 kickPosition = m_params.Position;
        // The kicker stands one player radius behind the ball, away from the goal. With the goal
        // straight up and a radius of 0.5, that is 0.5 below the ball.
        kickPosition += -goalDirection * m_player.Physics.Radius;

        m_eventAI.Setup(m_player, kickPosition);
        // Passes the same downfield fraction used for the wall, along with the shot chance, to the
        // kicker AI.
        m_eventAI.DownfieldReachForWall = m_downfieldReachedForWall;
        m_eventAI.AIShotChance = m_aiShotChance;
        
        OnDeactivateGameSequence.Invoke();
        
        m_state = EState.WaitForShooter;
    }

    protected virtual void OnShooterInPosition()
    {
        // Once the kicker is in place, the sequence can no longer be postponed, and time goes back
        // to normal speed.
        m_postponable = false;
        TimeHandler.UsePlayerMaxSpeed = false;
        GameGlobals.ResetTimeScale();
        if (CollisionChecker.HasInstance)
        {
            CollisionChecker.Instance.enabled = true;
        }
        m_state = EState.WaitForPlayer;

        m_player.Physics.UpdateFacingDirection(m_targetGoal.GoalLineCenterPoint);

        // fixes a bug where ball was placed at the bottom of player thats facing backwards
        bool playerFacingSideways = Mathf.Abs(Vector2.Dot(m_player.FacingDirection, Vector2.up)) > 0.9f;

        // In that case the ball goes 0.75 NormalRadius ahead, shifted 0.2 to the left in x.
        // Otherwise it goes 0.5 NormalRadius ahead. For example, facing (0, 1) places it at 0.75
        // NormalRadius up and 0.2 left.
        Ball.Instance.SetPosition(m_player.Physics.Position + m_player.FacingDirection * PlayerMovement.NormalRadius * (playerFacingSideways? 0.75f:0.5f) +
            (playerFacingSideways? new Vector2(-0.2f,0):Vector2.zero));
    }

    protected virtual bool OnWaitForDecision()
    {
        // Re-aims the kicker at the opposing goal every frame while its decision is pending.
        m_player.Physics.UpdateFacingDirection(m_player.IsOnLeftSide ?
            GameGlobals.Pitch.RightGoal.GoalLineCenterPoint : GameGlobals.Pitch.LeftGoal.GoalLineCenterPoint);
        return m_eventAI.WaitForAction();
    }

}
