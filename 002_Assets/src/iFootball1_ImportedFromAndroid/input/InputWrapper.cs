/*
 * Converts EasyTouch callbacks into world-coordinate gestures and republishes them as static
 * events: tap, double tap, long tap, hold, drag, and swipe start, points and end. A touch start
 * resets swipe state. Drag and swipe callbacks collect points once the finger moves
 * m_swipeThreshold from the last stationary position, and an end callback computes the curve and
 * raises EventSwipeEnd. A swipe that turns against its first compass direction ends early and
 * blocks further swipe reading until touch up. Touch-down callbacks detect holds and drags
 * separately, and touch up classifies short, nearly still touches as taps.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Input wrapper.
/// @ note		Wraps the EasyTouch mobile input package and translates all notifications to our coordinates
/// </summary>
public class InputWrapper : MonoBehaviour
{
    public delegate void SwipeEndDelegate(Gesture gesture, Vector2 swipeStart, Vector2 swipeEnd, Vector2 swipeDirection, float swipeTime, float swipeCurveAngle);

    /// <summary>
    /// Receives the full point list of each finished swipe, just before EventSwipeEnd is raised.
    /// </summary>
    public static System.Action<List<Vector2>> EventSwipeEndPositions = null;
    /// <summary>
    /// In OnGotHold, touch-down callbacks from finger 0 no older than this many seconds are
    /// ignored.
    /// </summary>
    public float m_dragHoldTime = 0.15f;
    /// <summary>
    /// World distance from the hold checkpoint that must be passed before a drag step is recorded.
    /// </summary>
    public float m_dragThreshold = 2.0f;
    /// <summary>
    /// Movement in a single touch-down frame above this world distance counts as motion rather than
    /// standing still.
    /// </summary>
    public float m_checkpointUpdateThreshold = 1.0f;
    /// <summary>
    /// World distance used both to begin a swipe and as the largest movement still accepted as a
    /// tap.
    /// </summary>
    public float m_swipeThreshold = 1.0f;
    /// <summary>
    /// Largest gap in seconds between two nearby taps for them to count as a double tap.
    /// </summary>
    public float m_doubleTapThreshold = 0.25f;

    //=============================================================
    // Input handling

    // Notification functions - each one notifies all objects that have subscribed
    public static event System.Action<Gesture> EventTouchUp = null;
    public static event System.Action<Gesture, float, Vector2> EventDrag = null;
    public static event System.Action<Gesture> EventSwipeStart = null;
    public static event System.Action<Gesture> EventSwipe = null;
    public static event SwipeEndDelegate EventSwipeEnd = null;
    public static event System.Action<Gesture> EventTap = null;
    public static event System.Action<Gesture> EventDoubleTap = null;
    public static event System.Action<Gesture> EventLongTap = null;
    public static event System.Action<Gesture> EventHold = null;
    private Vector2 m_gestureStartPosition = Vector3.zero;
    private float m_dragDistance;
    private bool m_dragInitiated = false;
    private Vector2 m_lastStationaryPosition = Vector3.zero;
    private Vector2 m_touchCurrentPosition = Vector3.zero;
    private Vector2 m_dragDirection = Vector3.zero;
    private Vector2 m_holdCheckpointPosition = Vector3.zero;
    private bool m_swipeStarted = false;
    private Vector2 m_swipeEndPosition = Vector3.zero;
    private bool m_swipeInitiated = false;
    /// <summary>
    /// Set by a premature swipe end; OnGotSwipe and OnGotSwipeEnd ignore input until touch up
    /// clears it.
    /// </summary>
    private bool m_swipeTerminated = false;
    /// <summary>
    /// Squared EasyTouch stationary tolerance, cached at touch start and compared with squared
    /// distances.
    /// </summary>
    private float m_stationaryToleranceSq;
    private float m_swipeStartTime;
    private List<Vector2> m_swipePoints;
    /// <summary>
    /// Compass direction of the swipe's first movement; later movement pointing against it ends the
    /// swipe.
    /// </summary>
    private Vector2 m_initSwipeCardinalDir = Vector2.zero;
    private Vector2 m_lastTapPosition = Vector2.zero;
    /// <summary>
    /// Time of the last single tap; set to 0 after a double tap so that a third tap starts a new
    /// sequence.
    /// </summary>
    private float m_lastTapTime = 0;
    private static InputWrapper s_instance = null;

    // singleton code
    public static InputWrapper Instance
    {
        get
        {
            if (s_instance == null)
            {
                // Throws instead of returning null, so check HasInstance first when the object may
                // be missing.
                throw new UnityException("InputWrapper.cs: Missing instance!");
            }

            return s_instance;
        }
    }

    public static bool HasInstance
    {
        get
        {
            return s_instance != null;
        }
    }

    //-----------------------------------------------------------
    // BUILT IN UNITY FUNCTIONS
    //-----------------------------------------------------------
    void Awake()
    {
        if (s_instance != null)
        {
            // A second InputWrapper throws here, leaving the first one registered.
            throw new UnityException("InputWrapper.cs: Only one instance allowed!");
        }
        s_instance = this;
    }

    private void OnEnable()
    {
        // When the player's team is under AI control no EasyTouch handlers are added, so none of
        // this class's events fire.
        if (TeamManager.HasInstance && TeamManager.Instance.IsPlayerUnderAIControl())
            return;

        m_swipeStarted = false;
        EasyTouch.On_TouchStart += OnGotTouchStart;
        EasyTouch.On_TouchUp += OnGotTouchUp;
        // Drag and Swipe both feed OnGotSwipe, and DragEnd and SwipeEnd both feed OnGotSwipeEnd,
        // so either EasyTouch classification runs the same swipe logic.
        EasyTouch.On_Drag += OnGotSwipe;
        EasyTouch.On_Swipe += OnGotSwipe;
        EasyTouch.On_DragEnd += OnGotSwipeEnd;
        EasyTouch.On_SwipeEnd += OnGotSwipeEnd;
        EasyTouch.On_TouchDown += OnGotHold;
    }

    private void OnDisable()
    {
        EasyTouch.On_TouchStart -= OnGotTouchStart;
        EasyTouch.On_TouchUp -= OnGotTouchUp;
        EasyTouch.On_Drag -= OnGotSwipe;
        EasyTouch.On_Swipe -= OnGotSwipe;
        EasyTouch.On_DragEnd -= OnGotSwipeEnd;
        EasyTouch.On_SwipeEnd -= OnGotSwipeEnd;
        EasyTouch.On_TouchDown -= OnGotHold;
        StopAllCoroutines();
    }

    //-----------------------------------------------------------
    // EVENT HANDLERS (from EasyTouch)
    //-----------------------------------------------------------

    void OnGotTouchStart(Gesture gesture)
    {
        // Only the first finger starts a gesture. All trackers are reset to the touch point, and
        // m_swipePoints stays null until the threshold is crossed.
        if (gesture.fingerIndex == 0)
        {
            m_holdCheckpointPosition = m_touchCurrentPosition = m_lastStationaryPosition = MathHelper.ConvertInputPosToWorld(gesture);
            m_gestureStartPosition = MathHelper.ConvertInputPosToWorld(gesture);

            m_swipeStartTime = Time.time;
            m_swipeInitiated = false;
            m_swipePoints = null;
            m_swipeStarted = true;
            m_stationaryToleranceSq = EasyTouch.GetStationnaryTolerance() * EasyTouch.GetStationnaryTolerance();

            if (EventSwipeStart != null)
            {
                EventSwipeStart(gesture);
            }
        }
    }

    /// <summary>
    /// Received when a touch ends.
    /// @param	touch from EasyTouch
    /// </summary>
    private void OnGotTouchUp(Gesture gesture)
    {
        // EventTouchUp is raised before flags are reset and the tap is classified, so listeners
        // such as InputUI run first.
        if (EventTouchUp != null)
        {
            EventTouchUp(gesture);
        }
        
        m_swipeStarted = false;
        m_dragInitiated = false;
        // Taps need exactly one touch. A tap lasts no longer than the long-tap time and moves
        // within m_swipeThreshold in world units, so with 1.0 up to one unit. A long tap lasts
        // longer and moves less than the stationary tolerance.
        if (EasyTouch.GetTouchCount() == 1)
        {
            if ((gesture.actionTime <= GameSettings.Current.longTapTime))
            {
                Vector2 currentPos = MathHelper.ConvertInputPosToWorld(gesture);
                if ((currentPos - m_gestureStartPosition).sqrMagnitude <= m_swipeThreshold * m_swipeThreshold)
                {
                    OnGotTap(gesture, currentPos);
                }
            }
            else if ((gesture.position - gesture.startPosition).sqrMagnitude < m_stationaryToleranceSq)
            {
                OnGotLongTap(gesture);
            }
        }

        // Reset flag to initiate another swipe. There was a problem where a quick succession of swipes was intriducing some jitter into the curvature computations
        // So, instead of allowing quick successions of swipes, we wait for the user to touch up and touch down and enable the swipe reading again
        m_swipeTerminated = false;
    }

    private void OnGotHold(Gesture gesture)
    {
        // Early touch-down frames of finger 0 are skipped; other fingers go straight on.
        if (gesture.actionTime <= m_dragHoldTime && gesture.fingerIndex == 0)
        {
            return;
        }

        // A still finger held past the long-tap time raises EventHold on every such callback and
        // returns, so no drag or swipe start follows.
        if ((gesture.position - gesture.startPosition).sqrMagnitude < m_stationaryToleranceSq && gesture.actionTime > GameSettings.Current.longTapTime)
        {
            if (EventHold != null)
            {
                EventHold(gesture);
            }

            return;
        }
        // The previous frame's position is found by briefly subtracting deltaPosition from
        // gesture.position. The value is then restored so later code and listeners see the
        // unchanged one.
        Vector3 bckup = gesture.position;
        Vector2 currentMouseWorldPos = MathHelper.ConvertInputPosToWorld(gesture);
        gesture.position -= gesture.deltaPosition;
        Vector2 previousMouseWorldPos = MathHelper.ConvertInputPosToWorld(gesture);
        gesture.position = bckup;

        float swipeSizeThisFrame = (currentMouseWorldPos - previousMouseWorldPos).magnitude;
		// Example: checkpoint (0,0), current (3,0) and m_dragThreshold 2 give drag distance 3 and
		// direction (1,0), and the checkpoint moves to (3,0).
		if(swipeSizeThisFrame > m_checkpointUpdateThreshold)
        {
            m_touchCurrentPosition = currentMouseWorldPos;
            m_dragDistance = (m_touchCurrentPosition - m_holdCheckpointPosition).magnitude;
            if (m_dragDistance > m_dragThreshold)
            {
                m_dragDirection = (m_touchCurrentPosition - m_holdCheckpointPosition).normalized;
                m_holdCheckpointPosition = m_touchCurrentPosition;
                m_dragInitiated = true;
            }
        }
        else if (m_swipeStarted == false)
        {
            m_swipeStarted = true;
            m_lastStationaryPosition = currentMouseWorldPos;
            m_swipeStartTime = Time.time;
            m_swipeInitiated = false;
            m_swipePoints = null;
            if (m_swipeTerminated == false)
            {
				if(EventSwipeStart != null)
				{
					EventSwipeStart(gesture);
				}
			}
        }

        // Once started, the drag is reported on every later touch-down callback with the last
        // distance and direction, until touch up clears the flag.
        if (m_dragInitiated && EventDrag != null)
        {
            EventDrag(gesture, m_dragDistance, m_dragDirection);
        }
    }

    void OnGotTap(Gesture gesture, Vector2 currentPos)
    {
        // Example with m_doubleTapThreshold 0.25: nearby taps at 1.00 s and 1.20 s make a double
        // tap, and the time reset to 0 makes a third tap at 1.30 s a single tap.
        bool hasStationaryPointer = ((currentPos - m_lastTapPosition).sqrMagnitude <= m_stationaryToleranceSq);

        if (hasStationaryPointer == true && (Time.time - m_lastTapTime) < m_doubleTapThreshold)
        {
            m_lastTapTime = 0;
            if (EventDoubleTap != null)
            {
                EventDoubleTap(gesture);
            }
        }
        else
        {
            if (EventTap != null)
            {
                EventTap(gesture);
            }
            m_lastTapTime = Time.time;
        }

        m_lastTapPosition = currentPos;
    }

    private void OnGotLongTap(Gesture gesture)
    {
        if (EventLongTap != null)
        {
            EventLongTap(gesture);
        }
    }

    /// <summary>
    /// Received when a finger is dragged along the screen (it can only happen if swipe has NOT ended yet)
    /// @param	gesture from EasyTouch
    /// </summary>
    void OnGotSwipe(Gesture gesture)
    {
        if (m_swipeTerminated)
            return;
        
        Vector2 currentMouseWorldPos = MathHelper.ConvertInputPosToWorld(gesture);

        if (m_swipeInitiated == false)
        {
            // The first stored point is the stationary position, not the point where the threshold
            // was crossed, and the compass direction comes from that first offset.
            if ((currentMouseWorldPos - m_lastStationaryPosition).sqrMagnitude >= (m_swipeThreshold * m_swipeThreshold))
            {
                m_swipeInitiated = true;
                m_swipePoints = new List<Vector2>();
                m_swipePoints.Add(m_lastStationaryPosition);
                m_initSwipeCardinalDir = MathHelper.DetermineCompassDirection((currentMouseWorldPos - m_lastStationaryPosition).normalized);
            }
            else
            {
                return;
            }
        }

        // The direction is measured from the stationary start, not from the previous point. Once
        // there are two points, a negative dot product means more than 90 degrees from the first
        // compass direction. Example: initial (1,0) and offset (-0.5,0.2) end the swipe.
        Vector2 currDir = (currentMouseWorldPos - m_lastStationaryPosition).normalized;
        if (m_swipePoints.Count > 1 && Vector2.Dot(m_initSwipeCardinalDir, currDir) < 0) // base rule: make sure that we do not go against the original direction
        {
            OnGotSwipePrematureEnd(gesture);
        }
        else
        {
            m_swipePoints.Add(currentMouseWorldPos);
            if (EventSwipe != null)
            {
                EventSwipe(gesture);
            }
        }
    }

    void OnGotSwipeEnd(Gesture gesture)
    {
        if (m_swipeTerminated)
            return;

        // A touch that never crossed the swipe threshold raises no swipe-end events.
        if (m_swipeInitiated == false)
        {
            Debug.Log("Swipe too weak");
            return;
        }

        m_swipeStarted = false;
        m_swipeEndPosition = MathHelper.ConvertInputPosToWorld(gesture);
        // The end point closes the list, which always holds at least the stationary start and this
        // point before the curve is computed.
        m_swipePoints.Add(m_swipeEndPosition);

        if (EventSwipeEndPositions != null)
        {
            EventSwipeEndPositions(m_swipePoints);
        }

        float swipeTime = Time.time - m_swipeStartTime;

        Vector2 swipeVector;
        float swipeCurveAngle = CalculateSwipeCurveAngle(m_swipePoints, out swipeVector);

        if (EventSwipeEnd != null)
        {

            // The start reported is the last stationary position, and the direction is the
            // normalized vector recomputed by CalculateSwipeCurveAngle, not the raw start-to-end
            // line.
            EventSwipeEnd(gesture, m_lastStationaryPosition, m_swipeEndPosition, swipeVector.normalized, swipeTime, swipeCurveAngle);
        }
    }

    void OnGotSwipePrematureEnd(Gesture gesture)
    {
        // Runs the normal end first, then blocks further drag and swipe callbacks until touch up
        // resets m_swipeTerminated.
        OnGotSwipeEnd(gesture);
        m_swipeInitiated = false;
        m_swipeTerminated = true;
    }

    float CalculateSwipeCurveAngle(List<Vector2> swipePoints, out Vector2 swipeVector)
    {
        // 'a' is the point where the swipe curves the most
        Vector2 a = (swipePoints[0] + swipePoints[swipePoints.Count - 1]) * 0.5f;
        // o and b are the first and last points; the loop replaces a with the point farthest from
        // line o–b. If every point lies on that line, a stays at the midpoint and the angle is 0.
        Vector2 o = swipePoints[0];
        Vector2 b = swipePoints[swipePoints.Count - 1];
        float greatestCurveDistance = 0;
        float curDist = 0;
        for (int i = 0; i < swipePoints.Count; ++i)
        {
            Vector2 c = swipePoints[i];
            // c is the ith point that has been read from the input
            curDist = MathHelper.PointDistanceToLine(o, b, c);
            if (curDist > greatestCurveDistance)
            {
                a = swipePoints[i];
                greatestCurveDistance = curDist;
            }
        }

        // The chord from o to b serves as the reference for both angles before it is replaced
        // below.
        swipeVector = (b - o);

        // calculate the angle between the middle point of the swipe and the two extremities
        Vector2 oa = a - o;
        Vector2 ab = b - a;
        // Example: o (0,0), b (2,0), a (1,1). Both angles are 45 degrees in size, so the result is
        // 45 with the sign of oAngle, and the returned vector points to the midpoint of a and b,
        // (1.5,0.5).
        float oAngle = MathHelper.AngleSigned(swipeVector, oa, Vector3.forward) * Mathf.Rad2Deg;
        float aAngle = MathHelper.AngleSigned(swipeVector, ab, Vector3.forward) * Mathf.Rad2Deg;

        // average the angles to obtain a spline that comes from a quadratic Bezier curve
        float angle = (Math.Abs(oAngle) + Math.Abs(aAngle)) * 0.5f * Mathf.Sign(oAngle);

        // recalculate the swipe vector to take into account the direction of the "sftest point"
        Vector2 pointMiddle = a + (b - a) * 0.5f;
        swipeVector = pointMiddle - o;
        return angle;
    }
}
