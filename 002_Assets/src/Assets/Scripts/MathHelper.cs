/*
 * Shared geometry helpers for the match. They snap free input directions to eight-way or four-way
 * angles, test circle and rectangle overlap between moving objects, and push or cap points against
 * rectangles. They also scale positions between world, screen and the two UI camera spaces. Angles
 * are radians as returned by Mathf.Atan2. The screen conversions read their factors and offsets
 * from GameGlobals, and InitializeCameras must run before tk2dToNGUILocalPosition.
 */
using UnityEngine;

/// <summary>
/// This is the old class responsible for calculating directions which should snap to grid.
/// </summary>
public class OldDirectionData
{
    public float lastGameDirection;
    public float lastDirectionSign;
    public float lastDirectionAngle = float.MaxValue;
}

public static partial class MathHelper
{
    /// <summary>
    /// One eighth of a turn, PI/4 radians (45 degrees); both snap tables are multiples of it.
    /// </summary>
    private static float s_directionStep = Mathf.PI / 2 / 2; 
    /// <summary>
    /// Only angles from 0 to PI are listed because callers snap the absolute angle and put the sign
    /// back afterwards.
    /// </summary>
    private static float[] s_gameDirections = new float[] { 0, 
                                                            s_directionStep,
                                                            2 * s_directionStep,
                                                            3 * s_directionStep,
                                                            4 * s_directionStep};

    private static float[] s_compassDirections = new float[] {  0,
                                                                2 * s_directionStep,
                                                                4 * s_directionStep};

    private static Camera s_nguiCamera = null;
    private static Camera s_tk2dCamera = null;

    public static float DirectionStep { get { return s_directionStep; } }

    public static Vector2 DetermineGameDirection(Vector2 inputDirection, OldDirectionData oldDirectionData = null)
    {
        float angle = DetermineGameDirectionAngle(inputDirection, oldDirectionData);
        return AngleToVector(angle);
    }

    /// <summary>
    /// Atan2 gives an angle in [-PI, PI]. Its absolute value is matched against the five table
    /// entries and the sign is restored, with Mathf.Sign returning 1 for zero. Example: input (0.3,
    /// -1) gives about -1.28 rad, which is 0.29 from PI/2 and 0.49 from PI/4, so the result is
    /// -PI/2. On an exact tie the lower entry wins because the comparison is strict.
    /// </summary>
    public static float DetermineGameDirectionAngle(Vector2 inputDirection, OldDirectionData oldDirectionData = null)
    {

        float minDif = float.MaxValue;
        float finalAngle = 0;

        float angle = Mathf.Atan2(inputDirection.y, inputDirection.x);
        float sign = Mathf.Sign(angle);
        angle = Mathf.Abs(angle);
        for (int i = 0; i < s_gameDirections.Length; i++)
        {
            float snapDirection = s_gameDirections[i];

            float difference = Mathf.Abs(snapDirection - angle);
            if (difference < minDif)
            {
                minDif = difference;
                finalAngle = snapDirection;
            }
        }
        return finalAngle * sign;
    }

    public static Vector2 DetermineCompassDirection(Vector2 inputDirection)
    {
        float angle = DetermineCompassDirectionAngle(inputDirection);
        return AngleToVector(angle);
    }

    /// <summary>
    /// sign * angle equals the absolute angle. The first entry within 45 degrees of it, inclusive,
    /// wins, and every angle in [0, PI] is that close to one of 0, PI/2 and PI, so the loop always
    /// snaps. Example: 60 degrees is 30 from 90, giving 90; exactly 45 snaps to 0 because 0 is
    /// checked first.
    /// </summary>
    public static float DetermineCompassDirectionAngle(Vector2 inputDirection)
    {
        float angle = Mathf.Atan2(inputDirection.y, inputDirection.x);
        float sign = Mathf.Sign(angle);
        int len = s_compassDirections.Length;
        for (int i = 0; i < len; i++)
        {
            if (Mathf.Abs((sign * angle) - s_compassDirections[i]) <= s_directionStep)
            {
                angle = sign * s_compassDirections[i];
                break;
            }
        }
        return angle;
    }

    /// <summary>
    /// Matches only angles within Mathf.Approximately of a snapped direction, such as results of
    /// DetermineGameDirection; anything else gets the fallback text. Angle 0 (positive x) is
    /// labelled S, +PI/2 (positive y) E, and negative angles take the western labels.
    /// </summary>
    public static string GameDirectionToDirectionString(Vector3 gameDirection)
    {
        float directionAngle = Mathf.Atan2(gameDirection.y, gameDirection.x);

        if (Mathf.Approximately(directionAngle, s_gameDirections[0]))
            return "S";
        else if (Mathf.Approximately(directionAngle, s_gameDirections[1]))
            return "SE";
        else if (Mathf.Approximately(directionAngle, s_gameDirections[2]))
            return "E";
        else if (Mathf.Approximately(directionAngle, s_gameDirections[3]))
            return "NE";
        else if (Mathf.Approximately(directionAngle, s_gameDirections[4]) || Mathf.Approximately(directionAngle, -s_gameDirections[4]))
            return "N";
        else if (Mathf.Approximately(directionAngle, -s_gameDirections[3]))
            return "NW";
        else if (Mathf.Approximately(directionAngle, -s_gameDirections[2]))
            return "W";
        else if (Mathf.Approximately(directionAngle, -s_gameDirections[1]))
            return "SW";
        return "Not an 8-way direction";
    }

    public static Vector2 AngleToVector(float angle)
    {
        return new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
    }

    public static Vector2 ToVector2(Vector3 vector)
    {
        return new Vector2(vector.x, vector.y);
    }

    public static Vector2 ToVector2(Vector3 vector, out float z)
    {
        z = vector.z;
        return ToVector2(vector);
    }

    /// <summary>
    /// Circle overlap of the two collision points, with touching included because the test is
    /// &lt;=. Example: radii 0.5 and 0.3 collide at distance 0.8 but not at 0.81. Non-interactable
    /// objects are ignored unless playerSliding is set, and an object never collides with itself.
    /// </summary>
    public static bool IsColliding(MovingObjectBase object1, MovingObjectBase object2, bool playerSliding = false)
    {
        if (object1.NotInteractable || object2.NotInteractable)
            if (playerSliding == false)
                return false;

        if (object1 == object2)
            return false;

        float distance = (object1.CollisionPoint - object2.CollisionPoint).magnitude;
        return distance <= (object1.Radius + object2.Radius);
    }

    /// <summary>
    /// The combined radius is widened by extraReach, e.g. radii 0.5 and 0.3 with reach 0.2 match up
    /// to distance 1.0.
    /// </summary>
    public static bool IsAlmostColliding(MovingObjectBase object1, MovingObjectBase object2, float extraReach, bool playerSliding = false)
    {
        if (object1.NotInteractable || object2.NotInteractable)
            if (playerSliding == false)
                return false;

        if (object1 == object2)
            return false;

        float distance = (object1.CollisionPoint - object2.CollisionPoint).magnitude;
        return distance <= (object1.Radius + object2.Radius + extraReach);
    }

    /// <summary>
    /// Only the colliding object's collision point is tested against the positioned bounce
    /// rectangle, and there is no sliding override here.
    /// </summary>
    public static bool IsCollidingWithBounceRect(MovingObjectBase objectWithRect, MovingObjectBase collidingObject)
    {
        if (!objectWithRect.BounceRect.HasValue)
            return false;

        if (objectWithRect.NotInteractable || collidingObject.NotInteractable)
            return false;

        if (objectWithRect == collidingObject)
            return false;

        Rect rect = objectWithRect.GetPositionedRect();
        return rect.Contains(collidingObject.CollisionPoint);

    }

    /// <summary>
    /// The segment from insidePoint to outsidePoint is intersected with the side chosen by
    /// GetClosestRectSide. If LineIntersectionPoint finds no crossing, outsidePoint comes back
    /// unchanged.
    /// </summary>
    public static Vector2 CapPointToBounds(Rect bounds, Vector2 insidePoint, Vector2 outsidePoint)
    {
        if (bounds.Contains(outsidePoint) == true)
            return outsidePoint;

        Vector2 lineStart = Vector2.zero;
        Vector2 lineEnd = Vector2.zero;

        GetClosestRectSide(bounds, outsidePoint, out lineStart, out lineEnd);

        Vector2 intersectionPoint = Vector2.zero;
        if (LineIntersectionPoint(insidePoint, outsidePoint, lineStart, lineEnd, out intersectionPoint))
            return intersectionPoint;

        return outsidePoint;
    }

    /// <summary>
    /// Pushes the point onto the edge reached by the smaller horizontal or vertical shift, avoiding
    /// edges on or past the pitch bounds. Example: with the area spanning x 0..10 and y 0..4 inside
    /// the pitch, point (8,1) gets +2 toward xMax and -1 toward yMin, and ends at (8,0).
    /// </summary>
    public static Vector2 GetPointOutsideRect(Vector2 point, Rect forbiddenArea)
    {
        Rect pitchBounds = GameGlobals.Pitch.Bounds;
        if (forbiddenArea.Contains(point) == false)
            return point;

        float xToTransfer = float.MaxValue;
        float yToTransfer = float.MaxValue;

        // Points right of centre aim for xMax unless that edge is at or past the pitch edge;
        // otherwise they aim for xMin. If neither edge is allowed, the shift stays float.MaxValue
        // and loses the comparison below.
        if (point.x > forbiddenArea.center.x && forbiddenArea.xMax < pitchBounds.xMax)
            xToTransfer = forbiddenArea.xMax - point.x;
        else if (forbiddenArea.xMin > pitchBounds.xMin)
            xToTransfer = forbiddenArea.xMin - point.x;

        if (point.y > forbiddenArea.center.y && forbiddenArea.yMax < pitchBounds.yMax)
            yToTransfer = forbiddenArea.yMax - point.y;
        else if (forbiddenArea.yMin > pitchBounds.yMin)
            yToTransfer = forbiddenArea.yMin - point.y;
        else if (xToTransfer == float.MaxValue)
            yToTransfer = 0; //If no point was forced into x-direction, we at least have to move vertically

        // When the two signed shifts are nearly equal both are applied, leaving through the
        // corner; otherwise only the smaller one is applied.
        if (Mathf.Abs(xToTransfer) < Mathf.Abs(yToTransfer))
            point.x += xToTransfer;
        else if (Mathf.Approximately(xToTransfer, yToTransfer))
        {
            point.x += xToTransfer;
            point.y += yToTransfer;
        }
        else
            point.y += yToTransfer;

        return point;
    }

    /// <summary>
    /// The rectangles overlap when, on both axes, their centres are closer than half their summed
    /// sizes. The test is strict, so shared edges do not count: widths 4 and 2 with centres 3 apart
    /// give 3 &lt; 3, false.
    /// </summary>
    public static bool RectIntersection(Rect rect1, Rect rect2)
    {
        return (Mathf.Abs(rect1.center.x - rect2.center.x) < (Mathf.Abs(rect1.width + rect2.width) / 2))
                && (Mathf.Abs(rect1.center.y - rect2.center.y) < (Mathf.Abs(rect1.height + rect2.height) / 2));
    }
    
    /// <summary>
    /// Finds the shortest distance from "point" and the line defined by "start" and "end"
    /// </summary>
    public static float PointDistanceToLine(Vector2 start, Vector2 end, Vector2 point)
    {
		// The Vector2 values widen to Vector3 with z = 0, so the cross product's length is the
		// perpendicular distance to the infinite line, not the segment. If start equals end,
		// normalized is zero and the result is 0.
		Vector2 normalizedDirection = (end - start).normalized;
        return Vector3.Cross(normalizedDirection, point - start).magnitude;
    }

    public static Vector2 ConvertInputPosToWorld(Gesture inputGesture)
    {
        // Only the first touch of the gesture is read.
        Vector2 currentPos = inputGesture.GetTouchToWorldPoint(0);
        return ConvertScreenPosToWorld(currentPos);
    }

    /// <summary>
    /// A round trip through ConvertScreenPosToWorld returns the start point only when WorldOffset
    /// equals ScreenOffset divided by the factors on each axis.
    /// </summary>
    public static Vector2 ConvertWorldPosToScreen(Vector2 position)
    {
        return new Vector2(position.x * GameGlobals.ToScreenXFactor, position.y * GameGlobals.ToScreenYFactor) - GameGlobals.ScreenOffset;
    }

    public static Vector2 ConvertWorldPosToScreen(Vector3 position)
    {
        return new Vector2(position.x * GameGlobals.ToScreenXFactor, position.y * GameGlobals.ToScreenYFactor) - GameGlobals.ScreenOffset;
    }

    public static Vector2 ConvertScreenPosToWorld(Vector2 position)
    {
        return new Vector2(position.x * (1 / GameGlobals.ToScreenXFactor), position.y * (1 / GameGlobals.ToScreenYFactor)) + GameGlobals.WorldOffset;
    }

    public static Vector2 ConvertScreenPosToWorld(Vector3 position)
    {
        return ConvertScreenPosToWorld(new Vector2(position.x, position.y));
    }

    /// <summary>
    /// Sizes are differences of positions, so only the scale applies and no offset is added.
    /// </summary>
    public static Vector2 ConvertScreenSizeToWorld(Vector2 size)
    {
        return new Vector2(size.x * (1 / GameGlobals.ToScreenXFactor), size.y * (1 / GameGlobals.ToScreenYFactor));
    }

    public static Vector2 ConvertScreenSizeToWorld(Vector3 size)
    {
        return ConvertScreenSizeToWorld(new Vector2(size.x, size.y));
    }

    public static Vector2 Convert2DTkToNGUIPosition(GameObject tk2DObject, AspectRatioResolution currentRes)
    {
        return Convert2DTkToNGUIPosition(tk2DObject.transform.position, tk2DObject.layer, currentRes);
    }

    /// <summary>
    /// Each camera is looked up only while its field is null, so later calls with other layers keep
    /// the first cameras found.
    /// </summary>
    public static void InitializeCameras(int tk2dLayer, int nguiLayer)
    {
        if (s_nguiCamera == null)
            s_nguiCamera = NGUITools.FindCameraForLayer(nguiLayer);
        if (s_tk2dCamera == null)
            s_tk2dCamera = tk2dCamera.CameraForLayer(tk2dLayer).camera;
    }

    /// <summary>
    /// Maps through viewport coordinates from the tk2d camera into the NGUI camera's world space,
    /// and then into the parent's local space when one is given.
    /// </summary>
    public static Vector3 tk2dToNGUILocalPosition(Vector3 tk2dWorldPosition, Transform nguiTransformParent = null, float z = 0)
    {
        if (s_nguiCamera == null || s_tk2dCamera == null)
        {
            Debug.LogError("No cameras!");
            // Callers receive (MaxValue, MaxValue, 0) when both cameras have not been found.
            return new Vector3(float.MaxValue, float.MaxValue);
        }

        Vector3 newPos = s_nguiCamera.ViewportToWorldPoint(s_tk2dCamera.WorldToViewportPoint(tk2dWorldPosition));
        if (nguiTransformParent != null)
            newPos = nguiTransformParent.InverseTransformPoint(newPos);

        // Floor(v + 0.5) rounds halves upward, e.g. 12.5 gives 13 and -12.5 gives -12.
        newPos.x = Mathf.Floor(newPos.x + 0.5f);
        newPos.y = Mathf.Floor(newPos.y + 0.5f);
        newPos.z = z;

        return newPos;
    }

    public static Vector2 Convert2DTkToNGUIPosition(tk2dCamera camera, int layer, Vector2 objectPosition, AspectRatioResolution currentRes)
    {
        
        // With no camera the position is returned unscaled. Otherwise the camera-relative offset
        // is scaled by ZoomFactor and by 1 + (1200 - w) / w, which is 1200 / w; native width 960
        // gives 1.25.
        if (camera != null)
        {
            Vector2 cameraPos = camera.transform.position;
            Vector2 relativePosition = objectPosition - cameraPos;
            relativePosition *= camera.ZoomFactor;

            float velocity = 1200 - camera.nativeResolutionWidth;
            float forCorrection = 1f + velocity / camera.nativeResolutionWidth;
            
            relativePosition *= forCorrection;

            return relativePosition;
        }
        return objectPosition;
    }

    public static Vector2 Convert2DTkToNGUIPosition(Vector2 objectPosition, int layer, AspectRatioResolution currentRes)
    {
        tk2dCamera cam = tk2dCamera.CameraForLayer(layer);
        return Convert2DTkToNGUIPosition(cam, layer, objectPosition, currentRes);
    }

    // return the signed angle between two vectors
    public static float AngleSigned(Vector3 v1, Vector3 v2, Vector3 n)
    {
        // The result is in radians within [-PI, PI], and its sign follows whether v1 x v2 points
        // along n or against it. The lengths of v1 and v2 cancel, but n is assumed to be unit
        // length, since scaling it scales only the first argument.
        return Mathf.Atan2(
            Vector3.Dot(n, Vector3.Cross(v1, v2)),
            Vector3.Dot(v1, v2));
    }

    /// <summary>
    /// Positive theta rotates counterclockwise with x right and y up, e.g. (1,0) by PI/2 gives
    /// (0,1) up to float error.
    /// </summary>
    public static Vector2 RotateVector(Vector2 vector, float theta)
    {
        float cosTheta = Mathf.Cos(theta);
        float sinTheta = Mathf.Sin(theta);
        float x = vector.x * cosTheta - vector.y * sinTheta;
        float y = vector.x * sinTheta + vector.y * cosTheta;
        return new Vector2(x, y);
    }

    /// <summary>
    /// Each half unit of position adds one from 5, e.g. 0.49 gives 5 and 1.3 gives 7; any negative
    /// position gives 2.
    /// </summary>
    public static int CalculateZOrder(float pos)
    {
        if (pos < 0)
            return 2;
        return Mathf.FloorToInt(pos * 2) + 5;
    }

    /// <summary>
    /// Example: 3.14159 with 2 digits becomes 314.159, then 314, then 3.14. Mathf.Round sends exact
    /// halves to the even neighbour, and negative digits round to tens or hundreds.
    /// </summary>
    public static float Round(float value, int digits)
    {
        float mult = Mathf.Pow(10.0f, (float)digits);
        return Mathf.Round(value * mult) / mult;
    }
}
