/*
 * Goalkeeper state that makes the keeper follow a loose, moving ball in play sideways while the
 * ball's collision point is inside its own penalty area, and otherwise switches to TendGoal.
 */
using Velverix.Utilities;
using UnityEngine;

public class GKAdaptToTeam : IState<GoalKeeperAI.EGoalKeeperState>
{
	public GoalKeeperAI m_goalKeeperAI;

	public GKAdaptToTeam(GoalKeeperAI ai)
	{
		m_goalKeeperAI = ai;
	}

	public override void StateEnter()
	{
	}

	public override void StateUpdate()
	{
		Ball instance = Ball.Instance;
		if (!instance.IsLoose || instance.IsOut || instance.Velocity.sqrMagnitude == 0f)
		{
			TriggerState(GoalKeeperAI.EGoalKeeperState.TendGoal);
		}
		else if (m_goalKeeperAI.Goal.PenaltyArea.Contains(instance.CollisionPoint))
		{
			Vector2 targetPosition = instance.Position;
			// Keeping the keeper's own y means only the x coordinate follows the ball.
			targetPosition.y = m_goalKeeperAI.Player.Physics.Position.y;
			GKTendGoal.UpdateGoalKeeperPosition(m_goalKeeperAI, instance, targetPosition, false);
		}
	}
}
