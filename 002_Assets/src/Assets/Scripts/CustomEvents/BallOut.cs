/*
 * Watches the ball each frame and turns its leaving the pitch into match events: throw-in, corner
 * kick, goal kick, goal or half over, plus post hits and close calls. When an outcome is found,
 * ActivateWaitForTrigger marks the ball out, deactivates the team AIs and releases the ball.
 * EventBallOut fires at once, and throw-ins, corners, goal kicks and half over are held in
 * m_eventToTrigger. Update then slows the ball until it is still, fires the held event and
 * switches itself off through TurnChecksOnOff(false), so TurnChecksOnOff(true) is needed before
 * any further checks run. While enabled, it also bounces the ball off the outer walls and goal
 * nets and keeps a scored ball inside the goal.
 */
using UnityEngine;

[RequireComponent(typeof(Ball))]
public class BallOut : MonoBehaviour
{
    public enum EBallOutType
    {
        Throwin,
        CornerKick,
        GoalMade,
        GoalKick,
        HalfOver,
    }

    /// <summary>
    /// EventBallOut fires as soon as an outcome is detected, as do EventGoalMade, EventHitPost and
    /// EventCloseCall; EventThrowIn, EventCornerKick, EventGoalKick and the HalfOver call of
    /// EventBallOut run later through m_eventToTrigger.
    /// </summary>
    public event System.Action<EBallOutType> EventBallOut;
    public event System.Action<Team, Player> EventGoalMade;
    public event System.Action<Team, Vector2> EventThrowIn;
    public event System.Action<Team, Vector2> EventCornerKick;
    public event System.Action<Team, Vector2, Rect> EventGoalKick;
    public event System.Action<Vector3> EventHitPost;
    public event System.Action<Player, bool> EventCloseCall;
    public event System.Action<bool> EventChecksTurnedOnOff;

    /// <summary>
    /// When set, Update fires the held event on the next frame without waiting for the ball to
    /// stop, then clears this flag; m_ballIsOut stays set, so later frames still slow the ball and
    /// turn checks off once it is still, and the already cleared event does not fire twice.
    /// </summary>
    public bool m_triggerEventInstant = false;
    /// <summary>
    /// Lets a short-side exit that is beyond neither goal count as beyond the left goal instead of
    /// logging an error.
    /// </summary>
    public bool m_tutorialOutTrigger = false;

    private Ball            m_ball = null;
    /// <summary>
    /// Last player to touch the ball, captured when it is out of bounds; it decides throw-in team
    /// and corner versus goal kick, and the throw-in lambda reads it only when it runs.
    /// </summary>
    private Player          m_latestBallController = null;
    private bool            m_ballIsOut = false;
    private bool            m_ballIsInGoal = false;
    /// <summary>
    /// Goal the ball entered; CheckWallBounce uses it to keep the ball inside that goal's
    /// IngoalArea until Update clears it after the held event.
    /// </summary>
    private Goal            m_scoredGoal = null;
    /// <summary>
    /// Deferred event, cleared by TriggerEvent and by TurnChecksOnOff(true), so at most one is
    /// pending.
    /// </summary>
    private System.Action   m_eventToTrigger = null;

    //! Prevents insta-goal if ball bounced off of a goal post.
    private bool m_hitPostPostponeChecks = false;
    //! The ball is currently moving back towards the field after hitting the post.
    private bool m_hitPostIsMovingBackIn = false;

    //-----------------------------------------------------

    public bool BallIsInGoal    { get { return m_ballIsInGoal; } }
    public bool BallIsOut       { get { return m_ballIsOut; } }
    //-----------------------------------------------------

    private void Awake()
    {
        // Registered globally; UIBall reads BallIsInGoal through it for sorting.
        GameGlobals.BallOut = this;

        m_ball = GetComponent<Ball>();
    }

    private void Update()
    {
        if (m_ballIsOut)
        {
            if (m_triggerEventInstant)
            {
                TriggerEvent();
                m_triggerEventInstant = false;
            }
            else
            {
                Ball ball = Ball.Instance;

                // The held event only fires once the ball has stopped, and checks are switched off
                // first so no new outcome is detected during the stoppage.
                if (ball.IsStill3D)
                {
                    TurnChecksOnOff(false);
                    TriggerEvent();
                    m_ballIsOut = false;
                    m_scoredGoal = null;
                    m_triggerEventInstant = false;
                }
                else
                {
                    // Damping scales with frame time: at 60 fps deltaTime is about 0.0167, so each
                    // frame keeps about 99.6% of the speed, roughly 78% after one second.
                    float speedReduction = 0.25f * Time.deltaTime;

                    ball.Velocity -= ball.Velocity * speedReduction;
                    ball.ZVelocity -= ball.ZVelocity * speedReduction;
                }
            }
        }
        else
        {
            CheckBallPosition();
        }

        // Wall and goal-net bounces are checked while the ball is out too, as long as this
        // component is enabled.
        if (!GameGlobals.Pitch.Bounds.Contains(m_ball.Position))
        {
            CheckWallBounce();
        }
    }

    private void TriggerEvent()
    {
        if (m_eventToTrigger != null)
        {
            // During a penalty shootout the held event is dropped, but it is still cleared below.
            if (!GameManager.HasInstance || !GameManager.Instance.PenaltyShootout)
            {
                m_eventToTrigger.Invoke();
            }
        }

        m_eventToTrigger = null;
    }

    /// <summary>
    /// Setting enabled starts or stops Update and thus every check here; switching on also resets
    /// all out, goal and post state so detection starts fresh.
    /// </summary>
    public void TurnChecksOnOff(bool on, bool activateAIs = true)
    {
        enabled = on;

        if (EventChecksTurnedOnOff != null)
        {
            EventChecksTurnedOnOff(on);
        }

        if (on)
        {
            m_eventToTrigger = null;
            m_ballIsOut = false;
            m_ballIsInGoal = false;
            m_hitPostPostponeChecks = false;
            m_hitPostIsMovingBackIn = false;

            if (activateAIs && TeamManager.HasInstance)
            {
                TeamManager.Instance.ActivateTeamAIs(false);
            }
        }
    }

    /// <summary>
    /// Decides the outcome for the current frame, using x for the side lines and y for the goal
    /// ends, with the left goal at low y.
    /// </summary>
    private void CheckBallPosition()
    {
        Vector3 ballPos = m_ball.Position;
        Pitch pitch = GameGlobals.Pitch;

        bool onLeftField = ballPos.y < pitch.CenterPoint.y;
        // The collision point is moved a quarter of the ball height towards the centre line, so
        // the ball must get that much further past the end line; with height 2 on the left half it
        // shifts by +0.5 in y.
        Vector2 collisionPoint = m_ball.CollisionPoint + new Vector2(0f, m_ball.Height * ((onLeftField) ? 0.25f : -0.25f));

        //--- CHECK IN BOUNDS ----------------

        if (pitch.Bounds.Contains(ballPos))
        {
            // Being back in bounds ends any post-bounce state.
            m_hitPostPostponeChecks = false;
            m_hitPostIsMovingBackIn = false;

            if (GameManager.HasInstance && GameManager.Instance.WaitingOnBallOut)
            {
                //*** HALF IS OVER CHECK ***

                Player player = m_ball.PlayerInPossession;

                // Inside either penalty area nothing happens. Because && binds tighter than ||,
                // the half ends when the ball is loose within 15 units of the centre line in y, or
                // held by a non-keeper; a keeper holding it outside the area, or a loose ball
                // farther out, lets play continue.
                if (pitch.LeftGoal.PenaltyArea.Contains(m_ball.Position) || pitch.RightGoal.PenaltyArea.Contains(m_ball.Position))
                {
                    //! Goal keeper got the ball.
                }
                else if (player == null && Mathf.Abs(m_ball.Position.y - pitch.CenterPoint.y) <= 15.0f
                    || player != null && !player.IsGoalKeeper)
                {
                    //! Half is over.
                    ActivateWaitForTrigger();
                    // Half over fires on the next Update without waiting for the ball to stop.
                    m_triggerEventInstant = true;
                    m_eventToTrigger = () =>
                    {
                        if (EventBallOut != null)
                        {
                            EventBallOut(EBallOutType.HalfOver);
                        }
                    };
                }
            }

            // Returning here skips all out-of-bounds checks.
            return;
        }

        //--- CHECK OUT OF BOUNDS ----------------

        m_latestBallController = Ball.Instance.LastPlayerToTouch;

        // Without a last toucher nothing is marked out, so this warning repeats each frame until
        // one is set.
        if (m_latestBallController == null)
        {
            Debug.LogWarning("Ball is out but no known last player is set!");
            return;
        }

        // While this flag holds, the corner and goal-kick branch below is skipped. After a keeper
        // touch it stays set only while the ball moves towards the field (positive y on the left
        // half, negative on the right); for anyone else it clears once the ball stops.
        if (m_hitPostIsMovingBackIn)
        {
            if (m_latestBallController.IsGoalKeeper)
            {
                m_hitPostIsMovingBackIn = (onLeftField) ?
                    (Vector3.Dot(Vector3.up, m_ball.Velocity.normalized) > 0.0f) :
                    (Vector3.Dot(Vector3.down, m_ball.Velocity.normalized) > 0.0f);
            }
            else if (m_ball.IsStill2D)
            {
                m_hitPostIsMovingBackIn = false;
            }
        }
        
        // Side line crossed: the throw-in is placed on the crossed line's x.
        if (ballPos.x <= pitch.Bounds.xMin || ballPos.x >= pitch.Bounds.xMax)
        {
            //! Ball passed out on the long sides.
            TriggerThrowIn((ballPos.x <= pitch.Bounds.xMin) ? pitch.Bounds.xMin : pitch.Bounds.xMax);
        }
        else if (collisionPoint.y <= pitch.Bounds.yMin || collisionPoint.y >= pitch.Bounds.yMax)
        {
            //! Ball passed out on the short sides.

            bool leftPostSimpleHit = false;
            bool leftPostComplexHit = false;
            bool leftPostNonGoal = false;
            Vector3 leftPostHitDirection = Vector3.zero;

            bool rightPostSimpleHit = false;
            bool rightPostComplexHit = false;
            bool rightPostNonGoal = false;
            Vector3 rightPostHitDirection = Vector3.zero;

            // Only a collision point at least 0.5 past an end line counts; between 0 and 0.5 past,
            // no goal, post or corner decision is made this frame, since the out flags below stay
            // false.
            bool closeToDeathGoal = (collisionPoint.y + 0.5f <= pitch.Bounds.yMin || collisionPoint.y - 0.5f >= pitch.Bounds.yMax);

            // Only the goal on the ball's half is tested; the out flags are filled only by the
            // CheckGoal call that runs.
            if (onLeftField && closeToDeathGoal
                && pitch.LeftGoal.CheckGoal(Ball.Instance, m_hitPostPostponeChecks, out leftPostSimpleHit, out leftPostComplexHit, out leftPostHitDirection, out leftPostNonGoal))
            {
                //! Goool!
                TriggerGoal(false);
            }
            else if (!onLeftField && closeToDeathGoal
                && pitch.RightGoal.CheckGoal(Ball.Instance, m_hitPostPostponeChecks, out rightPostSimpleHit, out rightPostComplexHit, out rightPostHitDirection, out rightPostNonGoal))
            {
                TriggerGoal(true);
            }
            else
            {
                bool closeCallCaused = false;
                bool ballHitPost = rightPostComplexHit || rightPostSimpleHit || leftPostComplexHit || leftPostSimpleHit;
                if (closeToDeathGoal)
                {
                    //! Just next to the post
                    if (leftPostNonGoal || rightPostNonGoal)
                    {
                        // A near miss next to the post raises a close call, noting whether the
                        // post was hit.
                        TriggerCloseCall(m_ball.LastPlayerInPossession, ballHitPost);
                        closeCallCaused = true;
                    }
                }

                if (ballHitPost)
                {
                    // Post events are reported only on first contact; m_hitPostPostponeChecks
                    // stays set until the ball is back in bounds, and is also passed to CheckGoal.
                    // Complex hits win over simple ones, and the right post over the left.
                    if (!m_hitPostPostponeChecks)
                    {
                        if (!closeCallCaused)
                        {
                            TriggerCloseCall(m_ball.LastPlayerInPossession, true);
                        }

                        //! Hit the post.
                        if (rightPostComplexHit)
                        {
                            TriggerHitPost(rightPostHitDirection);
                        }
                        else if (leftPostComplexHit)
                        {
                            TriggerHitPost(leftPostHitDirection);
                        }
                        else if (rightPostSimpleHit)
                        {
                            TriggerHitPost(rightPostHitDirection);
                        }
                        else if (leftPostSimpleHit)
                        {
                            TriggerHitPost(leftPostHitDirection);
                        }
                    }

                    m_hitPostPostponeChecks = true;
                    // Marks the ball as returning when it moves away from the post it hit,
                    // negative y at the right goal and positive y at the left.
                    m_hitPostIsMovingBackIn = ((rightPostComplexHit || rightPostSimpleHit) && Vector3.Dot(Vector3.down, m_ball.Velocity.normalized) > 0.0f)
                        || ((leftPostComplexHit || leftPostSimpleHit) && Vector3.Dot(Vector3.up, m_ball.Velocity.normalized) > 0.0f);
                }
                else if (closeToDeathGoal && !m_hitPostIsMovingBackIn)
                {
                    bool leftTeamGoal = false;
                    if (pitch.IsPointBeyondGoal(ballPos, true))
                    {
                        leftTeamGoal = true;
                    }
                    else if (pitch.IsPointBeyondGoal(ballPos, false))
                    {
                        leftTeamGoal = false;
                    }
                    else if (m_tutorialOutTrigger)
                    {
                        leftTeamGoal = true;
                    }
                    else
                    {
                        //! Error. Should never happen!
                        Debug.LogError("Ball passed out (short side) without causing a goal, corner or goal kick!");
                        // Returning here leaves the ball not out and player input enabled.
                        return;
                    }

                    // If the last toucher's side matches the goal's side, the other team gets a
                    // corner; otherwise TriggerGoalKick gets the flag for the goal's team. For
                    // example, a right-side player putting the ball past the left goal gives
                    // TriggerGoalKick(true), the left team and its penalty area.
                    if (leftTeamGoal && m_latestBallController.IsOnLeftSide
                        || !leftTeamGoal && !m_latestBallController.IsOnLeftSide)
                    {
                        //! Team of ball controller defends leftTeamGoal
                        TriggerCorner(!m_latestBallController.IsOnLeftSide);
                    }
                    else
                    {
                        //! Team of ball controller attacks leftTeamGoal
                        TriggerGoalKick(!m_latestBallController.IsOnLeftSide);
                    }
                }
            }
        }

        // Once any branch above marked the ball out, player input is switched off.
        if (m_ballIsOut && PlayerController.Instance.enabled)
        {
            PlayerController.Instance.enabled = false;
        }
    }

    /// <summary>
    /// Three cases, in priority order: a scored ball is kept in its goal, a ball crossing the outer
    /// bounds is reflected, and a ball entering a goal's volume from outside bounces off the back
    /// or side netting.
    /// </summary>
    private void CheckWallBounce()
    {
        Vector2 ballPos = m_ball.Position;
        Pitch pitch = GameGlobals.Pitch;
        Rect outerBounds = pitch.OuterBounds;

        //! Hit the air wall. Reflect the ball.
        if (m_ballIsInGoal && m_scoredGoal != null)
        {
            //! Prevent the ball from leaving the goal again.
            Vector2 futurePos = m_ball.FuturePosition(Time.deltaTime);
            // If next frame's position would leave the goal area, the ball is pushed back: along
            // ReflectNormal at twice its length if it is still inside, otherwise towards the area
            // centre at speed 5.
            Vector2 futureCPoint = m_ball.FutureCollisionPoint(Time.deltaTime);

            //! Check if the future position is still within the goal.
            if (!m_scoredGoal.IngoalArea.Contains(futurePos))
            {
                if (m_scoredGoal.IngoalArea.Contains(ballPos))
                {
                    m_ball.Velocity = m_scoredGoal.ReflectNormal * 2.0f;
                    m_ball.ZVelocity = (-m_ball.Height) * 2.0f;
                }
                else
                {
                    //! Very fast! Make way back into goal.
                    m_ball.Velocity = (m_scoredGoal.IngoalArea.center - ballPos).normalized * 5.0f;
                    // ZVelocity of twice the negative height pulls the ball down towards the
                    // ground.
                    m_ball.ZVelocity = (-m_ball.Height) * 2.0f;
                }
            }
        }
        else if (!outerBounds.Contains(ballPos))
        {
            //! Left the field through the side of the field, bounce off the slanted wall.
            if (outerBounds.Contains(Ball.Instance.PrevPosition))
            {
                // Reflection only happens on the frame the ball crosses; the normal points from
                // the midpoint of the crossed edge to the pitch centre, and 0.65 is passed as the
                // bounce factor.
                Vector2 centerPoint = pitch.CenterPoint;
                Vector2 reflectNormal = Vector2.zero;

                if (ballPos.x <= outerBounds.xMin)
                {
                    reflectNormal = (centerPoint - new Vector2(outerBounds.xMin, outerBounds.center.y)).normalized;
                }
                else if (ballPos.x >= outerBounds.xMax)
                {
                    reflectNormal = (centerPoint - new Vector2(outerBounds.xMax, outerBounds.center.y)).normalized;
                }
                else if (ballPos.y <= outerBounds.yMin)
                {
                    reflectNormal = (centerPoint - new Vector2(outerBounds.center.x, outerBounds.yMin)).normalized;
                }
                else if (ballPos.y >= outerBounds.yMax)
                {
                    reflectNormal = (centerPoint - new Vector2(outerBounds.center.x, outerBounds.yMax)).normalized;
                }

                m_ball.Reflect2DVelocity(reflectNormal, 0.65f);
            }
        }
        else if (m_ball.Position.y > pitch.Bounds.yMax + 0.5f)
        {
            Goal goal = pitch.RightGoal;
            // Only the frame the ball enters the goal volume, counting height, is handled; where
            // the previous position was decides which net it met.
            if (goal.Contains(ballPos, m_ball.Height) && !goal.Contains(m_ball.PrevPosition, m_ball.Height))
            {
                if (m_ball.PrevPosition.y > goal.LeftGoalPost.yMax)
                {
                    if (Vector3.Dot(m_ball.Velocity.normalized, goal.ReflectNormal) < 0.0f)
                    {
                        // If moving against ReflectNormal, the y velocity is flipped first before
                        // reflecting off the back net.
                        m_ball.Velocity = new Vector2(m_ball.Velocity.x, -m_ball.Velocity.y);
                    }
                    m_ball.Reflect2DVelocity(-goal.ReflectNormal, 0.5f);
                }
                else if (m_ball.PrevPosition.x < goal.LeftGoalPost.xMin)
                {
                    Vector3 reflectNormal = goal.ReflectNormal;
                    // Side nets use ReflectNormal with x and y swapped, the second side also
                    // negating x.
                    m_ball.Reflect2DVelocity(new Vector3(reflectNormal.y, reflectNormal.x), 0.25f);
                }
                else if (m_ball.PrevPosition.x > goal.RightGoalPost.xMax)
                {
                    Vector3 reflectNormal = goal.ReflectNormal;
                    m_ball.Reflect2DVelocity(new Vector3(reflectNormal.y, -reflectNormal.x), 0.25f);
                }
            }
        }
        else if (m_ball.Position.y < pitch.Bounds.yMin - 0.5f)
        {
            Goal goal = pitch.LeftGoal;
            if (goal.Contains(ballPos, m_ball.Height) && !goal.Contains(m_ball.PrevPosition, m_ball.Height))
            {
                if (m_ball.PrevPosition.y < goal.LeftGoalPost.yMin)
                {
                    if (Vector3.Dot(m_ball.Velocity.normalized, goal.ReflectNormal) < 0.0f)
                    {
                        m_ball.Velocity = new Vector2(m_ball.Velocity.x, -m_ball.Velocity.y);
                    }
                    m_ball.Reflect2DVelocity(-goal.ReflectNormal, 0.5f);
                }
                else if (m_ball.PrevPosition.x < goal.LeftGoalPost.xMin)
                {
                    Vector3 reflectNormal = goal.ReflectNormal;
                    m_ball.Reflect2DVelocity(new Vector3(reflectNormal.y, reflectNormal.x), 0.25f);
                }
                else if (m_ball.PrevPosition.x > goal.RightGoalPost.xMax)
                {
                    Vector3 reflectNormal = goal.ReflectNormal;
                    m_ball.Reflect2DVelocity(new Vector3(reflectNormal.y, -reflectNormal.x), 0.25f);
                }
            }
        }
    }

    /// <summary>
    /// The throw-in goes to the opponents of the last toucher, at the crossed side line and the
    /// ball's y when it went out.
    /// </summary>
    private void TriggerThrowIn(float outPosX)
    {
        ActivateWaitForTrigger();
        //! Trigger correct event.

        Vector2 throwInPosition = new Vector2(outPosX, m_ball.Position.y);

        if (EventBallOut != null)
        {
            EventBallOut(EBallOutType.Throwin);
        }

        //! Delay the actual trigger to allow for checking out events and half ending processes.
        m_eventToTrigger = () =>
        {
            if (EventThrowIn != null)
            {
                EventThrowIn(TeamManager.Instance.GetOpposingTeam(m_latestBallController.Team), throwInPosition);
            }
        };
    }

    /// <summary>
    /// Shared first step of every outcome; setting m_ballIsOut is what makes Update wait for the
    /// ball to stop.
    /// </summary>
    private void ActivateWaitForTrigger()
    {
        m_ballIsOut = true;
        TeamManager.Instance.DeactivateTeamAIs();

        Ball.Instance.ReleaseBall();
    }

    private void TriggerGoal(bool goalScoredOnRightSide)
    {
        Ball ball = Ball.Instance;

        //! Right goal scored and ball is moving away from it?
        bool ballMovingAway = Vector2.Dot(ball.Velocity.normalized, (goalScoredOnRightSide) ? -Vector2.up : Vector2.up) > 0.0f;
        // A ball already heading back out (negative y at the right goal, positive at the left) is
        // aimed at a point one unit behind the goal line centre at speed 5.
        if (ballMovingAway)
        {
            Debug.LogWarning("BALL IS HEADING OUT AFTER GOAL!");
            Goal goal = (goalScoredOnRightSide) ? GameGlobals.Pitch.RightGoal : GameGlobals.Pitch.LeftGoal;
            ball.Velocity = (goal.GoalLineCenterPoint + new Vector2(0.0f, (goalScoredOnRightSide) ? 1.0f : -1.0f) - ball.Position).normalized * 5.0f;
        }

        ActivateWaitForTrigger();

        if (EventBallOut != null)
        {
            EventBallOut(EBallOutType.GoalMade);
        }

        //! Prevent re-exit.
        m_ballIsInGoal = true;
        // With m_ballIsInGoal and m_scoredGoal set, CheckWallBounce keeps the ball inside this
        // goal.
        m_scoredGoal = (goalScoredOnRightSide) ? GameGlobals.Pitch.RightGoal : GameGlobals.Pitch.LeftGoal;

        ball.ZVelocity = 0.0f;

        m_triggerEventInstant = true;
        if (EventGoalMade != null)
        {
            Team team = Ball.Instance.LastPlayerInPossession.Team;

            // The goal is credited to the team whose side differs from the goal's side; a
            // right-side player scoring in the right goal credits the left team, while the player
            // passed is still the last possessor.
            if (team.IsLeftSide && !goalScoredOnRightSide ||
                !team.IsLeftSide && goalScoredOnRightSide)
            {
                team = TeamManager.Instance.GetOpposingTeam(team);
            }

            EventGoalMade(team, Ball.Instance.LastPlayerInPossession);
        }
    }

    /// <summary>
    /// The corner side is read before the ball is released; the position comes from the corner
    /// beside the goal opposite the kicking team's own side.
    /// </summary>
    private void TriggerCorner(bool leftTeam)
    {
        bool leftSideOfGoal = GameGlobals.Pitch.IsPointLeftOfGoal(m_ball.Position);

        ActivateWaitForTrigger();

        if (EventBallOut != null)
        {
            EventBallOut(EBallOutType.CornerKick);
        }

        //! Delay the actual trigger to allow for checking out events and half ending processes.
        m_eventToTrigger = () =>
        {
            if (EventCornerKick != null)
            {
                EventCornerKick(TeamManager.Instance.GetTeam(leftTeam), GameGlobals.Pitch.GetCornerPosition(leftSideOfGoal, !leftTeam));
            }
        };
    }

    /// <summary>
    /// The same flag picks both the team and the penalty area sent with the event.
    /// </summary>
    private void TriggerGoalKick(bool leftTeamGoal)
    {
        bool leftSideOfGoal = GameGlobals.Pitch.IsPointLeftOfGoal(m_ball.Position);
        Rect penaltyArea = (leftTeamGoal) ? GameGlobals.Pitch.LeftGoal.PenaltyArea : GameGlobals.Pitch.RightGoal.PenaltyArea;

        ActivateWaitForTrigger();

        if (EventBallOut != null)
        {
            EventBallOut(EBallOutType.GoalKick);
        }

        //! Delay the actual trigger to allow for checking out events and half ending processes.
        m_eventToTrigger = () =>
        {
            if (EventGoalKick != null)
            {
                EventGoalKick(TeamManager.Instance.GetTeam(leftTeamGoal), GameGlobals.Pitch.GetGoalAreaCornerPosition(leftSideOfGoal, leftTeamGoal), penaltyArea);
            }
        };
    }

    private void TriggerHitPost(Vector3 ballNewDirection)
    {
        if (EventHitPost != null)
        {
            EventHitPost(ballNewDirection);
        }
    }

    private void TriggerCloseCall(Player shooter, bool hitPost)
    {
        if (EventCloseCall != null)
        {
            EventCloseCall(shooter, hitPost);
        }
    }
}
