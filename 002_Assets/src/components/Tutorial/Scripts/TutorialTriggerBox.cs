/*
 * Fires tutorial triggers by checking each frame whether the ball position lies inside a box built
 * from this object's collider. The box's centre and size are converted from screen to world space.
 * Crossing into or out of the box sends TriggerEnter or TriggerLeave to the target mapped for that
 * type.
 */
using UnityEngine;

/**
 * TRIGGER
 * 
 * World: Own it!
 * 
 */

public class TutorialTriggerBox : MonoBehaviour
{
    public enum EType
    {
        Enter,
        Leave,
        Stay
    }

    [System.Serializable]
    public class TypeTargetMapping
    {
        public EType type;
        public GameObject target;
    }

    public TypeTargetMapping[] m_mappings = null;

    private Bounds m_bounds = new Bounds();

    private bool m_hasEntered = false;

    private void Start()
    {
        m_bounds = collider.bounds;
        m_bounds.center = MathHelper.ConvertScreenPosToWorld(transform.localPosition);

        // Convert bound size from screen to world

        m_bounds.size = MathHelper.ConvertScreenSizeToWorld(m_bounds.size);
    }

    private void Update()
    {
        // m_hasEntered makes each crossing fire once, so a ball resting inside sends a single
        // TriggerEnter, not one per frame.
        if(!m_hasEntered && m_bounds.Contains(Ball.Instance.Position))
        {
            m_hasEntered = true;
            OnTriggerEnter(null);
        }
        else
        if(m_hasEntered && !m_bounds.Contains(Ball.Instance.Position))
        {
            m_hasEntered = false;
            OnTriggerLeave(null);
        }
    }

    /// <summary>
    /// OnTriggerEnter and OnTriggerStay carry Unity's physics callback names, so the engine may
    /// also call them on collider contact. Update never calls the Stay handler.
    /// </summary>
    private void OnTriggerEnter(Collider collider)
    {
        GameObject target = GetTarget(EType.Enter);

        if(target != null)
        {
            // By default, SendMessage logs an error if the target has no TriggerEnter method.
            target.SendMessage("TriggerEnter");
        }
    }

    private void OnTriggerLeave(Collider collider)
    {
        GameObject target = GetTarget(EType.Leave);

        if(target != null)
        {
            target.SendMessage("TriggerLeave");
        }
    }

    private void OnTriggerStay(Collider collider)
    {
        GameObject target = GetTarget(EType.Stay);

        if(target != null)
        {
            target.SendMessage("TriggerStay");
        }
    }

    private GameObject GetTarget(EType type)
    {
        // The first mapping of the requested type wins; m_mappings must be assigned.
        foreach(TypeTargetMapping mapping in m_mappings)
        {
            if(mapping.type == type)
            {
                return mapping.target;
            }
        }

        return null;
    }
}
