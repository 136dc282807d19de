/*
 * Runs a player through a queue of waypoints. The first waypoint becomes the target in Setup, and
 * each time Move returns false the next one is dequeued. In stepping mode, Run returns false
 * instead and SetNextWayPoint must be called to advance. The player's current desired position can
 * be appended as the last stop.
 */
using UnityEngine;
using System.Collections.Generic;

public class StepwiseRunAI : TemporaryPlayerAI
{
	private Queue<Vector2> m_waypoints;
	private bool m_stepThroughWayPoints;

	public bool ShouldStepThrough
	{
		get => m_stepThroughWayPoints;
		set => m_stepThroughWayPoints = value;
	}

	public virtual void Setup(Player player, Vector2[] waypoints, bool playerControlledTeam, bool appendDesiredPosition, bool stepThroughWayPoints = false)
	{
		m_stepThroughWayPoints = stepThroughWayPoints;
		m_waypoints = new Queue<Vector2>(waypoints);
		// An empty waypoints array makes Dequeue throw, so at least one waypoint is required.
		base.Setup(player, m_waypoints.Dequeue());
		if (appendDesiredPosition)
		{
			m_waypoints.Enqueue(m_player.Physics.CurrentDesiredPosition);
		}
	}

	public virtual void SetNewPath(Vector2[] waypoints, bool appendDesiredPosition)
	{
		m_waypoints = new Queue<Vector2>(waypoints);
		if (appendDesiredPosition)
		{
			m_waypoints.Enqueue(m_player.Physics.CurrentDesiredPosition);
		}
	}

	public override bool Run()
	{
		if (!gameObject.activeSelf)
		{
			return false;
		}
		if (!m_player.Physics.NotInteractable && !m_player.Physics.Move(m_targetPosition - m_player.Physics.CollisionPoint))
		{
			if (m_waypoints.Count == 0)
			{
				return false;
			}
			if (!m_stepThroughWayPoints)
			{
				SetNextWayPoint();
			}
			else if (m_stepThroughWayPoints)
			{
				return false;
			}
		}
		return true;
	}

	public void SetNextWayPoint()
	{
		if (m_waypoints.Count > 0)
		{
			SetTargetPosition(m_waypoints.Dequeue());
		}
	}
}
