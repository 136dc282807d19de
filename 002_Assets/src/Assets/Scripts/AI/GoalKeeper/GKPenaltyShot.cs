/*
 * Drives the goalkeeper during a penalty shootout. The keeper stands at the shootout goal's line
 * center and picks a dive side, either from a player tap or at random. When an opponent shoots, it
 * starts a dive through the dive state or returns to tending goal.
 */
using UnityEngine;
using Velverix.Utilities;

public class GKPenaltyShot : IState<GoalKeeperAI.EGoalKeeperState>
{
	public GoalKeeperAI m_goalKeeperAI;

	Vector2 m_diveDirection = Vector2.zero;
	public GKPenaltyShot(GoalKeeperAI ai)
	{
		m_goalKeeperAI = ai;
	}
	
	public override bool ShouldRunStateUpdate()
	{
		// Outside a shootout the state hands back to goal tending.
		if (!GameManager.HasInstance || !GameManager.Instance.PenaltyShootout)
		{
			TriggerState(GoalKeeperAI.EGoalKeeperState.TendGoal);
			return false;
		}
		return true;
	}
	
	public override void StateEnter ()
	{
		GameManager gm = GameManager.Instance;
		if (gm.PenaltyShootoutGoal == null)
		{
			// Entering without a shootout goal throws.
			throw new UnityException("NO GOAL FFS!");
		}
		m_goalKeeperAI.SetGoal(gm.PenaltyShootoutGoal);
		m_goalKeeperAI.Physics.SetDesiredPosition(m_goalKeeperAI.Goal.GoalLineCenterPoint,false);
		Ball.EventBallShot += OnBallShot;

        if( m_goalKeeperAI.Player.IsPCPlayer ) 
        {
            m_diveDirection = Vector2.zero;
            InputWrapper.EventTap += OnGotTap;
        }
        else
        {
            // An AI keeper stays put one time in five and otherwise picks left or right with even
            // odds.
            if( Random.Range( 0.0f, 1.0f ) < 0.2f )
            {
                m_diveDirection = Vector2.zero;
            }
            else
            {
                m_diveDirection.y = 0;
                m_diveDirection.x = Random.Range(0.0f,1.0f) <= 0.5f ? -1 : 1;
                
            }
        }
		
	}
	
	public override void StateUpdate ()
	{
		m_goalKeeperAI.Physics.RunTowardsDesiredPosition();
	}
	
	public override void StateLeave ()
	{
		// Removing a handler that was never added has no effect, so both handlers are removed
		// unconditionally.
		InputWrapper.EventTap -= OnGotTap;
		Ball.EventBallShot -= OnBallShot;	
		m_goalKeeperAI.GoalKeeperUI.OverrideAnimations();
	}
	
	void OnGotTap( Gesture gesture )
	{
		// Only the x offset of the tap from the keeper is kept, giving (1,0), (-1,0), or zero for
		// a tap at the keeper's x.
		m_diveDirection = new Vector2(
			MathHelper.ConvertInputPosToWorld(gesture).x - m_goalKeeperAI.Physics.Position.x, 0 ).normalized;
	}
	
	void OnBallShot( Player player, Vector2 ballPosition, Vector2 direction, float force )
	{
		if (player.Team == m_goalKeeperAI.Player.Team)
		{
			return;
		}
		
		if (m_diveDirection != Vector2.zero)
		{
			float range = m_goalKeeperAI.Goal.GoalFrame.width * 0.5f;
			
			// Integer Random.Range excludes the maximum, so heightRange is 0, 1 or 2, giving half,
			// a quarter, or all of the goal height minus two post radii and the ball radius.
			int heightRange = Random.Range(0,3);
			
			float height = GameGlobals.Pitch.Info.goalHeight - GameGlobals.Pitch.Info.goalPostRadius * 2 - Ball.Instance.Radius;
			
			if( heightRange == 0 )
			{
				// region 1
				height *= 0.5f;
			}
			else if (heightRange == 1)
			{
				// region 2
				height *= 0.25f;
			}

			// The dive aims half the goal-frame width toward the chosen side.
			Vector2 diveTarget = m_goalKeeperAI.Physics.Position + m_diveDirection * range;
			
			float timeToGetThere = m_goalKeeperAI.Physics.TimeToCoverDistance(diveTarget);
			
			// The dive state is entered before StartInAirDive sets its target.
			TriggerState(GoalKeeperAI.EGoalKeeperState.Dive);

			m_goalKeeperAI.DiveState.StartInAirDive(diveTarget, timeToGetThere,height,m_diveDirection);
		}
		else
		{
			TriggerState(GoalKeeperAI.EGoalKeeperState.TendGoal,1);
		}
	}
}
