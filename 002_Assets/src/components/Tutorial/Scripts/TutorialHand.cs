/*
 * Singleton that plays one configured hand animation at a time, chosen by EAnimation.
 * PlayAnimation stops any current animation, clones the matching prefab as a child, places it at
 * the configured position and plays it with the configured text. Stop halts and destroys that
 * clone.
 */
using UnityEngine;

public class TutorialHand : MonoBehaviour
{
    public enum EAnimation
    {
        Press,
        Dribble,
        Pass,
        Shoot,
        Tackle
    }

    [System.Serializable]
    public class AnimationData
    {
        public EAnimation animation = EAnimation.Press;

        public TutorialHandAnimation handAnimationPrefab = null;
        /// <summary>
        /// Holds the runtime clone. It is not serialized and exists only between PlayAnimation and
        /// Stop.
        /// </summary>
        [System.NonSerialized] public TutorialHandAnimation handAnimation = null;

        public string text = string.Empty;
        public Vector3 position = Vector3.zero;
    }

    public AnimationData[] m_animations = null;
    private AnimationData m_activeAnimation = null;

    private static TutorialHand s_instance = null;

    public static TutorialHand Instance
    {
        get
        {
            if(s_instance == null)
            {
                // Throws rather than returning null, so callers that may run without a hand must
                // check HasInstance first.
                throw new UnityException("TutorialHand: Missing instance!");
            }

            return s_instance;
        }
    }

    public static bool HasInstance
    {
        get { return s_instance != null; }
    }
    
    private void Awake()
    {
        if(s_instance != null)
        {
            // A second instance throws instead of replacing the first.
            throw new UnityException("TutorialHand: Only one instance allowed!");
        }

        s_instance = this;
    }

    public bool HasActiveAnimation
    {
        get { return m_activeAnimation != null; }
    }

    public EAnimation ActiveAnimation
    {
        // Throws a NullReferenceException when nothing is playing, so check HasActiveAnimation
        // first.
        get { return m_activeAnimation.animation; }
    }

    public AnimationData ActiveAnimationData
    {
        get { return m_activeAnimation; }
    }

    private void Start()
    {

    }

    public void PlayAnimation(EAnimation animation)
    {
        if(m_activeAnimation != null)
        {
            // Playing the same animation again restarts it with a fresh clone.
            Stop();
        }

        m_activeAnimation = FindAnimation(animation);

        if(m_activeAnimation != null)
        {
            // Stop always clears handAnimation, so each play of a found entry creates a new clone
            // from its prefab.
            if(m_activeAnimation.handAnimation == null)
            {
                // Clone prefab

                m_activeAnimation.handAnimation = NGUITools.AddChild(gameObject, m_activeAnimation.handAnimationPrefab.gameObject).GetComponent<TutorialHandAnimation>();
            }

            // Apply position

            m_activeAnimation.handAnimation.transform.localPosition = m_activeAnimation.position;

            // Execute animation

            m_activeAnimation.handAnimation.Play(m_activeAnimation.text);
        }
    }

    public void Stop()
    {
        if(m_activeAnimation == null)
        {
            return;
        }

        // Disable hand animation

        m_activeAnimation.handAnimation.Stop();

        // Destroy hand animation instance

        Destroy(m_activeAnimation.handAnimation.gameObject);
        m_activeAnimation.handAnimation = null;

        // Discard active animation

        m_activeAnimation = null;
    }

    private AnimationData FindAnimation(EAnimation animation)
    {
        // Returns the first entry whose animation matches, or null, in which case nothing is left
        // active. m_animations must be assigned.
        foreach(AnimationData data in m_animations)
        {
            if(data.animation == animation)
            {
                return data;
            }
        }

        return null;
    }
}
