/*
 * Throw-in version of the pass action: the chosen receiver or point gets a throw-in instead of a
 * pass, and the AI throws to the closest teammate.
 */
using UnityEngine;

public class ThrowInAI : PassActionAI
{
	protected override void DoControlledPlayerAction()
	{
		if (m_intendedReceiver != null)
		{
			Ball.Instance.ThrowIn(m_intendedReceiver);
		}
		else
		{
			Ball.Instance.ThrowInToPoint(m_passDestination);
		}
	}

	protected override void DoAIPlayerAction()
	{
		Team team = TeamManager.Instance.TeamMembership(m_player);
		Player playerInPossession = team.FindClosestTeamMate(m_player);
		Ball.Instance.ThrowIn(playerInPossession);
	}
}
