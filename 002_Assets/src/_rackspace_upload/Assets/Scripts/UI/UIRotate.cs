/*
 * Spins the object about its z axis by m_rotateSpeed degrees per second, in edit mode too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIRotate : MonoBehaviour 
{
    public float m_rotateSpeed = 360;

    private void Update()
    {
        transform.Rotate(Vector3.forward, m_rotateSpeed * Time.deltaTime);
    }
}
