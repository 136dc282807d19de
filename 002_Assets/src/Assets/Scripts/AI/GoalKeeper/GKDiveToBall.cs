/*
 * Runs a goalkeeper dive as a per-frame state. While the ball moves, the keeper first strafes with
 * GKTendGoal until the ball nears the goal line. It then projects the ball's path onto a segment
 * through the keeper each frame to decide whether to jump, dive now or keep waiting. Once
 * StartInAirDive sets a target point and height, PerformDive raises, holds and drops a virtual
 * height while moving toward the target, and takes the ball on contact. After landing it waits,
 * then hands over to ball possession or goal tending; StartInAirDive is public so other states can
 * start a dive directly.
 */
using Velverix.Utilities;
using UnityEngine;
using Random=UnityEngine.Random;

public class GKDiveToBall : IState<GoalKeeperAI.EGoalKeeperState>
{
    public GoalKeeperAI m_goalKeeperAI;
    
    private float	m_currentHeight;
    private float	m_targetHeight;
    private float	m_heightDelta;
	private bool	m_doStrafe;
    private bool	m_hasReachedPosition;
    private bool	m_hasReachedHeight;
    private bool	m_hasBall;
    private bool	m_hasLanded;
    private float   m_landWaitTime;
    
    /// <summary>
    /// Added to the fall rate each descending frame, so the fall speeds up.
    /// </summary>
    private float   m_fallSpeed = 5;
	
	/// <summary>
	/// Cleared by StartInAirDive; until then StateUpdate keeps re-evaluating the shot in
	/// WaitForDiveStart.
	/// </summary>
	private bool 	m_waitingForOptimalDive = true;
    
    private Vector2 m_diveDirection = Vector2.zero;
    
    public GKDiveToBall(GoalKeeperAI ai)
    {
        m_goalKeeperAI = ai;
    }
    
    public override void StateEnter ()
    {
        // Only the strafe, landing and waiting flags are reset here; the other dive flags are
        // reset when StartInAirDive begins the dive.
        m_doStrafe	        = true;
        m_hasLanded	        = false;
		m_waitingForOptimalDive = true;
        m_landWaitTime      = m_goalKeeperAI.LandStayTime;

        m_currentHeight		= 0.0f;
        
        // A ball last touched by a teammate is not treated as a shot, so the keeper adapts to its
        // own team's play instead of diving.
        Player lastInPossession = Ball.Instance.LastPlayerInPossession;

        if (lastInPossession != null && lastInPossession.Team == m_goalKeeperAI.Player.Team)
        {
            TriggerState(GoalKeeperAI.EGoalKeeperState.AdaptToOwnTeamAction);
            return;
        }
    }
    
    public override void StateUpdate ()
    {
        // Phases run in order: landed wait, strafing, waiting for the dive moment, then diving;
        // the landed and strafing phases return early while they own the frame.
        if (m_hasLanded)
        {
            PerformLanded();
            return;
        }

        if( m_doStrafe )
        {
            if( Ball.Instance.PlayerInPossession == m_goalKeeperAI.Player )
            {
                // We caught the ball before diving
                TriggerState(GoalKeeperAI.EGoalKeeperState.InBallPossession);
                return;
            }
            else if( Ball.Instance.Velocity.sqrMagnitude == 0 )
            {
                // No ball of interest, bail out
                TriggerState(GoalKeeperAI.EGoalKeeperState.TendGoal);
                return;
            }
            else if( PerformStrafe() )
            {
                // We are still strafing
                return;
            }
        }
		
		if( m_waitingForOptimalDive )
		{
			WaitForDiveStart();
		}
		
		// Checked again because WaitForDiveStart may have started the dive this frame, in which
		// case the bail-out and close-ball checks are skipped and PerformDive runs at once.
		if( m_waitingForOptimalDive )
		{
			if ( Ball.Instance.IsOut || Ball.Instance.Velocity.sqrMagnitude <= 0 ||
			     GameGlobals.BallOut.BallIsInGoal )
			{
				// We never dived. Bailing out in case the ball is a bit further away
				TriggerState(GoalKeeperAI.EGoalKeeperState.TendGoal);
				return;
			}
			
			// The ball might be close. Check for contact.
			if( CheckForCloseBalls() )
			{
				// We caught the ball before diving
				TriggerState(GoalKeeperAI.EGoalKeeperState.InBallPossession);
				return;
			}
		}
	
		if( !m_waitingForOptimalDive )
		{
			PerformDive();
		}
	}
	
	private void WaitForDiveStart()
	{
		PlayerMovement gkPhysics  = m_goalKeeperAI.Physics;
		Ball ball = Ball.Instance;
		
		if( ball.IsStill2D )
		{
			TriggerState(GoalKeeperAI.EGoalKeeperState.TendGoal);
			return;
		}
		
		if( ball.IsOut )
		{
			m_goalKeeperAI.EndDive();
			return;
		}

		// The ball's path starts halfway between its position and its collision point and runs 100
		// velocity lengths forward.
		Vector2 ballVectorStart		= ball.Position + ((ball.CollisionPoint - ball.Position) * 0.5f);
		Vector2 ballVectorEnd		= ballVectorStart + ball.Velocity * 100;
		
		// A horizontal segment from 50 units left to 50 units right of the keeper's collision
		// point, at the keeper's y.
		Vector2 goalLine		= gkPhysics.CollisionPoint - new Vector2(50, 0);
		Vector2 goalLineEnd		= goalLine + new Vector2(100, 0);

		Vector2 intersection;
		if( MathHelper.LineIntersectionPoint( goalLine, goalLineEnd, ballVectorStart, ballVectorEnd, out intersection) )
		{
			// An intersection more than 6 units in x from the goal-line center is ignored for this
			// frame, so the keeper keeps waiting.
			if( Mathf.Abs(intersection.x - m_goalKeeperAI.Goal.GoalLineCenterPoint.x) > 6 )
			{
				return;
			}
			
			float timeToGetThere = ball.TimeToCoverDistance(intersection, ball.Velocity.magnitude, true);
			
			//Add a little bit extends to be a little more responsive
			//far post kicks tend to come a bit like this
			intersection += new Vector2(0.5f,0);
			
			// Only the x component is kept, so after normalizing the direction is (1,0), (-1,0),
			// or zero when both x values match.
			m_diveDirection = intersection - gkPhysics.CollisionPoint;
			m_diveDirection.y = 0;
			m_diveDirection.Normalize();
			
			Vector2 garnevikOffset		= gkPhysics.CollisionPoint + m_diveDirection * 1.2f;
			// Keeper time from a point 1.2 units along the dive direction to the intersection,
			// compared below with the ball's arrival time.
			float timeToGetToGarnevikOffset	= gkPhysics.TimeToCoverDistance(garnevikOffset, intersection);
			
			Vector2 ballPos = ball.FuturePosition(timeToGetThere);
			
			Vector2 goalKeeperPosition = gkPhysics.Position;
			
			float ballHeightWhenEntersGkArea	= ball.FutureHeight(timeToGetThere);
			
			// A ball that arrives higher than 1.25 but below the goal height, and within the
			// keeper's radius in x, is met with a jump instead of a dive.
			if( ballHeightWhenEntersGkArea > 1.25f 
			    && Mathf.Abs(goalKeeperPosition.x - ballPos.x) <= gkPhysics.Radius &&
			    ballHeightWhenEntersGkArea < GameGlobals.Pitch.LeftGoal.GoalHeight ) 
			{
				TriggerState(GoalKeeperAI.EGoalKeeperState.Jump);
				return;
			}
			
			// Need to check if we will reach target at all
			if( timeToGetThere <= timeToGetToGarnevikOffset )
			{
				// The ball arrives no later than the keeper, for example 0.4 against 0.6 seconds,
				// so the dive starts now toward the shifted intersection.
				StartInAirDive(intersection, timeToGetToGarnevikOffset);
			}
			else
			{
				// Otherwise the dive still starts if the ball, projected 1.5 times the keeper's
				// time ahead, is at or past the goal-line center y (at or below it for the left
				// side, at or above for the right); if not, waiting continues next frame.
				float futureYPos = ball.FuturePosition(timeToGetToGarnevikOffset * 1.5f).y;
				if( (m_goalKeeperAI.Player.IsOnLeftSide && m_goalKeeperAI.Goal.GoalLineCenterPoint.y >= futureYPos) || 
					(!m_goalKeeperAI.Player.IsOnLeftSide && m_goalKeeperAI.Goal.GoalLineCenterPoint.y <= futureYPos) )
				{
					Debug.LogWarning("EMERGENCY DIVE DIVE DIVE!");

					StartInAirDive(intersection, timeToGetToGarnevikOffset);
				}
			}
		}
		else // The ball is not coming towards us
		{
			TriggerState(GoalKeeperAI.EGoalKeeperState.TendGoal);
		}
	}
	
	/// <summary>
	/// An overrideTargetHeight of -1 or less means the ball's predicted height is used;
	/// forcedDirection replaces the direction computed by WaitForDiveStart.
	/// </summary>
	public void StartInAirDive(Vector2 targetPoint, float timeToGetThere, float overrideTargetHeight = -1, Vector2? forcedDirection = null)
	{
		PlayerMovement gkPhysics = m_goalKeeperAI.Physics;
		Vector2 diveDelta = targetPoint - gkPhysics.CollisionPoint;
		
		// Clamps the target to DiveRange: with a range of 3 and a delta of (4,0), the target
		// becomes 3 units along the same direction.
		if(diveDelta.sqrMagnitude >= m_goalKeeperAI.DiveRange * m_goalKeeperAI.DiveRange)
		{
			targetPoint = gkPhysics.CollisionPoint + diveDelta.normalized * m_goalKeeperAI.DiveRange;
		}
		
		gkPhysics.SetDesiredPosition(targetPoint,false);
		float timeToTargetPointWithStraightLineGuess = gkPhysics.TimeToCoverDistance(gkPhysics.Position + gkPhysics.DiveVector * 0.5f, targetPoint);
		
		// Override value, so that GK dive over walls if needed  (wouldent happen unless diffrent set in settings)
		m_targetHeight	= Mathf.Clamp( overrideTargetHeight > -1 ? overrideTargetHeight :
			Ball.Instance.FutureHeight(timeToGetThere),m_goalKeeperAI.Physics.Radius,
			                      GameGlobals.Pitch.Info.goalHeight * 1.2f);
		
		// The height is clamped between the keeper radius and 1.2 times the goal height before the
		// noise is added, so the result can fall slightly outside that range.
		m_targetHeight += AddHeightNoise();
		
		// dissiredHeight / timeToGetThere
		m_heightDelta	= m_targetHeight /  timeToGetThere;
		// With the rise rate set above, for example a height of 1.5 over 0.5 seconds giving 3 per
		// second, PerformDive reaches the target height at about the ball's arrival time.
		m_currentHeight = 0;

		m_hasReachedPosition = false;
		m_hasReachedHeight = false;
		m_hasBall = false;
		m_hasLanded = false;
		
		// Clearing this hands StateUpdate over to PerformDive.
		m_waitingForOptimalDive = false;
		
		if (forcedDirection.HasValue)
		{
			m_diveDirection = forcedDirection.Value;
		}
		
        // Any non-positive x, including a zero direction, shows the dive as West.
        var diveDirection = m_diveDirection.x > 0
			? (int)UIPlayer.EDirection.East
			: (int)UIPlayer.EDirection.West;
		
        m_goalKeeperAI.GoalKeeperUI.SetDiveDirection((UIPlayer.EDirection)diveDirection); 

		// While strafing is still on, PerformStrafe has not called StartDive, so it is called
		// here.
		if( m_doStrafe )
		{
			m_goalKeeperAI.StartDive();
			m_doStrafe = false;
		}
	}
	
	private bool PerformStrafe()
	{
		Ball ball = Ball.Instance;
		
		// Uses the ball's position 0.1 seconds ahead; once that reaches or passes the goal-line
		// center y on the keeper's side, strafing ends.
		float currentBallYPos = ball.FuturePosition(0.1f).y;
		float goalKeeperCenterPointY	= m_goalKeeperAI.Goal.GoalLineCenterPoint.y;
		bool playerOnLeftSide   = m_goalKeeperAI.Player.IsOnLeftSide;
		
		if( (playerOnLeftSide && currentBallYPos <= goalKeeperCenterPointY) || 
			(!playerOnLeftSide && currentBallYPos >= goalKeeperCenterPointY) )
		{
			m_doStrafe = false;
		}
		else
		{
			// Until then the keeper keeps positioning itself as in goal tending.
			GKTendGoal.UpdateGoalKeeperPosition(m_goalKeeperAI, ball, GKTendGoal.CalculateTargetPoint(m_goalKeeperAI,ball), true );
		}
		
		if( !m_doStrafe )
		{
			// StartDive runs here when strafing ends, and StartInAirDive then skips it because
			// m_doStrafe is false.
			m_goalKeeperAI.StartDive();
		}
		
		// True means strafing continues, which makes StateUpdate return for this frame.
		return m_doStrafe;
	}
	
	private void PerformDive()
    {
		PlayerMovement gkPhysics  = m_goalKeeperAI.Physics;
        Ball ball = Ball.Instance;
		
		// Kept to detect a height change, so visuals update only on a change or on landing.
		float lastHeigh = m_currentHeight;
        
		// The fall runs only once both height and position are reached; before that the reached
		// height just holds. The rate was zeroed at the peak, so the first falling frame gives 0 +
		// 0 + 5 = 5 and the next gives 5 + 1.25 + 5 = 11.25.
		if( m_hasReachedHeight && m_hasReachedPosition )
		{
			// Negative height

            m_heightDelta += m_heightDelta * 0.25f + m_fallSpeed;
			m_currentHeight -= m_heightDelta * Time.deltaTime;
		}
        else if( !m_hasReachedHeight )
        {       
            // positive height
            m_currentHeight += m_heightDelta * Time.deltaTime;
        }
		
		// Dropping below zero means landing: a held ball or a ball out shortens the remaining wait
		// to at most 0.5 seconds, and movement stops where the keeper stands.
		if( m_currentHeight < 0 )
		{
			m_currentHeight = 0;
			m_hasLanded = true;
			
            if( m_hasBall || ball.IsOut )
            {
                m_landWaitTime = Mathf.Min(0.5f, m_goalKeeperAI.LandStayTime);
            }

			gkPhysics.SetDesiredPosition(gkPhysics.Position, false);
			gkPhysics.Stop(false);
		}
		else if( m_currentHeight >= m_targetHeight )
		{
			// The first time the height is reached, the desired position moves a short step along
			// the dive direction, min(0.5, height * 0.5): at a height of 0.8 the step is 0.4.
			if( !m_hasReachedHeight )
			{
				gkPhysics.SetDesiredPosition(gkPhysics.CollisionPoint + m_diveDirection * Mathf.Min(0.5f, m_currentHeight * 0.5f), false);
			}
			m_hasReachedHeight = true;
			
			// Zeroing the rate holds the height until the position is reached, and the fall then
			// starts from a zero rate.
			m_heightDelta	= 0;
			m_currentHeight	= m_targetHeight;
		}
		
		// While still airborne, a height of zero or less is passed on as 0.1.
		float heightToUse = !m_hasLanded && m_currentHeight <= 0 ? 0.1f : m_currentHeight;
        
		gkPhysics.SetDiveHeight( heightToUse, m_goalKeeperAI.DiveRadius);
		// The movement call's result is negated, so a false return counts as having reached the
		// dive position.
		bool hasReachedDivePosition = !gkPhysics.DiveTowardsDesiredPosition();
		
		if( !m_hasReachedPosition && hasReachedDivePosition )
		{
			m_hasReachedPosition = true;
		}
        
		bool hadBall = m_hasBall;
				
		// Possession can also be gained through other code during the dive; HasBall runs only on
		// the frame it first appears.
		if( !m_hasBall )
		{
			m_hasBall = Ball.Instance.PlayerInPossession == m_goalKeeperAI.Player;
		}
		
		if( !hadBall && m_hasBall )
		{
			HasBall(); // Ball was caught while diving :E
		}
		
		if( m_hasLanded || lastHeigh != m_currentHeight)
		{
			m_goalKeeperAI.UpdateDiveVisuals(m_currentHeight, m_hasBall);
		}
	}
	
	private void PerformLanded()
	{
        // Counts down the landing wait, then hands over to possession or goal tending; until then
        // a keeper without the ball can still pick it up through CheckForCloseBalls.
        m_landWaitTime -= Time.deltaTime;

        if( m_landWaitTime <= 0 )
        {
            if( m_hasBall )
            {
                TriggerState(GoalKeeperAI.EGoalKeeperState.InBallPossession);
            }
            else
            {
                TriggerState(GoalKeeperAI.EGoalKeeperState.TendGoal);
            }
        }
		else if( !m_hasBall )
		{
			CheckForCloseBalls();
		}
	}
	
	public override void StateLeave ()
	{
		Ball ball = Ball.Instance;
		
        ball.SetActiveChildren(true);
		
		// A ball held while the UI still shows a dive is put down at the keeper's collision point,
		// on the ground.
		if( m_hasBall && m_goalKeeperAI.GoalKeeperUI.IsDiving)
		{
			ball.SetPosition(m_goalKeeperAI.Physics.CollisionPoint,true);
			ball.Height = 0;
		}
		
		m_goalKeeperAI.EndDive();
	}
    
	private bool CheckForCloseBalls()
	{
		Ball ball = Ball.Instance;
		
		// After landing only a ball on the ground counts, and the ball's height must be within the
		// keeper's reach.
		if( m_hasLanded && ball.Height > 0 || !m_goalKeeperAI.Physics.IsWithinPlayerHeight(ball.Height)  )
		{
			return false;
		}
		
		bool retVal = false;
		
		// The catch distance is twice the normal player radius, measured between collision points.
		if( ( ball.CollisionPoint - m_goalKeeperAI.Physics.CollisionPoint ).magnitude <= PlayerMovement.NormalRadius * 2 )
		{
			// Inside the range to catch the ball
			HasBall();
			retVal = true;
		}
		
		return retVal;
	}
	
	private void HasBall()
	{
		Ball ball = Ball.Instance;
		
		// The ball is taken only while it is in play and not in the goal: it is snapped to the
		// keeper, possession is assigned, its child objects are hidden and its height is zeroed.
		// Otherwise a keeper holding it releases it.
		if( !ball.IsOut && !GameGlobals.BallOut.BallIsInGoal )
		{
			m_goalKeeperAI.GotPass = false;
			ball.SetPosition(m_goalKeeperAI.Physics.CollisionPoint,true);
			if( ball.PlayerInPossession != m_goalKeeperAI.Player )
			{
				ball.AssignPlayerInPossession(m_goalKeeperAI.Player);
			}
			ball.SetActiveChildren(false);
			ball.Height = 0;
			
			m_hasBall = true;
			m_goalKeeperAI.UpdateDiveVisuals(m_currentHeight, true);
		}
		else if( ball.PlayerInPossession == m_goalKeeperAI.Player )
		{
			ball.ReleaseBall();
		}
	}

	private float AddHeightNoise()
	{
		GameSettings.Settings baseSettings = GameSettings.Current;
        // The noise size is the minimum plus a random part that shrinks with technique: with a
        // minimum of 0.1, a maximum of 0.5 and technique 0.6, it is 0.1 plus up to 0.2, and
        // technique 1 gives just the minimum.
        float heightNoise = baseSettings.diveHeightNoiseMin + (m_goalKeeperAI.Technique01 == 1? 0 : Random.Range(0,baseSettings.diveHeightNoiseMax * (1.0f-m_goalKeeperAI.Technique01)));
		
		// The sign is chosen with even odds, so the dive ends up either higher or lower than the
		// clamped height.
		return Random.Range(0, 1.0f) < 0.5f ? heightNoise : -heightNoise;
	}
}
