// Stand-in for NGUI's NGUITools and NGUIMath: activation, children, the UI camera of a layer, widget bounds and easing.
using UnityEngine;

public static class NGUITools
{
    /// <summary>
    /// A plain field in this stub, starting at 1; NGUI's soundVolume is a property that loads and
    /// saves the value through PlayerPrefs.
    /// </summary>
    public static float soundVolume = 1f;

    public static void SetActive(GameObject go, bool state)
    {
        if (go != null)
        {
            go.SetActive(state);
        }
    }

    public static void SetActiveSelf(GameObject go, bool state)
    {
        go.SetActive(state);
    }

    public static void SetActiveChildren(GameObject go, bool state)
    {
        foreach (Transform child in go.transform)
        {
            child.gameObject.SetActive(state);
        }
    }

    // A copy of the prefab under the parent, at the parent's origin and on its layer.
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab);
        if (parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    public static T AddChild<T>(GameObject parent, GameObject prefab) where T : Component
    {
        return AddChild(parent, prefab).GetComponent<T>();
    }

    public static T AddChild<T>(GameObject parent, T prefab) where T : Component
    {
        return AddChild(parent, prefab.gameObject).GetComponent<T>();
    }

    // The camera that draws the layer (its culling mask holds it).
    public static Camera FindCameraForLayer(int layer)
    {
        // NGUI first tries the cameras carrying a UICamera and then Camera.main; this stub takes
        // the first matching camera in whatever order FindObjectsOfType gives.
        foreach (Camera camera in Object.FindObjectsOfType<Camera>())
        {
            if ((camera.cullingMask & (1 << layer)) != 0)
            {
                return camera;
            }
        }
        return null;
    }
}

public static class NGUIMath
{
    public static float Lerp(float from, float to, float factor)
    {
        return from * (1f - factor) + to * factor;
    }

    // How far a spring of this strength moves toward its target in deltaTime.
    public static float SpringLerp(float strength, float deltaTime)
    {
        return 1f - (float)System.Math.Exp(-strength * Mathf.Min(deltaTime, 1f));
    }

    public static Vector2 SpringLerp(Vector2 from, Vector2 to, float strength, float deltaTime)
    {
        return Vector3.Lerp(from, to, SpringLerp(strength, deltaTime));
    }

    public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
    {
        return Vector3.Lerp(from, to, SpringLerp(strength, deltaTime));
    }

    public static Bounds CalculateRelativeWidgetBounds(Transform trans)
    {
        return CalculateRelativeWidgetBounds(trans, trans, false);
    }

    public static Bounds CalculateRelativeWidgetBounds(Transform trans, bool considerInactive)
    {
        return CalculateRelativeWidgetBounds(trans, trans, considerInactive);
    }

    public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
    {
        return CalculateRelativeWidgetBounds(relativeTo, content, false);
    }

    // The bounds of the content's widgets (their corners) in relativeTo's local space; empty at zero if none.
    public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content, bool considerInactive)
    {
        bool any = false;
        Bounds bounds = new Bounds(Vector3.zero, Vector3.zero);
        foreach (UIWidget widget in content.GetComponentsInChildren<UIWidget>(considerInactive))
        {
            Vector4 d = widget.drawingDimensions;
            foreach (Vector3 corner in new Vector3[] { new Vector3(d.x, d.y), new Vector3(d.x, d.w), new Vector3(d.z, d.y), new Vector3(d.z, d.w) })
            {
                Vector3 point = relativeTo.InverseTransformPoint(widget.transform.TransformPoint(corner));
                if (!any)
                {
                    bounds = new Bounds(point, Vector3.zero);
                    any = true;
                }
                else
                {
                    bounds.Encapsulate(point);
                }
            }
        }
        return bounds;
    }
}
