/*
 * Drives a goalkeeper while it guards its goal. Each frame StateUpdate picks a target point, then
 * either moves the keeper toward it or hands control to another state (chase, dive, snatch,
 * possession) through TriggerState. The target comes from CalculateTargetPoint. Movement goes
 * through UpdateGoalKeeperPosition, which pulls targets beyond the goal line back onto it, clamps
 * them to the patrol area and turns the keeper to face the ball. PerformNarrowAdapt,
 * CheckForCloseBalls and SnatchBall handle balls travelling across the goal at a shallow angle.
 * StateEnter and StateLeave bracket the state with the AI's StartTendGoal and EndTendGoal.
 */
using System;
using UnityEngine;
using Velverix.Utilities;

/// <summary>
/// State object keyed by EGoalKeeperState; its decisions read the Ball.Instance singleton each
/// frame instead of keeping ball state of their own.
/// </summary>
public class GKTendGoal : IState<GoalKeeperAI.EGoalKeeperState>
{
    /// <summary>
    /// The AI whose player, goal, areas and physics every method here reads; set once by the
    /// constructor.
    /// </summary>
    public GoalKeeperAI m_goalKeeperAI;


    public GKTendGoal(GoalKeeperAI ai)
    {
        m_goalKeeperAI = ai;
    }


    public override void StateEnter()
    {
        m_goalKeeperAI.StartTendGoal();   
    }


    public override void StateUpdate()
    {
        Ball ball = Ball.Instance;
        // Set to the goal-line centre when a sequence is running, when the keeper was the last to
        // touch a loose ball, when a teammate holds the ball, or when the ball is out or in the
        // goal; otherwise CalculateTargetPoint supplies it.
        Vector2 target;

        //if something's going-on, keep-the-ball-out!
        if (GameManager.HasInstance && GameManager.Instance.GetSequenceOverseer.IsRunningAnySequence ||
            (ball.IsLoose && ball.LastPlayerInPossession == m_goalKeeperAI.Player) ||
            (ball.PlayerInPossession != null && ball.PlayerInPossession != m_goalKeeperAI.Player && ball.PlayerInPossession.Team == m_goalKeeperAI.Player.Team) ||
            ball.IsOut || GameGlobals.BallOut.BallIsInGoal)      //goal-keepers engine is confused when the ball is out, 
        {                                                        //and goal-keeper ends up in the middle of the pitch (ultimate fail!)
                                                                        //therefore...to address these failure cases, we do the following...

            target = m_goalKeeperAI.Goal.GoalLineCenterPoint;
        }
        else
        {
            // In the decision tree below, most branches either trigger a new state and return, or
            // fall through to the single move order at the end of the method.
            target = CalculateTargetPoint(m_goalKeeperAI, ball);

            if (ball.IsOut == false)
            {
                // True only for a ball lying on the ground with no vertical speed; it decides a
                // snatch inside the goal area.
                bool needsToSnatch = (ball.Height == 0f && ball.ZVelocity == 0f);
                if (ball.PlayerInPossession == m_goalKeeperAI.Player)
                {
                    //if by some miracle the goal keeper ends up in possession; release him!
                    TriggerState(GoalKeeperAI.EGoalKeeperState.InBallPossession);
                }
                else
                {
                    // While a pass to the keeper is under way and both ball and keeper are inside
                    // the penalty area, the keeper only receives the ball this frame and is given
                    // no move order.
                    if (m_goalKeeperAI.Player.IsReceivingPass)
                    {
                        //if the goal-keeper is telling the ball about how well they roll it out
                        //let's not mess with this part of the process
                        if (m_goalKeeperAI.Goal.PenaltyArea.Contains(ball.Position) &&
                            m_goalKeeperAI.Goal.PenaltyArea.Contains(m_goalKeeperAI.Player.Physics.Position))
                        {
                            m_goalKeeperAI.Player.Physics.ReceiveBall();
                            return;
                        }
                    }

                    // Branches on where the target lies, not where the ball is: a goal-area target
                    // leads to a chase, a narrow adapt, a dive or a snatch.
                    if (m_goalKeeperAI.GoalArea.Contains(target))
                    {
                        // within goal area
                        if (ball.IsLoose)
                        {
                            // Dot product of the ball's unit direction with the goal's
                            // ReflectNormal: near 0 means the ball travels across the goal,
                            // negative means it moves against the normal. Example: 0.1 takes the
                            // narrow-angle branch, -0.6 triggers a dive, and 0.6 matches neither
                            // branch.
                            float directionSimilarity = Vector2.Dot(ball.Velocity.normalized, m_goalKeeperAI.Goal.ReflectNormal);
                            if (ball.IsStill2D)
                            {
                                //ball is already in penalty area, GO get it
                                TriggerState(GoalKeeperAI.EGoalKeeperState.ChaseBall);
                            }
                            else if (Mathf.Abs(directionSimilarity) <= 0.25f)
                            {
                                // narrow angle to goal

                                if (PerformNarrowAdapt()) { /* do nothing */ }
                            }
                            else if (directionSimilarity <= 0f)
                            {
                                TriggerState(GoalKeeperAI.EGoalKeeperState.Dive);
                            }

                            // Every loose-ball case returns here, so the keeper gets no new
                            // desired position this frame, even when no state was triggered.
                            return;
                        }
                        else if (needsToSnatch)
                        {
                            // Reached only when the ball is not loose and lies flat on the ground.
                            TriggerState(GoalKeeperAI.EGoalKeeperState.SnatchBall);
                            return;
                        }
                    }
                    else
                    {
                        // The target is outside the goal area, so a grounded loose ball inside the
                        // penalty area turns into a race for the ball.
                        if (ball.IsLoose)
                        {
                            //get ball 
                            if (m_goalKeeperAI.Goal.PenaltyArea.Contains(ball.Position) && 
                                ball.Height == 0f && ball.ZVelocity == 0f)
                            {
                                if (ball.IsStill2D == false)
                                {
                                    // Extends the ball's path far along its velocity (velocity
                                    // times 100), so that this stretch can be tested against the
                                    // goal line.
                                    Vector2 collisionPoint = ball.CollisionPoint + ball.Velocity * 100f;
                                    // The goal line is modelled as a segment 200 units wide,
                                    // centred on the goal-line centre.
                                    Vector2 goalTargetP1 = m_goalKeeperAI.Goal.GoalLineCenterPoint - new Vector2(100f, 0f);
                                    Vector2 goalTargetP2 = m_goalKeeperAI.Goal.GoalLineCenterPoint + new Vector2(100f, 0f);
                                    Vector2 intersectionPoint;
                                    if (MathHelper.LineIntersectionPoint(goalTargetP1, goalTargetP2, ball.CollisionPoint, collisionPoint, out intersectionPoint))
                                    {
                                        // A positive time means the ball can still reach the
                                        // crossing point, so the keeper keeps its current course
                                        // and gets no new target this frame.
                                        if (ball.TimeToCoverDistance(intersectionPoint) > 0f)
                                        {
                                            //we're already running that way, so leave goal keeper where he is
                                            return;
                                        }
                                    }
                                }

                                // Closest teammate to the ball, not counting the keeper. The
                                // keeper chases only if it beats both this teammate and the
                                // nearest opponent; a missing player counts as slower.
                                Player teamPlayer = m_goalKeeperAI.Player.Team.FindClosestPlayer(ball.Position, false, m_goalKeeperAI.Player, false);
                                if (teamPlayer == null || 
                                    m_goalKeeperAI.Physics.TimeToCoverDistance(ball.Position) < teamPlayer.Physics.TimeToCoverDistance(ball.Position))
                                {
                                    Team opposingTeam = TeamManager.Instance.GetOpposingTeam(m_goalKeeperAI.Player.Team);
                                    Player opponentPlayer = opposingTeam.FindClosestPlayer(ball.Position, false, null, false);
                                    if (opponentPlayer == null || 
                                        m_goalKeeperAI.Physics.TimeToCoverDistance(ball.Position) < opponentPlayer.Physics.TimeToCoverDistance(ball.Position))
                                    {
                                        //no field player is quicker, so chase it
                                        TriggerState(GoalKeeperAI.EGoalKeeperState.ChaseBall);
                                    }
                                }
                                // Runs even after ChaseBall was triggered, so the keeper still
                                // gets a move order toward the target this frame.
                                UpdateGoalKeeperPosition(m_goalKeeperAI, ball, target);
                                return;
                            }
                        }

                        // outside the goal area
                        if (ball.IsLoose)
                        {
                            //there are times where, even though the goal keeper cannot tell they're running into the 
                            //penalty area; they do it anyway
                            if (m_goalKeeperAI.Goal.PenaltyArea.Contains(target))
                            {
                                // Same narrow-angle test as in the goal area, but here a failed
                                // adapt falls through to the normal move order below.
                                float directionSimilarity = Vector2.Dot(ball.Velocity.normalized, m_goalKeeperAI.Goal.ReflectNormal);
                                if (Mathf.Abs(directionSimilarity) <= 0.25f)
                                {
                                    // narrow angle to goal
                                    if (PerformNarrowAdapt())
                                    {
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        UpdateGoalKeeperPosition(m_goalKeeperAI, ball, target);
    }


    public override void StateLeave()
    {
        m_goalKeeperAI.EndTendGoal();
    }

    /// <summary>
    /// Target for this frame: the ball position by default, the goal-line centre when the ball is
    /// out, and for an airborne loose ball a sideways shift along x.
    /// </summary>
    public static Vector2 CalculateTargetPoint(GoalKeeperAI goalKeeperAI, Ball ball)
    {
        Vector2 target = ball.Position;
        if (ball.IsOut)
        {
            //for cases where the goal keeper doesn't step in early enough when shot occurs very close to the goal
            target = goalKeeperAI.Goal.GoalLineCenterPoint;
        }
        else if (ball.IsLoose && ball.Height > 0f)
        {
            //airborne ball...calculate distance offset from center of collisions
            Vector2 collisionPointTime = ball.FutureCollisionPoint(0.1f);
            // The shift grows with ball height up to 1.5. It is doubled and negated when the
            // keeper stands at a lower x than the ball's collision point predicted 0.1 ahead.
            // Example: height 0.8 gives -1.6 or +0.8 in x; height 3 is capped to -3 or +1.5.
            Vector2 dir = new Vector2(Mathf.Min(1.5f, ball.Height), 0f);
            target += (goalKeeperAI.Physics.Position.x < collisionPointTime.x)?  -dir * 2f : dir;
        }

        return target;
    }


    /// <summary>
    /// Handles a ball crossing the goal at a shallow angle. A close ball is snatched; otherwise the
    /// keeper intercepts where the ball reaches its height, if it can get there first. Returns true
    /// when it acted.
    /// </summary>
    private bool PerformNarrowAdapt()
    {
        Ball ball = Ball.Instance;
        PlayerMovement playerPhysics = m_goalKeeperAI.Physics;
        bool isOnTheNoseGoingAtYou = Mathf.Abs(playerPhysics.Position.x - ball.Position.x) <= playerPhysics.Radius;

        bool isCloseBall = CheckForCloseBalls();
        if(isCloseBall)
        {
            SnatchBall();
            return true;
        }
        else
        {
            Vector2 target = Vector2.zero;
            // PositionAtHeight gives the point where the ball passes the keeper's current height
            // radius. The keeper goes there only if it arrives before the ball, and the move is
            // unrestricted so the patrol area cannot clamp the intercept.
            if (ball.PositionAtHeight(playerPhysics.CurrentHeightRadius, out target, false) &&
                playerPhysics.TimeToCoverDistance(target) < ball.TimeToCoverDistance(target, false))
            {
                UpdateGoalKeeperPosition(m_goalKeeperAI, ball, target, false);
                m_goalKeeperAI.Physics.UpdateFacingDirection(ball.Position);
                return true;
            }
            else
            {
                // Debug marker for an intercept point that was not found or not reachable in time.
                DebugUtility.DrawCrudeCircle(target, 0.5f, Color.yellow);
            }
        }

        return false;
    }

    /// <summary>
    /// The ball counts as close when half its height is within the keeper's reach and the ground
    /// distance between the two collision points is at most two normal player radii.
    /// </summary>
    private bool CheckForCloseBalls()
    {                                                   
        Ball ball = Ball.Instance;
        if (m_goalKeeperAI.Physics.IsWithinPlayerHeight(ball.Height * 0.5f) == false)
        { 
            return false;
        }

        float dist = (ball.CollisionPoint - m_goalKeeperAI.Physics.CollisionPoint).magnitude;
        return dist <= PlayerMovement.NormalRadius * 2f;
    }

    /// <summary>
    /// Puts the ball at the keeper's collision point, gives the keeper possession if it lacks it,
    /// grounds the ball and switches to InBallPossession. Does nothing while the ball is out or in
    /// the goal.
    /// </summary>
    private void SnatchBall()
    {
        Ball ball = Ball.Instance;
        if (ball.IsOut == false && GameGlobals.BallOut.BallIsInGoal == false)
        {
            m_goalKeeperAI.GotPass = false;                                         //goal-keeper doesn't want to report he did something... yet
            ball.SetPosition(m_goalKeeperAI.Physics.CollisionPoint, true);
            if (ball.PlayerInPossession != m_goalKeeperAI.Player)
            {
                ball.AssignPlayerInPossession(m_goalKeeperAI.Player);
            }
            ball.Height = 0f;

            TriggerState(GoalKeeperAI.EGoalKeeperState.InBallPossession);
        }
    }

    public static void UpdateGoalKeeperPosition(GoalKeeperAI goalKeeperAI, Ball ball, Vector2 targetPoint, bool restrict = true)
    {
        // A target beyond the goal line's y (below it for a left-side keeper, above it otherwise)
        // is replaced by the point where the line from the ball to that target crosses the
        // 200-unit goal-line segment. If they do not intersect, the original target stays.
        if((goalKeeperAI.Player.IsOnLeftSide && targetPoint.y < goalKeeperAI.Goal.GoalLineCenterPoint.y) ||
           (goalKeeperAI.Player.IsOnLeftSide == false && targetPoint.y > goalKeeperAI.Goal.GoalLineCenterPoint.y))
        {
            Vector2 point1 = goalKeeperAI.Goal.GoalLineCenterPoint - new Vector2(100f, 0f);
            Vector2 point2 = point1 + new Vector2(200f, 0f);
            DebugUtility.DrawCrudeCircle(targetPoint, 0.5f, Color.black);
            Vector2 intersectionPoint;
            if (MathHelper.LineIntersectionPoint(point1, point2, ball.CollisionPoint, targetPoint, out intersectionPoint))
            {
                targetPoint = intersectionPoint;
            }
        }

        // In this class, restrict is false only for the intercept move from PerformNarrowAdapt.
        if (restrict)
        {
            goalKeeperAI.RestrictPositionToPatrolArea(ref targetPoint);
        }
        // Sets the desired point and starts running, then turns the keeper to face the ball rather
        // than the running direction.
        goalKeeperAI.Physics.SetDesiredPosition(targetPoint);
        goalKeeperAI.Physics.RunTowardsDesiredPosition();
        goalKeeperAI.Physics.UpdateFacingDirection(ball.Position);
    }
}
