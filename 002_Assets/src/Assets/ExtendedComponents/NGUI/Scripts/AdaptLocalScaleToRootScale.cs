/*
 * Copies the first root scale axis that differs from 1 onto this object's other two local axes,
 * leaving that axis at 1; at unit root scale the scale is left untouched.
 */
using UnityEngine;

public class AdaptLocalScaleToRootScale : MonoBehaviour
{
    /// <summary>
    /// Determines which Scale difference to look for in the Parent
    /// </summary>
    public GameObject m_rootParent;

    private void Start()
    {
        Vector3 rescale = new Vector3(1, 1, 1);

        // Axes are checked in x, y, z order, so a root scale of (2, 1, 3) yields (1, 2, 2).
        if(m_rootParent.transform.localScale.x != 1)
        {
            rescale.y = rescale.z = m_rootParent.transform.localScale.x;
        }
        else if(m_rootParent.transform.localScale.y != 1)
        {
            rescale.x = rescale.z = m_rootParent.transform.localScale.y;
        }
        else if(m_rootParent.transform.localScale.z != 1)
        {
            rescale.x = rescale.y = m_rootParent.transform.localScale.z;
        }
        else
        {
            return;
        }

        transform.localScale = rescale;
    }
}
