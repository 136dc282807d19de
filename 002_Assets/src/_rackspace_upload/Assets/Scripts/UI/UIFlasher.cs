/*
 * On enable, pulses the object's scale between 1 and 1.2, reversing after each tween until
 * m_maxRepeats tweens have run, and starts a TweenAlpha beside it.
 */
using UnityEngine;

public class UIFlasher : MonoBehaviour
{
    public int m_maxRepeats = 0;
    public float m_duration = 0.5f;

    private bool m_playForward = true;
    private TweenScale m_tweenScale = null;

    private int m_repeatCount = 0;

    void Awake()
    {
    }

    private void OnEnable()
    {
        m_playForward = true;
        m_repeatCount = 0;
        Play(m_playForward);

        TweenAlpha.Begin(gameObject, m_duration, 0.5f, 1f);
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    private void Play(bool forward)
    {
        StartCoroutine(PlayRoutine(forward));
    }

    private System.Collections.IEnumerator PlayRoutine(bool forward)
    {
        // The scale tween starts at end of frame; OnDisable stops this routine, so a disabled
        // flasher starts no new tween.
        yield return new WaitForEndOfFrame();

        m_tweenScale = TweenScale.Begin(gameObject, m_duration, forward ? new Vector3(1, 1, 1) : new Vector3(1.2f, 1.2f, 1.2f), forward ? new Vector3(1.2f, 1.2f, 1.2f) : new Vector3(1, 1, 1));
        EventDelegate.Add(m_tweenScale.onFinished, OnDone);
    }

    public void OnDone()
    {
        m_repeatCount++;

        // m_maxRepeats 3 runs forward, back, forward and stops; 0 or 1 runs only the first tween.
        if (m_repeatCount < m_maxRepeats)
        {
            m_playForward = !m_playForward;
            Play(m_playForward);
        }
    }
}
