using UnityEngine;
using System.Collections;

/**
 * CAMERA SHOW DELAY
 * 
 * Enables a camera after a defined number of frames. This is necessary to
 * avoid cameras rendering when information has been propagated yet.
 * 
 * World: any
 * Player: any
 * 
 */

[RequireComponent(typeof(Camera))]
public class CameraShowDelay : MonoBehaviour
{
    public int m_frameCount = 1;

    private void Awake()
    {
        // Disabled from Awake so the camera renders nothing until Start's frame wait has finished.
        camera.enabled = false;
    }

    /// <summary>
    /// Waits m_frameCount end-of-frame points, then enables the camera; zero or less enables it at
    /// once.
    /// </summary>
    private IEnumerator Start()
    {
        for(int i = 0; i < m_frameCount; i++)
        {
            yield return new WaitForEndOfFrame();
        }

        camera.enabled = true;
    }
}
