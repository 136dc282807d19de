/*
 * Keeps one side's match statistics: counters for goals, shots, corners and discipline, plus a
 * list of who scored and when. Attempts and on-target shots are debounced by level time, so a shot
 * reported several times within one second counts once. Each goal feeds the on-target count, which
 * in turn can add an attempt. Only the player-controlled side forwards its on-target total to
 * AchievementHandler.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stores one scorer and the goal time exactly as passed to RegisterGoal.
/// </summary>
public struct GameStatisticGoalShooter
{
	public string m_name;
	public int m_goalTime;

	public GameStatisticGoalShooter(string name, int goalTime)
	{
		m_name = name;
		m_goalTime = goalTime;
	}
}

public class GameStatistics
{
    private bool	m_isPlayerControlled;
    private List<GameStatisticGoalShooter> m_goalShooters = new List<GameStatisticGoalShooter>();
    private int		m_goals = 0;
	private int		m_penaltyGoals = 0;
    private int		m_possession;
    private int		m_attempts;
    private int		m_onTarget;
    private int		m_corners;
    private int		m_foulsConceded;
    private int		m_bookings;
    private int		m_sendingsOff;

    /// <summary>
    /// These hold the level time of the last counted attempt and on-target shot. They start at 0,
    /// so neither is counted during the first second after a level loads.
    /// </summary>
    private float	m_timeAttemptRegistered;
    private float	m_timeOnTargetRegistered;

    public GameStatistics(bool isPlayer)
    {
    	m_isPlayerControlled = isPlayer;
    }

    /// <summary>
    /// Counts only non-penalty goals. Penalty goals are tallied separately in PenaltyGoals, while
    /// GoalShooters lists both kinds.
    /// </summary>
    public int Goals
    {
        get { return m_goals; }
    }

	public int PenaltyGoals
	{
		get { return m_penaltyGoals; }
	}

    public int Possession
    {
        get { return m_possession; }
        set { m_possession = value; }
    }

    public int Attempts
    {
        get { return m_attempts; }
    }

    public int OnTarget
    {
        get { return m_onTarget; }
    }

    public int Corners
    {
        get { return m_corners; }
    }

    public int FoulsConceded
    {
        get { return m_foulsConceded; }
    }

    public int Bookings
    {
        get { return m_bookings; }
    }

    public int SendingsOff
    {
        get { return m_sendingsOff; }
    }

    public List<GameStatisticGoalShooter> GoalShooters
    {
        get { return m_goalShooters; }
    }

    /// <summary>
    /// Every goal, including a penalty, also counts as on target, which is subject to the
    /// one-second debounce.
    /// </summary>
    public void RegisterGoal(string goalShooter, int goalTime, bool penalty = false)
    {
        m_goalShooters.Add(new GameStatisticGoalShooter(goalShooter, goalTime));
		if (penalty)
		{
			m_penaltyGoals += 1;
		}
		else
		{
			m_goals += 1;
		}
        RegisterOnTarget();
    }

    public void RegisterAttempt()
    {
    	// Counts an attempt only if more than one second has passed since the last counted
    	// attempt. For example, with the last attempt at 10.0, a call at 10.5 is ignored and a
    	// call at 11.2 is counted.
    	if (m_timeAttemptRegistered + 1.0f < Time.timeSinceLevelLoad)
    	{
    		m_timeAttemptRegistered = Time.timeSinceLevelLoad;
       		m_attempts += 1;
    	}
    }

    public void RegisterOnTarget()
    {
    	if (m_timeOnTargetRegistered + 1.0f >= Time.timeSinceLevelLoad)
    	{
    		return;
    	}

        m_onTarget += 1;
		m_timeOnTargetRegistered = Time.timeSinceLevelLoad;
		// Tries to keep attempts at or above the on-target count. The attempt's own debounce can
		// still skip the increment.
		if (m_onTarget > m_attempts)
		{
			RegisterAttempt();
		}

		if (m_isPlayerControlled)
		{
			AchievementHandler.RegisterAttemptOnTarget(m_onTarget);
		}
    }

    public void RegisterCorner()
    {
        m_corners += 1;
    }

    public void RegisterFoulConceded()
    {
        m_foulsConceded += 1;
    }

    public void RegisterBooking()
    {
        m_bookings += 1;
    }

    public void RegisterSendingOff()
    {
        m_sendingsOff += 1;
    }

    /// <summary>
    /// The debounce timestamps and the player flag keep their values, so the one-second window can
    /// carry over past a Clear.
    /// </summary>
    public void Clear()
    {
        m_goals = 0;
		m_penaltyGoals = 0;
        m_possession = 0;
        m_attempts = 0;
        m_onTarget = 0;
        m_corners = 0;
        m_foulsConceded = 0;
        m_bookings = 0;
        m_sendingsOff = 0;
        
        m_goalShooters.Clear();
    }
}
