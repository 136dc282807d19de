/*
 * Cycles through a list of UI objects, showing one at a time and sliding the next one up into
 * place. A state machine drives it: Idle waits out the current object's displayTime, then
 * SwitchObject starts the slide. Moving lasts m_moveTime before returning to Idle, and its leave
 * step deactivates the object that slid out. Paused has no callbacks, so Stop freezes the cycle
 * until Resume enters Idle again. Enabling resets the cycle to the first object at the origin.
 */
using UnityEngine;
using System.Collections;
using Velverix.Utilities;

[System.Serializable]
public class UIRotatorObject
{
    public GameObject parentObject;
    /// <summary>
    /// displayTime is the idle time before sliding on, and parentActiveTime the idle time after
    /// which components are switched off. size is the height used to space this object during a
    /// slide.
    /// </summary>
    public float displayTime;
    public float parentActiveTime;

    public float size = 100;
}

[RequireComponent(typeof(UIPanel))]
public class UIRotator : MonoBehaviour
{
    private enum EState
    {
        Idle,
        Moving,
        Paused,
    }

    public UIRotatorObject[] m_objects;
    private int m_objectIndex = 0;

    private UIRotatorObject m_currentObject = null;
    private UIRotatorObject m_previousObject = null;

    public float m_moveTime = 1;
    public float m_spacing = 5;
    public int m_onHoverChangeTo = -1;

    private StateMachine<EState> m_states = new StateMachine<EState>();

    private void Start()
    {
        m_states.AddState(EState.Idle, OnIdleEnter, OnIdleUpdate, null);
        m_states.AddState(EState.Moving, OnMoveEnter, OnMoveUpdate, OnMoveLeave);
        m_states.AddState(EState.Paused, null, null, null);

        for (int i = 0; i < m_objects.Length; i++)
        {
            NGUITools.SetActive(m_objects[i].parentObject, false);
        }
    }

    private void OnEnable()
    {      
        StartCoroutine(InitializeRoutine());
    }

    private IEnumerator InitializeRoutine()
    {
        // On first enable, waiting for end of frame lets Start register the states before Idle is
        // triggered; m_objects must hold at least one entry.
        yield return new WaitForEndOfFrame();

        for (int i = 0; i < m_objects.Length; i++)
        {
            NGUITools.SetActive(m_objects[i].parentObject, false);
        }

        UIRotatorObject firstObject = m_objects[0];
        NGUITools.SetActive(firstObject.parentObject, true);
        firstObject.parentObject.transform.localPosition = Vector3.zero;

        m_objectIndex = 0;
        m_currentObject = firstObject;

        m_states.TriggerState(EState.Idle);
    }

    private void Update()
    {
        m_states.Update();
    }

    private void OnIdleEnter()
    {
    }

    private void OnIdleUpdate()
    {
        // Once parentActiveTime has passed in Idle, EnableComponents switches off the
        // MonoBehaviours on the current object's parent, and repeats that every frame after.
        if (m_states.TimeInState >= m_currentObject.parentActiveTime)
        {
            EnableComponents(m_previousObject, false);
        }

        if (m_states.TimeInState >= m_currentObject.displayTime)
        {
            // Disable components on active parent as it time is exceeded
            if (m_currentObject.displayTime < m_currentObject.parentActiveTime)
            {
                EnableComponents(m_previousObject, false);
            }

            SwitchObject(GetNextObject());
            m_states.TriggerState(EState.Moving);
        }
    }

    private void OnMoveEnter()
    {
        if (m_currentObject != null)
        {
            m_currentObject.parentObject.SetActive(true);
        }
    }

    private void OnMoveUpdate()
    {
        if (m_states.TimeInState >= m_moveTime)
        {
            if (m_previousObject != null)
            {
                // After the slide, the current object's MonoBehaviours are turned back on, but
                // only when a previous object exists.
                EnableComponents(m_previousObject, true);
            }

            m_states.TriggerState(EState.Idle);
        }
    }

    private void OnMoveLeave()
    {
        if (m_previousObject != null)
        {
            m_previousObject.parentObject.SetActive(false);
        }
    }

    public void Resume()
    { 
        if (m_states.CurrentStateType != EState.Idle)
        {
            m_states.TriggerState(EState.Idle);
        }
    }

    public void Stop()
    {
        m_states.TriggerState(EState.Paused);
    }

    private void SwitchObject(UIRotatorObject nextObject)
    {
        if (nextObject == null)
        {
            Debug.LogError("Can not rotate to null object!");
            return;
        }

        // With size 100 and spacing 5 for both objects, the next object starts 105 below the
        // current one. The current one slides to 105 above its position while the next slides to
        // the origin, both over m_moveTime.
        nextObject.parentObject.transform.localPosition = m_currentObject.parentObject.transform.localPosition - new Vector3(0, nextObject.size + m_spacing);
        NGUITools.SetActive(nextObject.parentObject, true);

        m_currentObject.parentObject.transform
            .localPositionTo(m_moveTime, m_currentObject.parentObject.transform.localPosition + new Vector3(0, m_currentObject.size + m_spacing));
        nextObject.parentObject.transform
            .localPositionTo(m_moveTime, Vector3.zero);

        m_previousObject = m_currentObject;
        m_currentObject = nextObject;
    }

    private void EnableComponents(UIRotatorObject rotatorObject, bool enable)
    {
        // Acts on each MonoBehaviour on m_currentObject's parent object itself, not on its
        // children.
        MonoBehaviour[] components = m_currentObject.parentObject.GetComponents<MonoBehaviour>();

        foreach (MonoBehaviour component in components)
        {
            component.enabled = enable;
        }
    }

    private UIRotatorObject GetNextObject()
    {
        // Wraps past the last entry, so three objects run 0, 1, 2, 0.
        int nextIndex = m_objectIndex + 1;

        // Check if end of list, cycle back to first object
        if (nextIndex >= m_objects.Length)
        {
            nextIndex = 0;         
        }

        m_objectIndex = nextIndex;
        return m_objects[nextIndex];
    }

    private UIRotatorObject GetObjectByIndex(int index)
    {
        // An out-of-range index gives null and leaves m_objectIndex unchanged.
        if (index < 0 || index >= m_objects.Length)
        {
            return null;
        }

        m_objectIndex = index;
        return m_objects[index];
    }
}
