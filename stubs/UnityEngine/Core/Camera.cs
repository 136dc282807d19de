// Stand-in for UnityEngine.Camera and GeometryUtility: the camera's view maths for real, rendering nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private float m_aspect = -1f;

        /// <summary>
        /// Starts orthographic in this stub, while a new Unity camera starts in perspective.
        /// </summary>
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public int cullingMask = -1;
        public RenderTexture targetTexture;

        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera.enabled && camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        public float aspect
        {
            get { return m_aspect > 0f ? m_aspect : (float)Screen.width / Screen.height; }
            set { m_aspect = value; }
        }

        /// <summary>
        /// Always the screen size in this stub; Unity's pixelWidth and pixelHeight follow the
        /// camera's viewport rect and its target texture.
        /// </summary>
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        // Renders nothing: there is no renderer here.
        public void Render()
        {
        }

        private float HalfHeight(float distance)
        {
            return orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfHeight = HalfHeight(position.z);
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * halfHeight * aspect, (position.y - 0.5f) * 2f * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = HalfHeight(local.z);
            return new Vector3(local.x / (2f * halfHeight * aspect) + 0.5f, local.y / (2f * halfHeight) + 0.5f, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 viewport = WorldToViewportPoint(position);
            return new Vector3(viewport.x * pixelWidth, viewport.y * pixelHeight, viewport.z);
        }
    }

    public static class GeometryUtility
    {
        // The six planes of the camera's view volume (left, right, bottom, top, near, far), normals pointing inwards.
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Transform t = camera.transform;
            Vector3 eye = t.position;
            Vector3 forward = t.forward;
            Vector3 right = t.right;
            Vector3 up = t.up;
            Vector3 nearCenter = eye + forward * camera.nearClipPlane;
            Vector3 farCenter = eye + forward * camera.farClipPlane;
            List<Plane> planes = new List<Plane>();
            if (camera.orthographic)
            {
                float halfHeight = camera.orthographicSize;
                float halfWidth = halfHeight * camera.aspect;
                planes.Add(new Plane(right, eye - right * halfWidth));
                planes.Add(new Plane(-right, eye + right * halfWidth));
                planes.Add(new Plane(up, eye - up * halfHeight));
                planes.Add(new Plane(-up, eye + up * halfHeight));
            }
            else
            {
                float halfHeight = Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
                float halfWidth = halfHeight * camera.aspect;
                Vector3 leftEdge = forward - right * halfWidth;
                Vector3 rightEdge = forward + right * halfWidth;
                Vector3 bottomEdge = forward - up * halfHeight;
                Vector3 topEdge = forward + up * halfHeight;
                planes.Add(new Plane(Vector3.Cross(leftEdge, up).normalized * -1f, eye));
                planes.Add(new Plane(Vector3.Cross(up, rightEdge).normalized * -1f, eye));
                planes.Add(new Plane(Vector3.Cross(right, bottomEdge).normalized * -1f, eye));
                planes.Add(new Plane(Vector3.Cross(topEdge, right).normalized * -1f, eye));
            }
            planes.Add(new Plane(forward, nearCenter));
            planes.Add(new Plane(-forward, farCenter));
            return planes.ToArray();
        }

        // True when the box is at least partly inside all planes.
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            foreach (Plane plane in planes)
            {
                Vector3 n = plane.normal;
                Vector3 e = bounds.extents;
                float radius = e.x * Mathf.Abs(n.x) + e.y * Mathf.Abs(n.y) + e.z * Mathf.Abs(n.z);
                if (plane.GetDistanceToPoint(bounds.center) + radius < 0f)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
