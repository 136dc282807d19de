/*
 * Plays a looping gesture in which the hand slides from m_fromTarget to m_toTarget while a trail
 * sprite fills behind it. Each pass fades in and out, and the loop repeats until Stop hides the
 * object.
 */
using UnityEngine;
using System.Collections;

public class TutorialHandMoveAnimation : TutorialHandAnimation
{
    public GameObject m_handObject = null;
    public UISprite m_trailSprite = null;

    public Transform m_fromTarget = null;
    public Transform m_toTarget = null;

    public float m_moveSpeed = 1.0f;
    public float m_startDelay = 0.5f;
    public float m_repeatDelay = 3.0f;

    public Vector3 m_trailSpriteOffset = new Vector3(-55, 100, 0);

    private bool m_animate = false;

    public override void Setup()
    {
        NGUITools.SetActive(gameObject, false);
    }

    public override void Play(string text)
    {
        base.Play(text);

        NGUITools.SetActiveSelf(gameObject, true);

        // Restarting the routine keeps a second Play from running two loops on the same hand and
        // trail.
        StopAllCoroutines();
        StartCoroutine(AnimationRoutine());
    }

    public override void Stop()
    {
        m_animate = false;

        // Deactivating the object also halts its coroutine, so the loop ends at once rather than
        // at its next m_animate check.
        NGUITools.SetActive(gameObject, false);
    }

    private IEnumerator AnimationRoutine()
    {
        m_animate = true;

        while(m_animate)
        {
            // Reset

            m_handObject.transform.localPosition = m_fromTarget.localPosition;
            m_trailSprite.fillAmount = 0;

            // Fade in

            TweenAlpha.Begin(gameObject, 0.25f, 0.0f, 1.0f);
            yield return new WaitForSeconds(0.25f);

            // Wait for start

            yield return new WaitForSeconds(m_startDelay);

            NGUITools.SetActiveChildren(gameObject, true);

            // Move

            float delta = 0;

            while(delta < 1)
            {
                // At m_moveSpeed 1 the slide takes about one second at any frame rate, and a speed
                // of 2 halves that. Vector3.Lerp clamps delta, so the last frame lands exactly on
                // m_toTarget.
                delta += Time.deltaTime * m_moveSpeed;
                m_handObject.transform.localPosition = Vector3.Lerp(m_fromTarget.localPosition, m_toTarget.localPosition, delta);
                m_trailSprite.fillAmount = delta;

                yield return new WaitForEndOfFrame();
            }

            // Fade out

            TweenAlpha.Begin(gameObject, 0.5f, 1.0f, 0.0f);
            // The fade-out time is subtracted from the following wait, so with m_repeatDelay 3 the
            // next pass begins 3 seconds after the fade starts.
            yield return new WaitForSeconds(0.5f);

            // Wait for repeat

            yield return new WaitForSeconds(m_repeatDelay - 0.5f);
        }
    }
}
