/*
 * Runs a goalkeeper jump as a per-frame state. A virtual height rises at a fixed rate to a target
 * taken from the ball's height, then falls with growing speed until landing, and any possession
 * gained in the air is recorded. After a short landing wait, or as soon as the ball is held, End
 * hands over to ball possession or goal tending. A three-second cap also ends the state.
 */
using Velverix.Utilities;
using UnityEngine;

public class GKJump : IState<GoalKeeperAI.EGoalKeeperState>
{
    public GoalKeeperAI m_goalKeeperAI;

    private float   m_currentHeight; // [0...targetHeight]
    private bool    m_reachedTarget;
    private bool    m_hasLanded;
    private bool    m_hasBall;
    private bool    m_hasIncreasedHeight;
    private float   m_targetHeight; // [0,.....]
    private float   m_heightDelta;
    private float   m_landWaitTime;
	
	private float   m_fallSpeed = 5;

    public GKJump(GoalKeeperAI ai)
    {
        m_goalKeeperAI = ai;
    }

    public override void StateEnter ()
    {
        m_currentHeight	 		= 0.0f;
        m_hasBall				= false;
        m_reachedTarget			= false;
        m_hasLanded				= false;
        m_hasIncreasedHeight	= false;

        // Rise rate of 15 per second; the landing wait is a quarter of the normal one.
        m_heightDelta			= 15;
        m_landWaitTime          = m_goalKeeperAI.LandStayTime * 0.25f;
        Ball ball = Ball.Instance;
        
        float futureBallHeight  = ball.FutureHeight(0.1f);
        // The target is the higher of the current ball height and its height 0.1 seconds ahead,
        // clamped between 0.5 and 1.2 times the goal height.
        m_targetHeight			= Mathf.Clamp( (futureBallHeight > ball.Height) ? futureBallHeight : ball.Height,
			                                  0.5f, GameGlobals.Pitch.Info.goalHeight * 1.2f);  // Add a little bit of extra height

        m_goalKeeperAI.StartJump();
    }

    public override void StateUpdate ()
    {
        if( m_hasLanded )
        {
            PerformLand();
        }
        else            
        {
            PerformJump();
        }

        // Ends the state after 3 seconds, whatever the phase.
        if( TimeInCurrentState >= 3 )
        {
            End();
        }
    }

    private void PerformLand()
    {
		m_goalKeeperAI.Physics.UpdateFacingDirection(GameGlobals.Pitch.CenterPoint);
		
	    m_landWaitTime -= Time.deltaTime;
        // A held ball ends the landing wait at once.
        if( m_landWaitTime <= 0 || m_hasBall )
        {
            End();
        }
    }

    private void PerformJump()
    {
        PlayerMovement gkPhysics = m_goalKeeperAI.Physics;

        // While falling, the rate starts at 5 and grows each frame: 5 + 1.25 + 5 = 11.25, then
        // 11.25 + 2.81 + 5 = 19.06.
        if( m_reachedTarget )
        {
            // Negative height

            m_heightDelta += m_heightDelta * 0.25f + m_fallSpeed;
            m_currentHeight -= m_heightDelta * Time.deltaTime;
        }
        else 
        {
            // positive height
            m_currentHeight += m_heightDelta * Time.deltaTime;
        }
        
        if( m_currentHeight >= m_targetHeight )
        {
            // A target under 1 is raised once by 0.5 before the peak counts, so 0.7 becomes 1.2
            // and the rise continues.
            if( m_hasIncreasedHeight || m_targetHeight >= 1 )
            {
                m_reachedTarget		= true;
                m_hasIncreasedHeight = true;

			    m_heightDelta		= m_fallSpeed;
                m_currentHeight		= m_targetHeight;
            }
            else
            {
                m_targetHeight += 0.5f;
                m_hasIncreasedHeight = true;
            }
        }
        else if( m_currentHeight < 0 )
        {
            // Landing calls EndJump here, and End calls it again when the state ends.
            m_currentHeight = 0;
            m_hasLanded		= true;

            m_goalKeeperAI.EndJump();
        }

        if( !m_hasBall )
        {
            bool hasBall = Ball.Instance.PlayerInPossession == m_goalKeeperAI.Player;
            if( hasBall )
            {
                m_hasBall			= true;
                m_goalKeeperAI.GotPass	= false;
                // Play "HasBallWhileJumping" animation
                m_goalKeeperAI.GoalKeeperUI.CaughtBallWhileJumping();

                Ball.Instance.SetActiveChildren(false);
            }
        }

        gkPhysics.SetPlayerHeight(m_currentHeight,Ball.Instance.InAirHeight * 0.5f);
    }

    private void End()
    {
        m_goalKeeperAI.EndJump();

        if( m_hasBall )
        {
            TriggerState(GoalKeeperAI.EGoalKeeperState.InBallPossession);
        }
        else
        {
            TriggerState(GoalKeeperAI.EGoalKeeperState.TendGoal);
        }
    }
	
	public override void StateLeave ()
	{
		Ball ball = Ball.Instance;

		ball.SetActiveChildren(true);

		// A held ball is put down at the keeper's collision point with zero height; the ball's
		// child objects are shown again in every case.
		if( m_hasBall )
		{
			ball.SetPosition(m_goalKeeperAI.Physics.CollisionPoint,true);
			ball.Height = 0;
		}
	}
}
