// Stand-in for 2D Toolkit's tk2dCamera: an orthographic camera showing one unit per screen pixel, divided by its zoom.
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class tk2dCamera : MonoBehaviour
{
    public int nativeResolutionWidth = 960;
    public int nativeResolutionHeight = 640;
    // Used in the editor only, as in tk2d.
    public bool forceResolutionInEditor;
    public Vector2 forceResolution = new Vector2(960f, 640f);
    [SerializeField] private float m_zoomFactor = 1f;

    public float ZoomFactor
    {
        get { return m_zoomFactor; }
        set { m_zoomFactor = value; }
    }

    // The area in view, in world units around the camera's position.
    public Rect ScreenExtents
    {
        get
        {
            float width = Screen.width / m_zoomFactor;
            float height = Screen.height / m_zoomFactor;
            return new Rect(-width * 0.5f, -height * 0.5f, width, height);
        }
    }

    // The first tk2dCamera whose camera draws the layer.
    public static tk2dCamera CameraForLayer(int layer)
    {
        foreach (tk2dCamera tk2dCam in FindObjectsOfType<tk2dCamera>())
        {
            if ((tk2dCam.camera.cullingMask & (1 << layer)) != 0)
            {
                return tk2dCam;
            }
        }
        return null;
    }

    public void UpdateCameraMatrix()
    {
        camera.orthographic = true;
        camera.orthographicSize = ScreenExtents.height * 0.5f;
    }

    private void Awake()
    {
        UpdateCameraMatrix();
    }

    private void LateUpdate()
    {
        UpdateCameraMatrix();
    }
}
