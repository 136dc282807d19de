/*
 * Chases the ball inside the goal area with a doubled collision radius, which StateLeave restores,
 * until the keeper gains the ball or it leaves the area or enters the goal.
 */
using Velverix.Utilities;

public class GKSnatchBall : IState<GoalKeeperAI.EGoalKeeperState>
{
    public GoalKeeperAI m_goalKeeperAI;
    
    private float m_baseRadius;

    public GKSnatchBall(GoalKeeperAI ai)
    {
        m_goalKeeperAI = ai;
    }
    
    public override void StateEnter ()
    {
        m_baseRadius = m_goalKeeperAI.Physics.Radius;
        m_goalKeeperAI.Physics.Radius *= 2;
    }
    
    public override void StateUpdate ()
    {
        Ball ball = Ball.Instance;
		
		if( !m_goalKeeperAI.Goal.GoalArea.Contains(ball.Position) || GameGlobals.BallOut.BallIsInGoal)
		{
			TriggerState(GoalKeeperAI.EGoalKeeperState.TendGoal);
		}
	    else if( ball.PlayerInPossession == m_goalKeeperAI.Player )
		{
			TriggerState(GoalKeeperAI.EGoalKeeperState.InBallPossession);
		}
		else if( !ball.IsLoose )
		{
			// Movement happens only while the ball is not loose; otherwise this update does
			// nothing.
			m_goalKeeperAI.Physics.SetDesiredPosition(ball.CollisionPoint,false);
			
			m_goalKeeperAI.Physics.RunTowardsDesiredPosition();
		}
    }
    
    public override void StateLeave()
    {
        m_goalKeeperAI.Physics.Radius = m_baseRadius;
    }
}
