/*
 * Drives a tk2d camera that follows a target transform or the ball across the pitch. It keeps the
 * camera's centre inside a bounding rectangle and eases the zoom factor toward a requested value.
 * Each LateUpdate refreshes the camera matrix, steps the zoom, refreshes the matrix again, moves
 * the camera, and then ticks a four-state machine whose update callbacks set the next target
 * position and clamp rectangle. Ball, throw-in, substitution and ball-out events request zoom
 * changes or swap the clamp rectangle for a shifted one. Initialize must run before the other
 * methods; Awake calls it, and later calls do nothing.
 */
using UnityEngine;
using System.Collections;
using System;
using Velverix.Utilities;

public class CameraFollowTarget : MonoBehaviour
{
    /// <summary>
    /// When set, an axis whose clamp range is inverted (the view is larger than the rectangle)
    /// shifts the target by the range minimum instead of zeroing the range; see
    /// UpdateCameraMovement.
    /// </summary>
    public bool m_nonSymetricContent;
    /// <summary>
    /// Zoom factor for the arena view; it goes through Zoom, so phone platforms scale it further.
    /// </summary>
    public float m_arenaZoom = 0.01f;
    public bool m_useBallFocus = true;
    /// <summary>
    /// Passed unchanged to GameSettings.GetCameraZoom to pick the zoom settings entry.
    /// </summary>
    public int m_overrideZoomIndex = -1;

    private tk2dCamera m_camera;
    private Transform m_targetTransform;
    /// <summary>
    /// Zoom factor before the latest UpdateZoom step; ArenaViewUpdate rolls back to it when the
    /// view leaves the complete bounds.
    /// </summary>
    private float m_lastFrameZoom = 0.0f;
    /// <summary>
    /// True while UpdateZoom is still stepping toward m_desiredZoom; Zoom sets it, and UpdateZoom
    /// or InstantZoom clear it.
    /// </summary>
    private bool m_shouldZoom = false;
    private bool m_initialized = false;

    Rect m_currentCameraBounds = new Rect();
    Rect m_completeBoundingBox = new Rect();
    Rect m_pitchBoundingBox = new Rect();
    /// <summary>
    /// Pitch rectangle moved 40 units toward smaller x; it is the clamp rectangle while the offset
    /// is active.
    /// </summary>
    Rect m_pitchToppedBoundingBox = new Rect();

    /// <summary>
    /// Position eased toward the clamped target and written to the transform on each movement
    /// update.
    /// </summary>
    Vector3 m_newCameraPosition = Vector3.zero;


    private GameSettings.CameraZoom m_zoom;

    private float m_currentCameraZoom = 2;
    private float m_desiredZoom = 1;

    /// <summary>
    /// Range allowed for the camera centre: the clamp rectangle shrunk by half the visible size on
    /// each side.
    /// </summary>
    private Vector2 m_targetPosMin = Vector2.zero;
    private Vector2 m_targetPosMax = Vector2.zero;

    private Vector3 m_targetPosition = Vector3.zero;
    /// <summary>
    /// Multiplier on cameraSmoothSpeed; it grows when the camera lags far behind and is capped by
    /// SpeedScaleMax.
    /// </summary>
    private float m_smoothSpeedScale = 1f;

    /// <summary>
    /// Rectangle the camera centre is clamped into; while it is null, UpdateCameraMovement returns
    /// at once and the camera does not move.
    /// </summary>
    private Rect? m_calculationRect = null;

    private bool m_isAtTargetPosition = false;
    private bool m_zoomReached = false;
    private bool m_instantArenaZoom = false;
    /// <summary>
    /// m_offsetActive is true while the shifted rectangle is in use; m_offsetFromThrowIn records
    /// that a throw-in set it, so the end of a substitution leaves it in place.
    /// </summary>
    private bool m_offsetActive = false;
    private bool m_offsetFromThrowIn = false;

    public Transform TargetTransform 
    {
        get { return m_targetTransform; }
        set { m_targetTransform = value; }
    }

    public Rect CameraBounds
    {
        get{ return m_currentCameraBounds; }
    }

    public bool IsAtTargetPosition
    {
        get { return m_isAtTargetPosition; }
    }

    public bool IsZooming
    {
        get { return m_shouldZoom; }
    }

    /// <summary>
    /// Cap on m_smoothSpeedScale, set by each state's enter callback; a value of zero or less keeps
    /// the scale at 1.
    /// </summary>
    public float SpeedScaleMax
    {
        get;
        set;
    }

    Velverix.Utilities.StateMachine<EState> m_stateMachine = new Velverix.Utilities.StateMachine<EState>();

    private enum EState
    {
        FollowAction,
        ArenaView,
        PenaltyView,
        GoalAction
    }

    void Awake()
    {
        Initialize();
    }

    void LateUpdate()
    {
        m_camera.UpdateCameraMatrix();

        UpdateZoom();

        // Refreshing the matrix again after the zoom step makes the ScreenExtents read by
        // UpdateCameraMovement match this frame's zoom factor.
        m_camera.UpdateCameraMatrix();

        UpdateCameraMovement();

        // The state update runs after movement, so any target it sets is used on the next frame.
        m_stateMachine.Update();

        // Debug
        if (m_calculationRect.HasValue)
        {
            DebugUtility.DrawRect(m_calculationRect.Value, Color.red); 
        }

        DebugUtility.DrawRect(m_currentCameraBounds, Color.green);
    }

    /// <summary>
    /// Reloads the zoom settings. With doUpdate it also applies them at once, using the ball-focus
    /// scale when the ball is more than 20 units from the pitch centre in y.
    /// </summary>
    public void RefreshZoomData(bool doUpdate)
    {
        m_zoom = GameSettings.Current.GetCameraZoom(m_overrideZoomIndex);

        if (doUpdate)
        {
            if (Ball.HasInstance && Mathf.Abs(GameGlobals.Pitch.CenterPoint.y - Ball.Instance.Position.y) > 20f)
            {
                Zoom(m_zoom.zoom * GameSettings.Current.cameraBallFocusZoomScale, true);
            }
            else
            {
                Zoom(m_zoom.zoom, true);
            }
        }
    }

    public void Initialize()
    {
        if (m_initialized)
        {
            return;
        }

        m_camera = GetComponent<tk2dCamera>();
        // 5 is the UI layer, NGUI's.
        MathHelper.InitializeCameras(gameObject.layer, 5); // 5: the UI layer, NGUI's
        m_currentCameraZoom = m_camera.ZoomFactor;

        AspectRatioResolution aspectResolution = AspectRatioResolution.GetAspectResolution(AspectRatios.GetAspectRatio());

        m_camera.forceResolutionInEditor = true;
        m_camera.forceResolution.x = aspectResolution.m_aspectWidth;
        m_camera.forceResolution.y = aspectResolution.m_aspectHeight;

        m_stateMachine.AddState(EState.FollowAction, this.FollowActionEnter, this.FollowActionUpdate, this.FollowActionExit);
        m_stateMachine.AddState(EState.ArenaView, this.ArenaViewEnter, this.ArenaViewUpdate, this.ArenaViewExit);
        m_stateMachine.AddState(EState.PenaltyView, this.PenaltyViewEnter, this.PenaltyViewUpdate, this.PenaltyViewExit);
        m_stateMachine.AddState(EState.GoalAction, this.GoalActionEnter, this.GoalActionUpdate, this.GoalActionExit);

        // Only loads m_zoom here; no zoom is applied, because doUpdate is false.
        RefreshZoomData( false );

        Vector3 originPosition = transform.position;
        // Keeps z and moves the camera to x = 0, y = 0.
        originPosition.x = originPosition.y = 0;
        transform.position = originPosition;

        m_newCameraPosition = transform.position;
        m_currentCameraZoom = m_camera.ZoomFactor;
        m_lastFrameZoom = m_currentCameraZoom;

        m_completeBoundingBox = GameGlobals.Pitch.GetComponent<UIPitch>().CompleteBounds;
        m_pitchBoundingBox = GameGlobals.Pitch.GetComponent<UIPitch>().PitchBounds;

        // Transform for offsetting
        m_pitchToppedBoundingBox.Set(m_pitchBoundingBox.xMin - 40, m_pitchBoundingBox.yMin, m_pitchBoundingBox.width, m_pitchBoundingBox.height);

        m_currentCameraBounds.height = m_camera.nativeResolutionWidth;
        m_currentCameraBounds.width = m_camera.nativeResolutionHeight;

        // These ball events are subscribed once here; ArenaViewEnter removes them and
        // ArenaViewExit adds them back.
        Ball.EventBallPositionChanged += OnBallPositionChanged;
        Ball.EventBallShot += OnBallShot;
        Ball.EventBallPossessionChanged += OnBallPossessionChanged; 
        ThrowInSequence.OnThrowInDone += OnThrowInDone;

        SubstitutionManager.EventSubstitutionStart += OnSubsStarted;
        SubstitutionManager.EventSubstitutionDone += OnSubsEnded;

        // The ball-out handlers are attached only if BallOut exists when Initialize runs.
        if (GameGlobals.BallOut != null)
        {
            GameGlobals.BallOut.EventGoalMade += OnGoalMade;
            GameGlobals.BallOut.EventGoalKick += OnGoalKick;
            GameGlobals.BallOut.EventThrowIn += OnThrowIn;
        }

        m_initialized = true;
    }

    public void SetStateToNormalView()
    {
        m_stateMachine.TriggerState(EState.FollowAction);
    }

    /// <summary>
    /// Clears the follow target. The arena camera then heads for the given point, or for the centre
    /// of the complete bounds; a Vector2 becomes a Vector3 with z = 0.
    /// </summary>
    public void SetStateToArenaView( bool instantZoom, Vector2? targetPos = null )
    {
        m_targetTransform = null;

        if (targetPos.HasValue)
        {
            m_targetPosition = targetPos.Value;
        }
        else
        {
            m_targetPosition = m_completeBoundingBox.center;
        }

        m_instantArenaZoom = instantZoom;

        m_stateMachine.TriggerState(EState.ArenaView);
    }

    public void SetStateToGoalView()
    {
        m_stateMachine.TriggerState(EState.GoalAction);
    }

    public void SetStateToPenaltyView()
    {
        m_stateMachine.TriggerState(EState.PenaltyView);
    }

    /// <summary>
    /// An unlimited cap lets the catch-up speed grow with distance. Clearing the target makes
    /// FollowActionUpdate track the ball until SetTarget supplies a transform.
    /// </summary>
    private void FollowActionEnter()
    {
        SpeedScaleMax = float.MaxValue;

        m_targetTransform = null;

        Zoom(m_zoom.zoom);
    }

    private void FollowActionUpdate()
    {
        // The pitch rectangle is restored only after the zoom has settled and no offset is active,
        // so the shifted rectangle survives throw-ins and substitutions.
        if (m_zoomReached && !m_offsetActive)
        {
            if (m_calculationRect != m_pitchBoundingBox || m_calculationRect == null)
            {
                m_calculationRect = m_pitchBoundingBox;
            }
        }

        if (m_targetTransform != null)
        {
            m_targetPosition = m_targetTransform.position;
        }
        // else -> is SetToBallZoom
        else
        {
            // With no target, the ball position converted by MathHelper.ConvertWorldPosToScreen
            // becomes the target.
            m_targetPosition = MathHelper.ConvertWorldPosToScreen(Ball.Instance.Position);
        }
    }

    private void FollowActionExit()
    {

    }

    private void GoalActionEnter()
    {
        // A cap of 5 limits the catch-up speed; the view is clamped to the complete bounds and
        // zoomed by the goal-celebration scale.
        SpeedScaleMax = 5f;

        m_calculationRect = m_completeBoundingBox;

        Zoom(m_zoom.zoom * GameSettings.Current.cameraGoalCelebrationZoomScale);
    }

    private void GoalActionUpdate()
    {
        // Without a target transform, m_targetPosition keeps its last value.
        if (m_targetTransform != null)
        {
            m_targetPosition = m_targetTransform.position;
            DebugUtility.DrawCrudeCircle(m_targetPosition, 3f, Color.white);
        }
    }

    private void GoalActionExit()
    {
    }

    private void ArenaViewEnter()
    {
        SpeedScaleMax = 10f;

        m_calculationRect = m_completeBoundingBox;

        // An instant arena view jumps straight to the target and then zooms instantly. Otherwise a
        // coroutine waits for the camera to arrive before it starts a gradual zoom.
        if (m_instantArenaZoom)
        {
            transform.position = m_targetPosition;
            Zoom( m_arenaZoom, m_instantArenaZoom );
        }
        else
        {
            StartCoroutine(ArenaZoomWhenTargetReachedRoutine());
        }

        // While in arena view, ball events can no longer request other zooms.
        Ball.EventBallPositionChanged -= OnBallPositionChanged;
        Ball.EventBallShot -= OnBallShot;
        Ball.EventBallPossessionChanged -= OnBallPossessionChanged;
    }

    // Method to wait until reach arena target before zooming
    private IEnumerator ArenaZoomWhenTargetReachedRoutine()
    {
        // Polls at the end of each frame; UpdateCameraMovement sets IsAtTargetPosition.
        while (!IsAtTargetPosition)
        {
            yield return new WaitForEndOfFrame();
        }

        Zoom( m_arenaZoom, m_instantArenaZoom );
    }

    private void ArenaViewUpdate()
    {
        // If the visible rectangle pokes outside the complete bounds, the zoom is rolled back one
        // step and zooming stops.
        if (!IsWithinZoomBounds())
        {
            m_currentCameraZoom = m_lastFrameZoom;
            m_shouldZoom = false;
            m_camera.ZoomFactor = m_currentCameraZoom;
        }
    }

    private void ArenaViewExit()
    {
        Ball.EventBallPositionChanged += OnBallPositionChanged;
        Ball.EventBallShot += OnBallShot;
        Ball.EventBallPossessionChanged += OnBallPossessionChanged;
    }

    private void PenaltyViewEnter()
    {
        // A negative cap keeps m_smoothSpeedScale at 1, so the camera moves at the base speed.
        SpeedScaleMax = -1f;

        Zoom(m_zoom.zoom * GameSettings.Current.cameraShotOnGoalZoomScale);

        m_calculationRect = m_pitchBoundingBox;
    }

    private void PenaltyViewUpdate()
    {
        // Shares the follow logic, including restoring the pitch rectangle once the zoom has
        // settled.
        FollowActionUpdate();
    }

    private void PenaltyViewExit()
    {
    }

    /// <summary>
    /// Clamps the target into the allowed range and then moves toward it. Example: a clamp
    /// rectangle with x from 0 to 100 and a visible width of 40 gives a centre range of 20 to 80,
    /// so a target at x = 95 becomes 80. With a visible width of 120, the range is inverted (60 to
    /// 40); unless the content is non-symmetric or a throw-in offset is active, both limits become
    /// 0 and x stays at 0.
    /// </summary>
    public void UpdateCameraMovement( bool smooth = true )
    {
        if (m_calculationRect == null) return;

        float newCameraPosY = 0;
        float newCameraPosX = 0;

        UpdateCameraBounds();

        // min
        m_targetPosMin.y = m_calculationRect.Value.yMin + m_currentCameraBounds.height * 0.5f;
        m_targetPosMin.x = m_calculationRect.Value.xMin + m_currentCameraBounds.width * 0.5f;

        // max
        m_targetPosMax.y = m_calculationRect.Value.yMax - m_currentCameraBounds.height * 0.5f;
        m_targetPosMax.x = m_calculationRect.Value.xMax - m_currentCameraBounds.width * 0.5f;

        // No Touchline limit when goal/ball is near touchline.
        Vector3 targetPosition = m_targetPosition;

        // Check if camera can fit rect vertically
        if (m_nonSymetricContent)
        {
            if (m_targetPosMin.y > m_targetPosMax.y )
            {
                targetPosition.y -= m_targetPosMin.y;
            }

            if (m_targetPosMin.x > m_targetPosMax.x)
            {
                targetPosition.x += m_targetPosMin.x;
            }
        }

        // Have no left & right limit if cant reach it on x-axis;
        else if (!m_offsetFromThrowIn)
        {
            if (m_currentCameraBounds.width > m_calculationRect.Value.width)
            {
                m_targetPosMin.x = 0;
                m_targetPosMax.x = 0;
            }
        }

        // Round returns the nearest whole number, so the camera sits on whole units.
        newCameraPosX = Round(Mathf.Clamp(targetPosition.x, m_targetPosMin.x, m_targetPosMax.x), 1);
        newCameraPosY = Round(Mathf.Clamp(targetPosition.y, m_targetPosMin.y, m_targetPosMax.y), 1);

        // Only smooth if weren't at calculated position.
        if (smooth)
        {
            // Has moved.
            float smoothSpeed = GameSettings.Current.cameraSmoothSpeed * m_smoothSpeedScale;

            // The direction comes from the transform, but the step is applied to
            // m_newCameraPosition and snaps at the target so it never overshoots. For example, a
            // speed of 50 with scale 1 and deltaTime 0.02 moves 1 unit per frame on each axis.
            float dirValue = newCameraPosX - transform.position.x;

            // Smooth towards target position
            if (dirValue > 0)
            {
                m_newCameraPosition.x += smoothSpeed * Time.deltaTime;
                if (m_newCameraPosition.x >= newCameraPosX)
                    m_newCameraPosition.x = newCameraPosX;
            }
            else if (dirValue < 0)
            {
                m_newCameraPosition.x -= smoothSpeed * Time.deltaTime;
                if (m_newCameraPosition.x <= newCameraPosX)
                    m_newCameraPosition.x = newCameraPosX;
            }

            dirValue = newCameraPosY - transform.position.y;
            if (dirValue > 0)
            {
                m_newCameraPosition.y += smoothSpeed * Time.deltaTime;
                if (m_newCameraPosition.y >= newCameraPosY)
                    m_newCameraPosition.y = newCameraPosY;
            }
            else if (dirValue < 0)
            {
                m_newCameraPosition.y -= smoothSpeed * Time.deltaTime;
                if (m_newCameraPosition.y <= newCameraPosY)
                    m_newCameraPosition.y = newCameraPosY;
            }

            // Follow Target (Normal view and goal view)
            if (SpeedScaleMax > 0)
            {
                float cameraMaxDistanceToAction = GameSettings.Current.cameraMaxDistanceToAction;

                // The mean of the x and y gaps. Example: cameraMaxDistanceToAction 10 with gaps of
                // 30 and 10 gives 20, so the scale becomes min(cap, 2) = 2 for the next frame.
                float distanceToCenter = (Mathf.Abs(newCameraPosY - m_newCameraPosition.y) + Mathf.Abs(newCameraPosX - m_newCameraPosition.x)) * 0.5f;

                if (distanceToCenter < cameraMaxDistanceToAction)
                {
                    m_smoothSpeedScale = Mathf.Min(SpeedScaleMax, 1);
                }
                else
                {
                    m_smoothSpeedScale = Mathf.Min(SpeedScaleMax, distanceToCenter / cameraMaxDistanceToAction);
                }
            }
            else
            {
                m_smoothSpeedScale = 1;
            }
        }
        else
        {
            // Without smoothing, the camera jumps straight to the clamped target.
            m_newCameraPosition.y = Round(newCameraPosY, 1);
            m_newCameraPosition.x = Round(newCameraPosX, 1);
        }

        transform.position = m_newCameraPosition;
        // True only when both axes have reached the clamped target.
        m_isAtTargetPosition = Mathf.Approximately(m_newCameraPosition.x, newCameraPosX) && Mathf.Approximately(m_newCameraPosition.y, newCameraPosY);
    }

    /// <summary>
    /// Rounds to the nearest whole number, whatever value digits has.
    /// </summary>
    private float Round(float value, int digits)
    {
        return Mathf.Round(value);
    }

    /// <summary>
    /// Centres the visible rectangle on the camera's current position, with sizes read from
    /// ScreenExtents.
    /// </summary>
    private void UpdateCameraBounds()
    {
        m_currentCameraBounds.height = m_camera.ScreenExtents.width;
        m_currentCameraBounds.width = m_camera.ScreenExtents.height;

        m_currentCameraBounds.x = m_camera.transform.position.x - m_currentCameraBounds.width * 0.5f;
        m_currentCameraBounds.y = m_camera.transform.position.y - m_currentCameraBounds.height * 0.5f;
    }

    /// <summary>
    /// Moves the zoom toward m_desiredZoom by cameraZoomSpeed per unscaled second, so time scaling
    /// does not slow it. For example, a speed of 0.5 with a delta of 0.02 gives 0.01 per frame, so
    /// going from 1 to 1.2 takes 20 frames. Returns true when no zoom is in progress.
    /// </summary>
    bool UpdateZoom()
    {
        if (m_shouldZoom)
        {
            m_lastFrameZoom = m_currentCameraZoom;
            m_currentCameraZoom = Mathf.MoveTowards(m_currentCameraZoom, m_desiredZoom, GameSettings.Current.cameraZoomSpeed * Time.unscaledDeltaTime);

            if (Mathf.Approximately(m_currentCameraZoom, m_desiredZoom))
            {
                m_shouldZoom = false;
                m_zoomReached = true;

                m_currentCameraZoom = m_desiredZoom;
            }

            m_camera.ZoomFactor = m_currentCameraZoom;
        }

        return !m_shouldZoom;
    }

    /// <summary>
    /// Both corners must lie inside the complete bounds; Rect.Contains treats the xMax and yMax
    /// edges as outside.
    /// </summary>
    bool IsWithinZoomBounds()
    {
        Vector2 boundMin = new Vector2(m_currentCameraBounds.xMin, m_currentCameraBounds.yMin);
        Vector2 boundMax = new Vector2(m_currentCameraBounds.xMax, m_currentCameraBounds.yMax);

        if (!m_completeBoundingBox.Contains(boundMin) || !m_completeBoundingBox.Contains(boundMax))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Phone platforms scale the request. A request equal to the current zoom after scaling is
    /// ignored; any other request sets the goal and either zooms at once or leaves the easing to
    /// UpdateZoom.
    /// </summary>
    void Zoom(float zoomFactor, bool instant = false)
    {
        if (Platforms.platform == Platform.iPhone || Platforms.platform == Platform.iPhone5 || Platforms.platform == Platform.iPhoneRetina)
        {
            zoomFactor *= GameSettings.Current.cameraPhoneZoomScale;
        }

        if (zoomFactor != m_currentCameraZoom)
        {
            m_zoomReached = false;
            m_desiredZoom = zoomFactor;

            if (instant)
            {
                InstantZoom();
            }
            else
            {
                m_shouldZoom = true;
            }

        }
    }

    /// <summary>
    /// Steps by 0.1 toward m_desiredZoom while the view stays inside the complete bounds. At the
    /// first step that leaves them, it reverts and continues in steps of 0.001, stopping at the
    /// next failure or on reaching the goal, so the result is the closest fitting zoom. Does
    /// nothing before Initialize finishes.
    /// </summary>
    void InstantZoom()
    {
        if (!m_initialized)
        {
            return;
        }

        float zoom = m_camera.ZoomFactor;
        bool smooth = true;

        while (true)
        {
            m_camera.ZoomFactor = Mathf.MoveTowards(zoom, m_desiredZoom, smooth ? 0.1f : 0.001f);
            m_camera.UpdateCameraMatrix();
            UpdateCameraBounds();

            if (IsWithinZoomBounds())
            {
                if (zoom == m_camera.ZoomFactor)
                {
                    break;
                }
                zoom = m_camera.ZoomFactor;
                continue;
            }
            else if (smooth)
            {
                m_camera.ZoomFactor = zoom;
                smooth = false;
                continue;
            }

            break;
        }

        // Set curZoom = lastFramecurZoom
        m_currentCameraZoom = zoom;
        m_lastFrameZoom = zoom;
        m_camera.ZoomFactor = zoom;
        m_camera.UpdateCameraMatrix();

        UpdateCameraBounds();
        m_zoomReached = true;
        m_shouldZoom = false;
    }

    void OffsetCameraUp(bool reset)
    {
        // reset = false selects the rectangle shifted 40 units; reset = true restores the pitch
        // rectangle.
        m_offsetActive = !reset;
        m_calculationRect = ( m_offsetActive ? m_pitchToppedBoundingBox : m_pitchBoundingBox );
    }

    void OnGoalMade(Team team, Player player)
    {
    }

    void OnGoalKick(Team arg1, Vector2 arg2, Rect arg3)
    {
    }

    void OnThrowIn(Team team, Vector2 point)
    {
        // Move up when throwing on left side
        if ( point.x < GameGlobals.Pitch.CenterPoint.x )
        {
            // Only throw-ins left of the pitch centre shift the camera; the flag stops the end of
            // a substitution from undoing it.
            OffsetCameraUp(false);
            m_offsetFromThrowIn = true;
        }
    }

    void OnThrowInDone()
    {
        // Resets whenever an offset is active, including one started by a substitution.
        if ( m_offsetActive )
        {
            OffsetCameraUp(true);
            m_offsetFromThrowIn = false;
        }
    }

    // Subs
    void OnSubsStarted( Team team )
    {
        OffsetCameraUp( false );
    }

    void OnSubsEnded( Team team )
    {
        // Leaves an offset set by a throw-in in place.
        if (m_offsetActive && !m_offsetFromThrowIn )
        {
            OffsetCameraUp( true );
        }
    }

    void OnBallShot(Player shooter, Vector2 position, Vector2 direction, float force)
    {
        if (!m_useBallFocus)
        {
            return;
        }

        if (shooter == null)
        {
            Debug.LogError("Shooter is NULL!");
            return;
        }

        // Zooms in when a left-side shooter is above centre y and the ball can reach the right
        // goal-line centre with this force (TimeToCoverDistance > 0). The mirrored case covers a
        // right-side shooter below centre y and the left goal.
        if (shooter.IsOnLeftSide && shooter.Physics.Position.y > GameGlobals.Pitch.CenterPoint.y)
        {
            // This will give a true if it can reach the point
            if (Ball.Instance.TimeToCoverDistance(GameGlobals.Pitch.RightGoal.GoalLineCenterPoint, force, false) > 0)
            {
                Zoom(m_zoom.zoom * GameSettings.Current.cameraShotOnGoalZoomScale);
            }
        }
        else if (!shooter.IsOnLeftSide && shooter.Physics.Position.y < GameGlobals.Pitch.CenterPoint.y)
        {
            // This will give a true if it can reach the point
            if (Ball.Instance.TimeToCoverDistance(GameGlobals.Pitch.LeftGoal.GoalLineCenterPoint, force, false) > 0)
            {
                Zoom(m_zoom.zoom * GameSettings.Current.cameraShotOnGoalZoomScale);
            }
        }
    }

    private void OnBallPositionChanged(Vector3 ballPosition, Cell ballCell)
    {
        // Skipped while any sequence is running. A ball more than 20 units from the pitch centre
        // in y gets the ball-focus zoom; otherwise the base zoom is used.
        if (!m_useBallFocus || (GameManager.HasInstance && GameManager.Instance.GetSequenceOverseer.IsRunningAnySequence))
        {
            return;
        }

        if (Mathf.Abs(GameGlobals.Pitch.CenterPoint.y - ballPosition.y) > 20f)
        {
            Zoom(m_zoom.zoom * GameSettings.Current.cameraBallFocusZoomScale);
        }
        else
        {
            Zoom(m_zoom.zoom);
        }
    }

    private void OnBallPossessionChanged(Player playerInPossession, Player previousPlayer)
    {
        // Possession by a goalkeeper resets the zoom to the base value.
        if (playerInPossession != null && playerInPossession.IsGoalKeeper)
        {
            Zoom(m_zoom.zoom);
        }
    }

    public void SetTarget(Transform target)
    {
        TargetTransform = target;
    }
}
