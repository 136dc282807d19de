/*
 * Holds the goalkeeper in possession. On entry it stops the ball and either starts a possession
 * sequence or takes a goal kick. Each update it shoots toward the pitch center once the ball has
 * left the penalty area.
 */
using Velverix.Utilities;
using UnityEngine;

public class GKInBallPossession : IState<GoalKeeperAI.EGoalKeeperState>
{
    public GoalKeeperAI m_goalKeeperAI;
    
    public GKInBallPossession(GoalKeeperAI ai)
    {
        m_goalKeeperAI = ai;
    }
    
	public override bool ShouldRunStateUpdate()
	{
		// Losing possession sends the keeper back to tending goal and skips this update.
		if( Ball.Instance.PlayerInPossession != m_goalKeeperAI.Player )
		{
			TriggerState(GoalKeeperAI.EGoalKeeperState.TendGoal);
			return false;
		}
		
		return true;
	}
		
	public override void StateEnter ()
	{
		Ball ball = Ball.Instance;
		
		ball.StopBall(m_goalKeeperAI.Player);
		m_goalKeeperAI.Player.Stop(true);
		
		// A ball last held by a teammate counts as a pass.
		m_goalKeeperAI.GotPass	= ball.PreviousPlayerInPossession != null && ball.PreviousPlayerInPossession.Team == m_goalKeeperAI.Player.Team;
		m_goalKeeperAI.GoalKeeperUI.Reset(true);
		// With a manager and no pass, a possession sequence starts; otherwise the ball is kicked
		// at once, except for a PC player receiving a pass while a manager exists, where neither
		// happens.
		if ( GameManager.HasInstance && 
			 !m_goalKeeperAI.GotPass )
		{
			GameManager.Instance.GetSequenceOverseer.StartSequence(ESequenceType.GKPossessionSequence,
				new GoalKickParams(m_goalKeeperAI.Player.Team, m_goalKeeperAI.Player.Physics.CollisionPoint,
				m_goalKeeperAI.Goal.PenaltyArea));
		}
		else if ( !GameManager.HasInstance || !m_goalKeeperAI.Player.IsPCPlayer )
		{
			ball.GoalKick(m_goalKeeperAI.Player);
		}
	}
	
	public override void StateUpdate ()
	{
		Ball ball = Ball.Instance;
		if( !m_goalKeeperAI.Goal.PenaltyArea.Contains(ball.Position) )
		{
            Vector2 pitchCenter = GameGlobals.Pitch.CenterPoint;
            m_goalKeeperAI.Player.RequestShoot((pitchCenter - m_goalKeeperAI.Physics.Position).normalized,pitchCenter,Ball.EShotForce.High,0);
		}
		else
		{
			// Just run normal :T
			m_goalKeeperAI.Player.Physics.SetDesiredPosition(ball.Position,false);
			m_goalKeeperAI.Player.Physics.UpdateFacingDirection(ball.Position);
		}
	}
}
