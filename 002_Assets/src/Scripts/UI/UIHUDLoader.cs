/*
 * Reparents the assigned HUD object under this one on Awake and resets its local transform so it
 * sits at this object's origin with unit scale.
 */
using UnityEngine;

public class UIHUDLoader : MonoBehaviour
{
    public GameObject m_xPlatformHUD;

    private void Awake()
    {
        m_xPlatformHUD.transform.parent = transform;
        m_xPlatformHUD.transform.localPosition = Vector3.zero;
        m_xPlatformHUD.transform.localRotation = Quaternion.identity;
        m_xPlatformHUD.transform.localScale = Vector3.one;
    }
}
