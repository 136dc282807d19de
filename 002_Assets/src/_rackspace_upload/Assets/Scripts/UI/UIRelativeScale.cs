/*
 * Once, at Start, rescales this transform against a 3:2 reference aspect. When the screen matches
 * it exactly, the work is skipped unless m_resizeEvenIfNative is set. A scene without a UIRoot
 * only logs a warning.
 */
using UnityEngine;

public class UIRelativeScale : MonoBehaviour
{
    public enum EScaleAxis
    {
        Both,
        XAxis,
        YAxis,
    }

    private void Start()
    {
        UIRoot root = GameObject.FindObjectOfType(typeof(UIRoot)) as UIRoot;

        if (root == null)
        {
            Debug.LogWarning("Failed to find UIRoot object, exiting UIRelativeScale setup...");
            return;
        }

        float screenAR = (float)Screen.width / (float)Screen.height;
        float referenceAR = 1.5f;
        float widthRatio = (((float)(Screen.width) / (float)(Screen.height)) / referenceAR);

        if (!m_resizeEvenIfNative)
        {
            if (screenAR == referenceAR)
            {
                // early out if the screen is of native size.
                return;
            }
        }
    
        // Determine size
        float width = 1;
        float height = 1;

        // get wider.
        if (Screen.width > Screen.height)
        {
            // At 1920 by 1080 with scale 1, the ratio is about 1.185, so width becomes 1.185 and
            // height 1.185 divided by 1.778, about 0.667.
            width = widthRatio * transform.localScale.x;
            height = width / screenAR;
        }
        // get taller.
        else
        {
            // In portrait the ratio scales y and x follows from the aspect; 640 by 960 with scale
            // 1 gives height 0.444 and width 0.296.
            height = widthRatio * transform.localScale.y; 
            width = height * screenAR;
        }

        Vector3 newScale;

        // m_Axis picks which computed axes replace the current scale; z is always kept.
        if (m_Axis == EScaleAxis.Both)
        {
            newScale = new Vector3(width, height, transform.localScale.z);
        }
        else if (m_Axis == EScaleAxis.XAxis)
        {
            newScale = new Vector3(width, transform.localScale.y, transform.localScale.z);
        }
        else
        {
            newScale = new Vector3(transform.localScale.x, height, transform.localScale.z);
        }

        transform.localScale = newScale;
    }

    public EScaleAxis m_Axis = EScaleAxis.Both;
    public bool m_resizeEvenIfNative = false;
}
