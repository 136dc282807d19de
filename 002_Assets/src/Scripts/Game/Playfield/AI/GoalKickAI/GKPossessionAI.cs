/*
 * A goalkeeper holding the ball turns toward the pitch centre, counts WaitTime down on each call,
 * then passes, or goal-kicks with probability 0.25 or when no pass is found.
 */
using System;
using UnityEngine;

public class GKPossessionAI : GoalKickAI
{
	private Single m_waitTime = 2.5f;
	private Single m_goalKickProbability = 0.25f;
	
	public override void Setup (Player player, Vector2 targetPosition)
	{
		base.Setup (player, targetPosition);
		player.Physics.UpdateFacingDirection(GameGlobals.Pitch.CenterPoint);
	}
	
	/// <summary>
	/// Returns true while still waiting and false on the call where the pass or kick is made.
	/// </summary>
	public override Boolean WaitForAction ()
	{
		if (WaitTime > 0) {
			WaitTime -= Time.deltaTime;
		} 
		// This is defined by AI probability
		else
		{
		    DoPassOrGoalGick (m_player, m_goalKickProbability);
		    return false;
		}
		
		
		return true;
	}
	
	
	private void DoGoalKick ()
	{
		Ball.Instance.GoalKick (m_player);
	}
}
