/*
 * Runs team-level AI for the Team on the same GameObject, mostly in reaction to Ball events.
 * Possession changes set offense or defense, clear the pass receiver and the one-two, and may ask
 * the new AI carrier for a decision. Ball movement refreshes the offside line and each field
 * player's formation spot, looked up in a table from ball cell to player cell that is mirrored for
 * the right-side team. High passes let an AI receiver shoot or head the ball on. Update keeps the
 * closest player and the best-positioned defender current, and detects a receiver who missed the
 * pass.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(Team))]
public class TeamAI : MonoBehaviour
{
    /// <summary>
    /// Raised on each possession change to a player, before this team clears its receiver; each
    /// TeamAI instance raises it with its own team.
    /// </summary>
    public static Action<Player, Team> OnPrePossessionChangedClear = null;

    private Team m_team;
    /// <summary>
    /// Seconds between best-defender updates. The timer starts full, so the first defensive frame
    /// recalculates at once.
    /// </summary>
    private float m_bestDefenseUpdateFreq = 0.5f;
    private float m_bestDefenseUpdateTimer = 0.5f;

    private void Awake()
    {
        m_team = this.gameObject.GetComponent<Team>();
    }

    private void Start()
    {
        // Possession events stay subscribed from Start to OnDestroy, while position and high-pass
        // events follow enable and disable.
        Ball.EventBallPossessionChanged += OnBallPossessionChanged;
    }

    private void OnEnable()
    {
        Ball.EventBallPositionChanged += OnBallPositionChanged;
        Ball.EventBallPassedHigh += OnBallPassedHigh;

        if (Ball.HasInstance)
        {
            // Sets offense from the current carrier as soon as the component is enabled.
            DetermineIsOffense(Ball.Instance.PlayerInPossession);
        }
    }

    private void OnDisable()
    {
        // Clears all pass state. A receiver who was waiting for a pass is sent back to its
        // formation spot for the current ball cell.
        m_team.ClearBestPositionedPlayers();
        Player receiver = m_team.Receiver;
        m_team.SetReceiver(null, null, null);
        m_team.Defender = null;
        m_team.ClearOneTwo();

        if (receiver != null && Ball.HasInstance)
        {
            int ballCellId = PitchPositionHelper.GetBallCellId(Ball.Instance.BallCell);
            receiver.Physics.SetDesiredPosition(GetPlayerCell(ballCellId, (int)receiver.PitchIndex));
        }

        if (Ball.HasInstance)
        {
            Ball.EventBallPositionChanged -= OnBallPositionChanged;
            Ball.EventBallPassedHigh -= OnBallPassedHigh;
        }
    }

    private void OnDestroy()
    {
        Ball.EventBallPossessionChanged -= OnBallPossessionChanged;
    }

    private void Update()
    {
        if (m_team == null || m_team.FieldPlayers == null || m_team.FieldPlayers.Count == 0) return;

        Player playerInPossession = Ball.Instance.PlayerInPossession;
        if (m_team.IsOffense && playerInPossession != null)
        {
        }
        else if (m_team.IsDefense)
        {
            // Defending teams recompute the best-positioned defender every 0.5 seconds.
            m_bestDefenseUpdateTimer += Time.deltaTime;
            if (m_bestDefenseUpdateTimer >= m_bestDefenseUpdateFreq)
            {
                m_team.DetermineBestPositionedDefender();
                m_bestDefenseUpdateTimer = 0f;
            }
        }

        m_team.DetermineClosestPlayer();
        CheckReceiverMissedPass();
    }

    /// <summary>
    /// A pass counts as missed when the ball moves away from the receiver, is outside half the
    /// collider size, and more than 0.3 s have passed since the kick, or when the ball is fully
    /// still. Squared values are compared: a collider size of 1 gives a reach of 0.5, which squares
    /// to 0.25.
    /// </summary>
    private void CheckReceiverMissedPass()
    {
        if (m_team.Receiver != null && m_team.PassToPointActive == false)
        {
            float prevDistance = (Ball.Instance.PrevPosition - m_team.Receiver.Physics.Position).sqrMagnitude;
            float distance = (Ball.Instance.Position - m_team.Receiver.Physics.Position).sqrMagnitude;
            bool outsideReceiverReach = distance > Mathf.Pow(m_team.Receiver.PlayerColliderSize * 0.5f, 2f);
            bool kickedOffTimerPassed = Time.time - PlayerController.Instance.InputTimer.KickTimeStamp > 0.3f;
            if ((distance > prevDistance && outsideReceiverReach && kickedOffTimerPassed) || Ball.Instance.IsStill3D)
            {
                Player previousReceiver = m_team.Receiver;
                m_team.SetReceiver(null, null, null);
                m_team.ClearOneTwo();

                if (TeamManager.HasInstance)
                {
                    Team playerControlledTeam = TeamManager.Instance.PlayerControlledTeam;
                    // If the user's team was pressing that receiver, its controls, defender and
                    // pressure target are released too.
                    if (previousReceiver == playerControlledTeam.DefenderPressureTarget)
                    {
                        PlayerController.Instance.ReleaseControls(false);
                        playerControlledTeam.Defender = null;
                        playerControlledTeam.DefenderPressureTarget = null;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Looks up a player's formation cell for a ball cell. For the right-side team, both the ball
    /// cell id and the resulting player cell are point-mirrored; for example, in a 4×6 ball grid
    /// (24 cells) id 5 becomes 18, and the player cell's X becomes width-1-X.
    /// </summary>
    private Cell GetPlayerCell(int ballCellId, int playerPitchIndex)
    {
        if (m_team.IsLeftSide == false)
        {
            //mirror the ball
            ballCellId = GameGlobals.Pitch.BallGrid.GetLength(0) * GameGlobals.Pitch.BallGrid.GetLength(1) - 1 - ballCellId;

            try
            {
                //use player's cell...but inverted player grid
                Cell cell = m_team.Formation.CellMapping[ballCellId][playerPitchIndex];
                cell.X = GameGlobals.Pitch.PlayerGrid.GetLength(0) - 1 - cell.X;
                cell.Y = GameGlobals.Pitch.PlayerGrid.GetLength(1) - 1 - cell.Y;
                return cell;
            }
            catch (Exception)
            {
                Debug.LogError("Failed to find pitch index: " + playerPitchIndex + " ball cell: " + ballCellId);
            }
        }
        else
        {
            try
            {
                return m_team.Formation.CellMapping[ballCellId][playerPitchIndex];
            }
            catch (Exception)
            {
                Debug.LogError("Failed to find pitch index: " + playerPitchIndex + " ball cell: " + ballCellId);
            }
        }

        // Reached only after a failed lookup has been logged; returns a default Cell.
        return new Cell();
    }

    private void OnBallPositionChanged(Vector3 ballPosition, Cell ballCell)
    {
        if (m_team == null || m_team.FieldPlayers == null || m_team.FieldPlayers.Count == 0) return;

        if (m_team.IsOffense)
        {
            m_team.UpdateOffsideLine();
        }

        UpdatePlayersDesiredPosition(ballCell);
    }

    public void UpdatePlayersDesiredPosition(Cell ballCell)
    {
        // The receiver and the one-two passer keep their own targets, but every player's AI zone
        // still follows its formation cell.
        int ballCellId = PitchPositionHelper.GetBallCellId(ballCell);
        foreach (Player player in m_team.FieldPlayers)
        {
            Cell cell = GetPlayerCell(ballCellId, (int)player.PitchIndex);
            if (player != m_team.Receiver && player != m_team.OneTwoPasser)
            {
                player.Physics.SetDesiredPosition(cell);
            }

            player.PlayerAI.UpdateAIZonePosition(PitchPositionHelper.GetPlayerCellPosition(cell, player.IsOnLeftSide));
        }
    }

    private void OnBallPossessionChanged(Player playerInPossession, Player previousPlayerInPossession)
    {
        if (m_team == null || m_team.FieldPlayers == null || m_team.FieldPlayers.Count == 0) return;

        // Offense is set first; formation moves are skipped while a sequence runs.
        DetermineIsOffense(playerInPossession);
        
        if (GameManager.HasInstance && GameManager.Instance.GetSequenceOverseer.IsRunningAnySequence == false)
        {
            UpdatePlayersDesiredPosition(Ball.Instance.BallCell);
        }
    
        if (playerInPossession != null)
        {
            if (OnPrePossessionChangedClear != null)
            {
                OnPrePossessionChangedClear(playerInPossession, m_team);
            }

            // Any new carrier cancels this team's pending receiver.
            m_team.SetReceiver(null, null, null);

            if (playerInPossession.Team != m_team)
            {
                m_team.ClearOneTwo();
                // Losing the ball fills the defense timer, so the next defensive Update
                // recalculates at once.
                m_bestDefenseUpdateTimer = m_bestDefenseUpdateFreq;
            }
            else if (playerInPossession.IsPCPlayer == false && GameManager.HasInstance && 
                GameManager.Instance.GetSequenceOverseer.IsRunningAnySequence == false)
            {
                // Only an AI carrier on this team makes its own decision, and not during
                // sequences.
                playerInPossession.PlayerAI.OnGotBallDecision();
            }
        }
    }

    private void OnBallPassedHigh(Player receiver)
    {
        // Acts only for an AI receiver on this team.
        if (receiver == null || receiver.IsPCPlayer || receiver.Team != m_team)
        {
            return;
        }

        GameSettings.Settings currentSettings = GameSettings.Current;
        Goal targetGoal = receiver.IsOnLeftSide ? GameGlobals.Pitch.RightGoal : GameGlobals.Pitch.LeftGoal;
        Team opposingTeam = TeamManager.Instance.GetOpposingTeam(receiver.Team);

        bool hasOpposingPlayersNearby = false;
        bool playerInPenaltyArea = targetGoal.PenaltyArea.Contains(receiver.Physics.Position);
        float shootDistance = (targetGoal.GoalLineCenterPoint - receiver.Physics.Position).magnitude;
        // A shot is attempted inside the penalty area. Outside it, a shot is attempted within 12
        // units or while the opposing keeper dives, and within 24 units with a 70 percent chance;
        // for example, at 18 units a roll of 0.5 shoots and 0.8 does not.
        bool attemptShootOnGoal = playerInPenaltyArea;
        if (attemptShootOnGoal == false)
        {
            CollisionChecker.Instance.CheckOpponentsInVicinity(receiver, Player.ThreatDistance, out hasOpposingPlayersNearby);
            if (shootDistance <= 12f ||
                (opposingTeam.GoalKeeper != null && opposingTeam.GoalKeeper.IsDiving))
            {
                attemptShootOnGoal = true;
            }
            else if (shootDistance <= 24f && 
                UnityEngine.Random.Range(0f, 1f) < 0.7f)
            {
                attemptShootOnGoal = true;
            }
        }

        Vector2 intersect;
        // The shot check allows three times the maximum shoot force. When no shot is attempted or
        // possible, a pass is looked for instead.
        if (attemptShootOnGoal && receiver.ShotOnGoalPossible(Ball.Instance.Position, !receiver.IsOnLeftSide, out intersect, currentSettings.maxShootForce * 3f))
        {
            receiver.PlayerAI.AttemptShot(intersect, false, playerInPenaltyArea, true, Ball.EShotForce.None);
        }
        else
        {
            Player targetPlayer;
            if (m_team.FindPass(receiver, false, out targetPlayer, (shootDistance <= 20f), 1))
            {
                // Heads the ball only to a teammate within the maximum heading distance, with both
                // sides compared squared.
                if ((targetPlayer.Physics.Position - receiver.Physics.Position).sqrMagnitude <= currentSettings.maxHeadingDistance * currentSettings.maxHeadingDistance)
                {
                    receiver.RequestHeadingPass(targetPlayer);
                }
            }
        }
    }

    public void DetermineIsOffense(Player playerInPossession)
    {
        if (m_team == null || m_team.FieldPlayers == null || m_team.FieldPlayers.Count == 0) return;

        // Offense requires a carrier from this team, so a loose ball or an opposing carrier sets
        // offense to false.
        m_team.SetIsOffense(playerInPossession != null && playerInPossession.Team == m_team);
    }
}
