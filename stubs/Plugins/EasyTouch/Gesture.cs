// Stand-in for EasyTouch's Gesture: what one finger did, as the EasyTouch events pass it.
using UnityEngine;

public class Gesture
{
    public int fingerIndex;
    public Vector2 position;
    public Vector2 startPosition;
    public Vector2 deltaPosition;
    public float actionTime;
    public GameObject pickObject;

    // The touch's screen position at distance z before the main camera (worldZ: z is a world z).
    public Vector3 GetTouchToWorldPoint(float z, bool worldZ = false)
    {
        Camera camera = Camera.main;
        return camera.ScreenToWorldPoint(new Vector3(position.x, position.y, worldZ ? z - camera.transform.position.z : z));
    }
}
