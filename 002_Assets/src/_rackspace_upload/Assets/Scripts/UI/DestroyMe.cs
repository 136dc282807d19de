/*
 * Counts m_selfDestroyIn down by frame time and destroys its own GameObject when the count reaches
 * zero.
 */
using UnityEngine;

public class DestroyMe : MonoBehaviour
{
    public float m_selfDestroyIn = 0;

    private void Destroy()
    {
        Object.Destroy(gameObject);
    }

    private void DestroyImmediate()
    {
        Object.DestroyImmediate(gameObject);
    }

    private void Update()
    {
        // A start value of zero or below is never counted, so the object stays.
        if (m_selfDestroyIn > 0)
        {
            m_selfDestroyIn -= Time.deltaTime;

            if (m_selfDestroyIn <= 0)
            {
                Destroy();
            }
        }
    }
}
