// Stand-in for EasyTouch (Hedgehog Team): no device; touches fed with FeedTouchDown/Move/Up become its gesture events in its Update.
using System;
using System.Collections.Generic;
using UnityEngine;

public class EasyTouch : MonoBehaviour
{
    private class Finger
    {
        public int index;
        public Vector2 position;
        public Vector2 startPosition;
        public Vector2 lastPosition;
        public float startTime;
        public GameObject pickObject;
        public bool started;
        public bool moved;
        public bool released;
    }

    private static readonly SortedDictionary<int, Finger> s_fingers = new SortedDictionary<int, Finger>();

    public static EasyTouch instance;

    public static event Action<Gesture> On_TouchStart;
    public static event Action<Gesture> On_TouchDown;
    public static event Action<Gesture> On_TouchUp;
    public static event Action<Gesture> On_SimpleTap;
    public static event Action<Gesture> On_Drag;
    public static event Action<Gesture> On_DragEnd;
    public static event Action<Gesture> On_Swipe;
    public static event Action<Gesture> On_SwipeEnd;

    // Off: fed touches raise nothing.
    public bool enable = true;
    // Pixels a finger may move and still be stationary (a tap, not a swipe or drag).
    public float StationnaryTolerance = 25f;
    // A stationary touch held longer than this (seconds) is no tap.
    public float longTapTime = 1f;

    static EasyTouch()
    {
        Engine.AfterReset += () =>
        {
            s_fingers.Clear();
            On_TouchStart = On_TouchDown = On_TouchUp = On_SimpleTap = On_Drag = On_DragEnd = On_Swipe = On_SwipeEnd = null;
        };
    }

    // ---- feeding (not EasyTouch's API): a test or Host puts a finger down, moves it and lifts it between frames ----

    public static void FeedTouchDown(int fingerIndex, Vector2 screenPosition)
    {
        s_fingers[fingerIndex] = new Finger { index = fingerIndex, position = screenPosition, startPosition = screenPosition, lastPosition = screenPosition, startTime = Time.realtimeSinceStartup };
    }

    public static void FeedTouchMove(int fingerIndex, Vector2 screenPosition)
    {
        s_fingers[fingerIndex].position = screenPosition;
    }

    public static void FeedTouchUp(int fingerIndex)
    {
        s_fingers[fingerIndex].released = true;
    }

    // ---- EasyTouch ----

    // Fingers on the screen, counting one lifted this frame.
    public static int GetTouchCount()
    {
        return s_fingers.Count;
    }

    public static float GetStationnaryTolerance()
    {
        return instance.StationnaryTolerance;
    }

    private void Awake()
    {
        instance = this;
    }

    private void Update()
    {
        foreach (Finger finger in new List<Finger>(s_fingers.Values))
        {
            if (enable)
            {
                Raise(finger);
            }
            finger.started = true;
            finger.lastPosition = finger.position;
            if (finger.released)
            {
                s_fingers.Remove(finger.index);
            }
        }
    }

    // Start on the first frame, down on each later one, swipe (or drag, when it began on an object) on each move
    // once past the tolerance; on lifting: up, then the swipe's or drag's end, or a tap when it stayed still and short.
    private void Raise(Finger finger)
    {
        if (!finger.started)
        {
            finger.pickObject = Pick(finger.position);
            Fire(On_TouchStart, finger);
        }
        finger.moved |= (finger.position - finger.startPosition).magnitude > StationnaryTolerance;
        if (!finger.released)
        {
            if (finger.started)
            {
                Fire(On_TouchDown, finger);
            }
            if (finger.moved && finger.position != finger.lastPosition)
            {
                Fire(finger.pickObject != null ? On_Drag : On_Swipe, finger);
            }
            return;
        }
        Fire(On_TouchUp, finger);
        if (finger.moved)
        {
            Fire(finger.pickObject != null ? On_DragEnd : On_SwipeEnd, finger);
        }
        else if (Time.realtimeSinceStartup - finger.startTime <= longTapTime)
        {
            Fire(On_SimpleTap, finger);
        }
    }

    private static void Fire(Action<Gesture> handler, Finger finger)
    {
        if (handler != null)
        {
            handler(new Gesture
            {
                fingerIndex = finger.index,
                position = finger.position,
                startPosition = finger.startPosition,
                deltaPosition = finger.position - finger.lastPosition,
                actionTime = Time.realtimeSinceStartup - finger.startTime,
                pickObject = finger.pickObject
            });
        }
    }

    // The nearest active collider the main camera's ray through the screen position meets.
    private static GameObject Pick(Vector2 screenPosition)
    {
        // Hits each collider's axis-aligned bounds rather than its shape, and ignores layers;
        // EasyTouch itself picks with a physics raycast.
        Camera camera = Camera.main;
        if (camera == null)
        {
            return null;
        }
        Vector3 origin = camera.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, 0f));
        Vector3 direction = camera.orthographic ? camera.transform.forward : (camera.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, 1f)) - origin).normalized;
        GameObject nearest = null;
        float nearestDistance = float.MaxValue;
        foreach (Collider collider in FindObjectsOfType<Collider>())
        {
            float distance;
            if (collider.enabled && HitDistance(collider.bounds, origin, direction, out distance) && distance < nearestDistance)
            {
                nearest = collider.gameObject;
                nearestDistance = distance;
            }
        }
        return nearest;
    }

    private static bool HitDistance(Bounds bounds, Vector3 origin, Vector3 direction, out float distance)
    {
        float[] o = { origin.x, origin.y, origin.z };
        float[] d = { direction.x, direction.y, direction.z };
        float[] min = { bounds.min.x, bounds.min.y, bounds.min.z };
        float[] max = { bounds.max.x, bounds.max.y, bounds.max.z };
        float near = 0f;
        float far = float.MaxValue;
        for (int axis = 0; axis < 3; axis++)
        {
            if (Mathf.Abs(d[axis]) < 1e-6f)
            {
                if (o[axis] < min[axis] || o[axis] > max[axis])
                {
                    distance = 0f;
                    return false;
                }
                continue;
            }
            float t1 = (min[axis] - o[axis]) / d[axis];
            float t2 = (max[axis] - o[axis]) / d[axis];
            near = Mathf.Max(near, Mathf.Min(t1, t2));
            far = Mathf.Min(far, Mathf.Max(t1, t2));
        }
        distance = near;
        return near <= far;
    }
}
