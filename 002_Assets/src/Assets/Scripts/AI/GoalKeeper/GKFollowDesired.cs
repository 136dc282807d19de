/*
 * Each update moves the goalkeeper toward whatever desired position other code has set on its
 * physics.
 */
using UnityEngine;
using Velverix.Utilities;

public class GKFollowDesired : IState<GoalKeeperAI.EGoalKeeperState>
{	
    public GoalKeeperAI m_goalKeeperAI;
    
    public GKFollowDesired(GoalKeeperAI ai)
    {
        m_goalKeeperAI = ai;
    }
    
	public override void StateUpdate ()
	{
        m_goalKeeperAI.Physics.RunTowardsDesiredPosition();
	}
}
