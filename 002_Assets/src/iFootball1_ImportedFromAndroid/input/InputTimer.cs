/*
 * Records the latest ball event (pass, high pass, shot, slide-tackle shot) from the static Ball
 * events, and the latest player input made while the ball is loose, so that the two can be
 * combined into a first-time action. InputReceived stores the input and returns the action it
 * would give right now. PerformSpecialAction later uses up the stored input once, and
 * GetFutureSpecialAction previews it without using it up. All three go through
 * ResultingActionType, the one mapping from input type and ball event to a PlayerController
 * action. Ball-out and possession events clear part of the stored state so that old input does not
 * fire later.
 */
using UnityEngine;

public class InputTimer : MonoBehaviour
{
    public enum EActionType
    {
        None,
        Pass,
        HighPass,
        Shot,
        SlideTackleShot,
        Dribble,
        CornerKick,
    }

    private Player      m_kicker;
    private Player      m_intendedTarget;
    /// <summary>
    /// -1 means no kick has been recorded; the pass, shot and slide-tackle handlers set it to
    /// Time.time.
    /// </summary>
    private float       m_kickTimeStamp = -1f;
    /// <summary>
    /// -1 means no input is pending. PerformSpecialAction treats any negative value as nothing to
    /// use up, and resets it to -1 after using it.
    /// </summary>
    private float       m_inputTimeStamp = -1f;
    private Vector2     m_inputDirection = Vector2.zero;
    /// <summary>
    /// Starts as Tap rather than None, so GetFutureSpecialAction called before any input or reset
    /// gives a tap-based action.
    /// </summary>
    private PlayerController.EInputType m_lastInputReceived = PlayerController.EInputType.Tap;
    private float       m_lastSwipeStrength;
    private float       m_lastSwipeCurveAngle;
    private EActionType m_lastActionTaken;

    public float KickTimeStamp { get { return m_kickTimeStamp; } }
    public float LastSwipeStrength { get { return m_lastSwipeStrength; } }
    public float LastSwipeCurveAngle { get { return m_lastSwipeCurveAngle; } }
    public EActionType LastActionTaken { get { return m_lastActionTaken; } }
    public Vector2 InputDirection { get { return m_inputDirection; } }
    
    //--------------------------------------------
    // BUILT IN UNITY FUNCTIONS
    //--------------------------------------------

    private void Start()
    {
        // Static events hold a reference to this handler, so each subscription here is removed in
        // OnDestroy.
        Ball.EventBallPassed += OnBallPassed;
        Ball.EventBallPassedHigh += OnBallPassedHigh;
        Ball.EventBallShot += OnBallShot;
        Ball.EventBallShotSlideTackle += OnBallSlideTackleShot;
        Ball.EventBallPossessionChanged += OnBallPossessionChanged;
        // BallOut may be absent, so it is null-checked both here and in OnDestroy.
        if (GameGlobals.BallOut != null)
        {
            GameGlobals.BallOut.EventBallOut += OnBallOut;
        }
    }

    private void OnDestroy()
    {
        Ball.EventBallPassed -= OnBallPassed;
        Ball.EventBallPassedHigh -= OnBallPassedHigh;
        Ball.EventBallShot -= OnBallShot;
        Ball.EventBallShotSlideTackle -= OnBallSlideTackleShot;
        Ball.EventBallPossessionChanged -= OnBallPossessionChanged;
        if (GameGlobals.BallOut != null)
        {
            GameGlobals.BallOut.EventBallOut -= OnBallOut;
        }
    }

    //--------------------------------------------
    // EVENT HANDLERS
    //--------------------------------------------

    private void OnBallOut(BallOut.EBallOutType obj)
    {
        // A ball going out clears the pending action, the input and the time stamp, but keeps
        // m_intendedTarget and the kick data.
        Flush();
    }

    private void OnBallPossessionChanged(Player player, Player previousPlayer)
    {
        // With no intended target, or nobody holding the ball, the stored input is dropped so no
        // first-time action follows. If the ball went to a team other than the target's, only the
        // target is cleared and the input type stays. PerformSpecialAction then passes
        // tappedPlayer as false.
        if (m_intendedTarget == null || player == null)
        {
            m_lastInputReceived = PlayerController.EInputType.None;
        }
        else if (m_intendedTarget.Team != player.Team)
        {
            m_intendedTarget = null;
        }
    }

    private void OnBallPassed(Player passer, Player receiver, Vector2? passDestination)
    {
        // A ground pass records the passer and receiver and stamps the kick time.
        m_lastActionTaken = EActionType.Pass;
        m_kicker = passer;
        m_intendedTarget = receiver;
        m_kickTimeStamp = Time.time;
    }

    private void OnBallPassedHigh(Player receiver)
    {
        // Only high passes aimed at a PC player are recorded. Even then the kicker and kick time
        // stamp are left unchanged.
        if (receiver == null || receiver.IsPCPlayer == false)
        {
            return;
        }

        m_lastActionTaken = EActionType.HighPass;
        m_intendedTarget = receiver;
    }

    private void OnBallShot(Player shooter, Vector2 ballPosition, Vector2 direction, float force)
    {
        // A shot leaves m_intendedTarget as it was and only records the shooter and time.
        m_lastActionTaken = EActionType.Shot;
        m_kicker = shooter;
        m_kickTimeStamp = Time.time;
    }

    private void OnBallSlideTackleShot(Player shooter)
    {
        m_lastActionTaken = EActionType.SlideTackleShot;
        m_kicker = shooter;
        m_kickTimeStamp = Time.time;
    }

    //--------------------------------------------
    // PUBLIC METHODS
    //--------------------------------------------

    public void CornerKickPerformed()
    {

    }

    /// <summary>
    /// Swipe strength and curve angle are stored on every call, even when the ball is not loose, so
    /// the LastSwipe properties always reflect the latest swipe.
    /// </summary>
    public PlayerController.EActionType InputReceived(PlayerController.EInputType inputType, Vector2 inputDirection, float swipeStrength = 0, float swipeCurveAngle = 0)
    {
        // A zero-length swipe is only logged; processing continues with it.
        if (inputType == PlayerController.EInputType.Swipe && inputDirection.sqrMagnitude == 0.0f)
        {
            Debug.LogError("No swipe length!");
        }

        m_lastSwipeStrength = swipeStrength;
        m_lastSwipeCurveAngle = swipeCurveAngle;
        // Input counts only while the ball is loose. Otherwise the stored input becomes None, so
        // this call returns None.
        if (Ball.Instance.IsLoose)
        {
            m_lastInputReceived = inputType;
            m_inputTimeStamp = Time.time;
            m_inputDirection = inputDirection;

            // The target is the controlled player first, or the team's best positioned player when
            // the team has no receiver. In every other case the previous target is kept.
            if (PlayerController.HasInstance && PlayerController.Instance.ControlledPlayer != null)
            {
                m_intendedTarget = PlayerController.Instance.ControlledPlayer;
            }
            else if (TeamManager.HasInstance && TeamManager.Instance.PlayerControlledTeam.Receiver == null)
            {
                m_intendedTarget = TeamManager.Instance.PlayerControlledTeam.BestPositionedPlayer;
            }

            // After a shot or corner kick a swipe acts as aftertouch: its direction is snapped to
            // a compass direction and sent to Ball.AfterTouch. If that returns true, the input is
            // dropped so the swipe is not also read as a first-time shot.
            if (m_lastActionTaken == EActionType.CornerKick || m_lastActionTaken == EActionType.Shot)
            {
                if (inputType == PlayerController.EInputType.Swipe)
                {
                    Vector2 direction = MathHelper.DetermineCompassDirection(inputDirection);

                    bool wasPassed = Ball.Instance.AfterTouch(direction, swipeStrength, m_lastActionTaken == EActionType.Pass);
                    if (wasPassed)
                    {
                        m_lastInputReceived = PlayerController.EInputType.None;
                    }
                }
            }
        }
        else
        {
            m_lastInputReceived = PlayerController.EInputType.None;
        }

        // The preview passes tappedPlayer as false, so a tap here always maps to FirstTimeDribble.
        return ResultingActionType(m_lastInputReceived, m_lastActionTaken, false);
    }

    /// <summary>
    /// The out values are filled before the early return, so callers get a -1 time stamp when
    /// nothing is pending. Using up the input clears the time stamp and the last action but keeps
    /// m_lastInputReceived. The old action is copied first so the mapping still sees it.
    /// </summary>
    public PlayerController.EActionType PerformSpecialAction(Player player, out Vector2 actionDirection, out float actionTimeStamp)
    {
        actionDirection = m_inputDirection;
        actionTimeStamp = m_inputTimeStamp;
        EActionType lastActionTaken = m_lastActionTaken;
        if (m_inputTimeStamp < 0)
        {
            return PlayerController.EActionType.None;
        }

        m_inputTimeStamp = -1;

        m_lastActionTaken = EActionType.None;
        return ResultingActionType(m_lastInputReceived, lastActionTaken, m_intendedTarget != null);
    }

    /// <summary>
    /// Reads the state without changing it; the caller says whether a player was tapped.
    /// </summary>
    public PlayerController.EActionType GetFutureSpecialAction(bool tappedPlayer)
    {
        return ResultingActionType(m_lastInputReceived, m_lastActionTaken, tappedPlayer);
    }

    /// <summary>
    /// Examples: a swipe after HighPass gives Heading, and a swipe after any other action gives
    /// FirstTimeShot. A tap on a player after HighPass gives HeadingPass. Hold gives
    /// FirstTimeHoldPass whatever the action was, and None or Drag give None.
    /// </summary>
    private PlayerController.EActionType ResultingActionType(PlayerController.EInputType lastInputreceived, EActionType lastActionTaken, bool tappedPlayer)
    {
        switch (lastInputreceived)
        {
            case PlayerController.EInputType.None:
                {
                    return PlayerController.EActionType.None;

                }
            case PlayerController.EInputType.Tap:
                {
                    if (tappedPlayer)
                    {
                        if (lastActionTaken == EActionType.HighPass)
                        {
                            return PlayerController.EActionType.HeadingPass;
                        }
                        else
                        {
                            return PlayerController.EActionType.FirstTimePass;
                        }
                    }
                    else
                    {
                        return PlayerController.EActionType.FirstTimeDribble;
                    }
                }
            case PlayerController.EInputType.Swipe:
                {
                    if (lastActionTaken == EActionType.HighPass)
                    {
                        return PlayerController.EActionType.Heading;
                    }
                    else
                    {
                        return PlayerController.EActionType.FirstTimeShot;
                    }
                }
            case PlayerController.EInputType.Hold:
                {
                    return PlayerController.EActionType.FirstTimeHoldPass;
                }
            case PlayerController.EInputType.Drag:
                {
                    return PlayerController.EActionType.None;
                }
            default:
                break;
        }

        return PlayerController.EActionType.None;
    }

    /// <summary>
    /// Clears the target, input and action but leaves the input time stamp, so PerformSpecialAction
    /// can still pass its time check and then returns None.
    /// </summary>
    public void ResetTarget()
    {
        m_intendedTarget = null;
        m_lastInputReceived = PlayerController.EInputType.None;
        m_lastActionTaken = EActionType.None;
    }

    /// <summary>
    /// Unlike ResetTarget, this clears the time stamp and keeps m_intendedTarget.
    /// </summary>
    private void Flush()
    {
        m_lastActionTaken = EActionType.None;
        m_lastInputReceived = PlayerController.EInputType.None;
        m_inputTimeStamp = -1;
    }
}
