/*
 * Collects one ready signal from each registered object. Once the last signal arrives, it runs the
 * callbacks gathered along the way and arms itself for the next round.
 */
using UnityEngine;
using System.Collections.Generic;

public class DelayedButtonSend : MonoBehaviour
{
    public void Register(GameObject go)
    {
        m_registeredObjects.Add(go);
        m_waitForObject.Add(go);
    }

    public void Unregister(GameObject go)
    {
        m_waitForObject.Remove(go);
        m_registeredObjects.Remove(go);
    }

    private void OnEnable()
    {
        m_waitForObject.Clear();
        m_waitForObject.AddRange(m_registeredObjects);
    }

    /// <summary>
    /// Callbacks accumulate across calls. With A and B registered, A's call with cb1 only removes
    /// A, and B's call with cb2 empties the list and runs cb1 then cb2. With nothing registered,
    /// any call fires at once, and an object registered twice must report twice.
    /// </summary>
    public void ReadyForSend(GameObject go, System.Action onSend = null)
    {
        m_waitForObject.Remove(go);

        m_onSend += onSend;

        if (m_waitForObject.Count == 0)
        {
            if (m_onSend != null)
            {
                m_onSend();
            }

            m_onSend = null;

            // add back registered objects.
            m_waitForObject.AddRange(m_registeredObjects);
        }
    }

    private System.Action m_onSend;

    private List<GameObject> m_waitForObject = new List<GameObject>();
    private List<GameObject> m_registeredObjects = new List<GameObject>();
}
