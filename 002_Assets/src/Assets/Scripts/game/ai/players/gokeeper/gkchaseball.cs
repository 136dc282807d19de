/*
 * Goalkeeper chase state: the keeper runs at a loose ball unless a player from either team can
 * reach it sooner, and catches it when it comes close inside the penalty area.
 * ShouldRunStateUpdate sends the keeper back to TendGoal when the ball is out, in goal or a
 * sequence is running. StateUpdate then moves to InBallPossession, takes a goal kick, or keeps
 * chasing.
 */
using Velverix.Utilities;
using UnityEngine;

public class GKChaseBall : IState<GoalKeeperAI.EGoalKeeperState>
{
	public GoalKeeperAI m_goalKeeperAI;

	public GKChaseBall(GoalKeeperAI ai)
	{
		m_goalKeeperAI = ai;
	}

	/// <summary>
	/// Reports false after switching to TendGoal and true otherwise.
	/// </summary>
	public override bool ShouldRunStateUpdate()
	{
		if (Ball.Instance.IsOut || GameGlobals.BallOut.BallIsInGoal || (GameManager.HasInstance && GameManager.Instance.GetSequenceOverseer.IsRunningAnySequence))
		{
			TriggerState(GoalKeeperAI.EGoalKeeperState.TendGoal);
			return false;
		}
		return true;
	}

	public override void StateUpdate()
	{
		Ball instance = Ball.Instance;
		if (instance.PlayerInPossession == m_goalKeeperAI.Player)
		{
			if (m_goalKeeperAI.Goal.PenaltyArea.Contains(instance.Position))
			{
				TriggerState(GoalKeeperAI.EGoalKeeperState.InBallPossession);
			}
			else
			{
				// If the keeper holds the ball outside the penalty area, it takes a goal kick
				// instead of entering the possession state.
				instance.GoalKick(m_goalKeeperAI.Player);
			}
		}
		else if (!instance.IsLoose)
		{
			TriggerState(GoalKeeperAI.EGoalKeeperState.TendGoal);
		}
		else
		{
			// Only balls lower than 0.5 are given up to a faster player, checking the opposing
			// team's best-placed player first and then the keeper's own team, by time to reach the
			// ball's position.
			if (instance.Height < 0.5f)
			{
				Player bestPositionedPlayer = TeamManager.Instance.GetOpposingTeam(m_goalKeeperAI.Player.Team).BestPositionedPlayer;
				if (bestPositionedPlayer != null && bestPositionedPlayer.Physics.TimeToCoverDistance(instance.Position) < m_goalKeeperAI.Physics.TimeToCoverDistance(instance.Position))
				{
					TriggerState(GoalKeeperAI.EGoalKeeperState.TendGoal);
					return;
				}
				bestPositionedPlayer = m_goalKeeperAI.Player.Team.BestPositionedPlayer;
				if (bestPositionedPlayer != null && bestPositionedPlayer.Physics.TimeToCoverDistance(instance.Position) < m_goalKeeperAI.Physics.TimeToCoverDistance(instance.Position))
				{
					TriggerState(GoalKeeperAI.EGoalKeeperState.TendGoal);
					return;
				}
			}
			m_goalKeeperAI.Physics.ChaseBall();
			if (m_goalKeeperAI.Goal.PenaltyArea.Contains(instance.Position))
			{
				CheckForCloseBalls();
			}
		}
	}

	private bool CheckForCloseBalls()
	{
		Ball instance = Ball.Instance;
		// Only balls last touched by an opponent are caught, and only when the keeper can reach
		// half the ball's height.
		if (instance.LastPlayerInPossession.Team == m_goalKeeperAI.Player.Team || !m_goalKeeperAI.Physics.IsWithinPlayerHeight(instance.Height * 0.5f))
		{
			return false;
		}
		bool result = false;
		// The catch reach is two normal player radii between collision points; with a radius of
		// 0.5, balls within 1.0 are caught.
		if ((instance.CollisionPoint - m_goalKeeperAI.Physics.CollisionPoint).magnitude <= PlayerMovement.NormalRadius * 2f)
		{
			HasBall();
			result = true;
		}
		return result;
	}

	private void HasBall()
	{
		Ball instance = Ball.Instance;
		// Attaches the ball to the keeper at ground height; if the ball is already out or in goal,
		// the keeper lets go of it instead when holding it.
		if (!instance.IsOut && !GameGlobals.BallOut.BallIsInGoal)
		{
			m_goalKeeperAI.GotPass = false;
			instance.SetPosition(m_goalKeeperAI.Physics.CollisionPoint, true);
			if (instance.PlayerInPossession != m_goalKeeperAI.Player)
			{
				instance.AssignPlayerInPossession(m_goalKeeperAI.Player);
			}
			instance.SetActiveChildren(false);
			instance.Height = 0f;
		}
		else if (instance.PlayerInPossession == m_goalKeeperAI.Player)
		{
			instance.ReleaseBall();
		}
	}
}
