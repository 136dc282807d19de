/*
 * Sends a team's field players on attacking support runs around a ball carrier. Setup sizes a
 * fixed pool of RunnerSlot entries and subscribes to sequence start and end events. DoSupportFor
 * picks a runner, computes a target and fills a slot. Run, called each frame, steers each occupied
 * slot's player toward its target, and frees the slot when the run ends or when the player is
 * passed to or becomes user-controlled. Slot timers count down only while a slot is empty, and
 * m_nextRunAtTime spaces new runs apart. During corner kicks and throw-ins the selection rules
 * change, and freed runners are sent back to where they started.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SupportRunners
{
    /// <summary>
    /// One run: the player, where it is heading, where it came from, and a cooldown that must reach
    /// zero before the slot can be reused.
    /// </summary>
    public class RunnerSlot
    {
        public float timer;
        public Player player;
        public Vector2 target = Vector2.zero;
        public Vector2 start = Vector2.zero;
    }

    /// <summary>
    /// Raised with true when a run starts and with false when its slot is freed.
    /// </summary>
    public Action<Player, bool> OnSupportRun;

    /// <summary>
    /// Ball carrier the current runs support; Run clears it once that player no longer holds the
    /// ball.
    /// </summary>
    private Player m_playerBeingSupported;
    /// <summary>
    /// The opposing penalty spot; its y sets the depth that runs aim for.
    /// </summary>
    private Vector2 m_mainTarget = Vector2.zero;
    private Team m_team;
    /// <summary>
    /// Blocks all new runs. Setup and non-custom sequences set it, and it is cleared only when a
    /// sequence ends.
    /// </summary>
    private bool m_isWaiting;
    private bool m_isForCustomSequence;
    /// <summary>
    /// Realtime after which the next run may start.
    /// </summary>
    private float m_nextRunAtTime;
    private List<RunnerSlot> m_slots;

    public SupportRunners()
    {
    }

    public void Setup(Team team)
    {
        int numSlots = 0;

        // Player-controlled teams take the slot count from settings by skill level. Other teams
        // get at least one slot, so zero slots, which means a null list that turns the class off,
        // can only come from settings.
        if (team.IsPlayerControlled)
        {
            numSlots = GameSettings.Current.GetNumSupportSlots(team.Info.GetTeamSkillLevel());
        }
        else
        {
            numSlots = Mathf.Max(1, team.Info.numSupportSlots);
        }

        if (numSlots == 0)
        {
            m_slots = null;
            return;
        }

        m_team = team;
        m_slots = new List<RunnerSlot>(numSlots);
        m_mainTarget = team.IsLeftSide ? GameGlobals.Pitch.RightGoal.PenaltySpot : GameGlobals.Pitch.LeftGoal.PenaltySpot;
        DebugUtility.DrawCrudeCircleTimed(m_mainTarget, 1f, team.IsPlayerControlled ? Color.blue : Color.yellow, 5f);

        for (int i = 0; i < numSlots; i++)
        {
            m_slots.Add(new RunnerSlot());
        }

        // New runs stay blocked until a sequence ends; OnSequenceDeactivate then restarts the
        // initial delay.
        m_isWaiting = true;
        m_nextRunAtTime = Time.realtimeSinceStartup + GameSettings.Current.supportRunInitialDelay;

        SequenceOverseer overseer = GameManager.Instance.GetSequenceOverseer;
        // Removing the handlers before adding them keeps a repeated Setup from registering them
        // twice.
        overseer.OnSequenceActivated -= OnSequenceActivate;
        overseer.OnSequenceDeactivated -= OnSequenceDeactivate;
        overseer.OnSequenceActivated += OnSequenceActivate;
        overseer.OnSequenceDeactivated += OnSequenceDeactivate;
    }

    public void Run()
    {
        if (m_slots == null || GameManager.HasInstance == false)
        {
            return;
        }

        // Forgets the supported player as soon as someone else holds the ball.
        if (m_playerBeingSupported != null && Ball.Instance.PlayerInPossession != m_playerBeingSupported)
        {
            m_playerBeingSupported = null;
        }

        foreach (RunnerSlot slot in m_slots)
        {
            if (slot.player != null)
            {
                // A runner who becomes a pass target or the user-controlled player leaves the run
                // at once.
                if (slot.player.IsReceivingPass || PlayerController.Instance.ControlledPlayer == slot.player)
                {
                    FreeSlot(slot);
                }
                else
                {
                    slot.player.Physics.SetDesiredPosition(slot.target);

                    // A false result from RunTowardsDesiredPosition ends the run and frees the
                    // slot.
                    if (slot.player.Physics.RunTowardsDesiredPosition() == false)
                    {
                        FreeSlot(slot);
                    }
                }
            }
            else if (slot.timer > 0f)
            {
                // The cooldown only ticks on empty slots, so it starts when a run ends.
                slot.timer -= Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// Tries to start one support run for the given carrier and returns whether one started. It
    /// filters the field players, chooses one, rolls against the carrier's mentality, computes a
    /// target and fills a slot.
    /// </summary>
    public bool DoSupportFor(Player playerBeingSupported)
    {
        if (m_isWaiting || Time.realtimeSinceStartup < m_nextRunAtTime)
        {
            return false;
        }

        RunnerSlot availableSlot = GetFirstAvailableSlot();
        if (availableSlot == null)
        {
            return false;
        }

        GameSettings.Settings settingsRef = GameSettings.Current;

        bool isLeftSide = m_team.IsLeftSide;
        Vector2 playerBeingSupportedPosition = playerBeingSupported.Physics.Position;
        List<Player> eligibleRunners = new List<Player>();
        float maxScanDistance = settingsRef.supportRunMaxScanDistanceBackward;
        float maxScanDistanceForCustomSequence = settingsRef.supportRunMaxScanDistanceBackward;
        Player controlledPlayer = PlayerController.Instance.ControlledPlayer;

        // Excluded: the controlled player, the carrier, unhappy players, defensive positions
        // outside set pieces, current runners, anyone at or past the offside line, players beyond
        // the scan distance, and players too close to other runners.
        for (int i = 0; i < m_team.FieldPlayers.Count; i++)
        {
            Player fieldPlayer = m_team.FieldPlayers[i];
            if (fieldPlayer == controlledPlayer || fieldPlayer == playerBeingSupported)
            {
                continue;
            }

            if (fieldPlayer.DynamicInfo.IsHappy == false)
            {
                continue;
            }

            if (m_isForCustomSequence == false)
            {
                if (IsPositionAllowed(fieldPlayer.Info.DynamicInfo.CurrentPosition) == false)
                {
                    continue;
                }
            }

            if (m_slots.Find(s => s.player == fieldPlayer) != null)
            {
                continue;
            }

            PlayerMovement physics = fieldPlayer.Physics;

            // For a left-side team, forward means larger y; a player at or beyond the offside line
            // is skipped.
            if (m_team.IsLeftSide && physics.Position.y >= m_team.OffsideLine ||
                m_team.IsLeftSide == false && physics.Position.y <= m_team.OffsideLine)
            {
                continue;
            }

            if (m_isForCustomSequence == false)
            {
                // Skips players more than maxScanDistance behind the carrier. Example for a
                // left-side team with a distance of 10: a carrier at y 50 rejects a player at y
                // 39.
                if (isLeftSide && physics.Position.y + maxScanDistance < playerBeingSupportedPosition.y ||
                    isLeftSide == false && physics.Position.y - maxScanDistance > playerBeingSupportedPosition.y)
                {
                    continue;
                }
            }

            if (m_isForCustomSequence == false)
            {
                if (isLeftSide && physics.Position.y - maxScanDistanceForCustomSequence > playerBeingSupportedPosition.y ||
                    isLeftSide == false && physics.Position.y + maxScanDistanceForCustomSequence < playerBeingSupportedPosition.y)
                {
                    continue;
                }
            }

            if (IsTooCloseToOtherRunners(fieldPlayer))
            {
                continue;
            }

            eligibleRunners.Add(fieldPlayer);
        }

        if (eligibleRunners.Count == 0)
        {
            return false;
        }

        Player runner = null;

        // Set pieces take the eligible player nearest the carrier, compared by squared distance;
        // open play picks one at random.
        if (m_isForCustomSequence)
        {
            float minDistance = float.MaxValue;
            float distance = 0f;

            foreach (Player player in eligibleRunners)
            {
                distance = (playerBeingSupportedPosition - player.Physics.Position).sqrMagnitude;
                if (distance < minDistance)
                {
                    runner = player;
                    minDistance = distance;
                }
            }
        }
        else
        {
            runner = eligibleRunners[UnityEngine.Random.Range(0, eligibleRunners.Count)];
        }

        // The run goes ahead only when the random roll does not exceed the mentality-based
        // probability; for example, a probability of 0.3 passes only rolls up to 0.3.
        if (runner == null || StatCalculationsHelper.CalculateSupportRunProbability(playerBeingSupported.Mentality, settingsRef.supportRunSkillRollMin) < UnityEngine.Random.Range(0f, 1f))
        {
            return false;
        }

        float minPlayerDistance = settingsRef.supportRunMinRunnerDistance;
        float maxPlayerDistance = settingsRef.supportRunMaxRunnerDistance;
        float maxTargetOffset = settingsRef.supportRunMaxTargetOffset;
        float interimMaxTargetOffset = maxTargetOffset * 0.5f;

        // Aim point: the runner's own x at the penalty spot's depth.
        Vector2 target = new Vector2(runner.Physics.Position.x, m_mainTarget.y);
        Vector2 dirToMainTarget = target - playerBeingSupportedPosition;
        // Run length is a random value between the minimum and maximum runner distances, capped by
        // the carrier's distance to the aim point.
        float adjustedDistance = Mathf.Min(UnityEngine.Random.Range(minPlayerDistance, maxPlayerDistance), dirToMainTarget.magnitude);

        Vector2 adjustedTarget1 = playerBeingSupportedPosition + (dirToMainTarget.normalized * adjustedDistance);
        adjustedTarget1.x = runner.Physics.Position.x;
        adjustedTarget1.Normalize();

        // Random angle up to the position's maximum, with a random sign.
        float angle = UnityEngine.Random.Range(0f, settingsRef.GetSupportRunAngle(runner.DynamicInfo.CurrentPosition)) * (UnityEngine.Random.Range(0f, 1f) < 0.5f ? -1 : 1);

        // The final target is measured from the runner, not from the carrier: the runner-to-aim
        // direction, rotated by that angle and scaled to the run length.
        dirToMainTarget = target - runner.Physics.Position;
        adjustedTarget1 = dirToMainTarget.Rotate(angle).normalized;
        target = runner.Physics.Position + (adjustedTarget1 * adjustedDistance);

        // A target outside the pitch bounds drops the run, and the slot stays free.
        if (GameGlobals.Pitch.Bounds.Contains(target))
        {
            FillSlot(runner, target);
            if (m_isForCustomSequence)
            {
                m_nextRunAtTime = Time.realtimeSinceStartup + 1f;
            }
            else
            {
                // The gap before the next run grows with the number of active runners, counting
                // the new one. Example: three runners with a 0.5 interval wait 1 second, while a
                // single runner lets another start at once.
                float penaltyDelay = Mathf.Max(0, GetNumRunners() - 1) * GameSettings.Current.supportRunSlotUpdateInterval;
                m_nextRunAtTime = Time.realtimeSinceStartup + penaltyDelay;
            }
            m_playerBeingSupported = playerBeingSupported;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Centre-backs, the sweeper and defensive midfielders never make open-play runs.
    /// </summary>
    private bool IsPositionAllowed(EFormationPosition position)
    {
        switch (position)
        {
            case EFormationPosition.SW:
            case EFormationPosition.LCB:
            case EFormationPosition.CB:
            case EFormationPosition.RCB:
            case EFormationPosition.LDM:
            case EFormationPosition.DM:
            case EFormationPosition.RDM:
                return false;
            default:
                return true;
        }
    }

    /// <summary>
    /// Takes the first slot whose cooldown is done and starts its cooldown at once. The start point
    /// is the player's current desired position, so it can be restored after a set-piece run.
    /// </summary>
    private bool FillSlot(Player player, Vector2 target)
    {
        foreach (RunnerSlot slot in m_slots)
        {
            if (slot.timer <= 0f)
            {
                player.IsDoingSupportRun = true;
                slot.player = player;
                slot.target = target;
                slot.start = player.Physics.CurrentDesiredPosition;
                slot.timer = GameSettings.Current.supportRunSlotCooldown;

                if (OnSupportRun != null)
                {
                    OnSupportRun(slot.player, true);
                }

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Does nothing on an empty slot. After a set-piece run, the player's desired position goes
    /// back to where the run started. The timer is left alone, so the cooldown begins now.
    /// </summary>
    private void FreeSlot(RunnerSlot slot)
    {
        if (slot.player == null)
        {
            return;
        }

        if (OnSupportRun != null)
        {
            OnSupportRun(slot.player, false);
        }

        if (m_isForCustomSequence)
        {
            slot.player.Physics.SetDesiredPosition(slot.start, false);
        }

        slot.player.IsDoingSupportRun = false;
        slot.player = null;
    }

    /// <summary>
    /// With useCooldown false, the timers are also reset, so every slot can be reused at once.
    /// </summary>
    public void ClearAllSlots(bool useCooldown)
    {
        if (m_slots == null)
        {
            return;
        }

        foreach (RunnerSlot slot in m_slots)
        {
            FreeSlot(slot);
            if (useCooldown == false)
            {
                slot.timer = 0f;
            }
        }
    }

    private RunnerSlot GetFirstAvailableSlot()
    {
        if (m_slots == null)
        {
            return null;
        }

        foreach (RunnerSlot slot in m_slots)
        {
            if (slot.timer <= 0f)
            {
                return slot;
            }
        }

        return null;
    }

    private int GetNumRunners()
    {
        int numRunners = 0;

        foreach (RunnerSlot slot in m_slots)
        {
            if (slot.player != null)
            {
                numRunners++;
            }
        }

        return numRunners;
    }

    private bool IsTooCloseToOtherRunners(Player player)
    {
        // Squared distances are compared to avoid square roots: a minimum of 5 becomes 25.
        float minDistance = Mathf.Pow(GameSettings.Current.supportRunMinDistanceToRunners, 2);

        foreach (RunnerSlot slot in m_slots)
        {
            if (slot.player != null)
            {
                Vector2 playerDistance = slot.player.Physics.Position - player.Physics.Position;
                if (playerDistance.sqrMagnitude <= minDistance)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Any sequence clears every slot without cooldown. Corner kicks and throw-ins allow runs again
    /// one second later under set-piece rules; other sequences block runs until they end.
    /// </summary>
    private void OnSequenceActivate(ESequenceType type)
    {
        ClearAllSlots(false);
        m_isForCustomSequence = type == ESequenceType.CornerKick || type == ESequenceType.ThrowIn;
        if (m_isForCustomSequence)
        {
            m_nextRunAtTime = Time.realtimeSinceStartup + 1f;
        }
        else
        {
            m_isWaiting = true;
        }
    }

    private void OnSequenceDeactivate(ESequenceType type)
    {
        // Ending any sequence returns to open-play rules after the initial delay.
        m_nextRunAtTime = Time.realtimeSinceStartup + GameSettings.Current.supportRunInitialDelay;
        m_isWaiting = false;
        m_isForCustomSequence = false;
    }
}
