// Stand-in for GoKit's tweens as the game calls them: Transform.localPositionTo moves the local position to a value
// over a duration (game time, linear), then the tween removes itself.
using UnityEngine;

public class GoTween : MonoBehaviour
{
    private float m_duration;
    private float m_elapsed;
    private Vector3 m_from;
    private Vector3 m_to;

    private void Update()
    {
        m_elapsed += Time.deltaTime;
        transform.localPosition = Vector3.Lerp(m_from, m_to, m_duration > 0f ? m_elapsed / m_duration : 1f);
        if (m_elapsed >= m_duration)
        {
            Destroy(this);
        }
    }

    internal static GoTween Begin(Transform target, float duration, Vector3 to)
    {
        GoTween tween = target.gameObject.AddComponent<GoTween>();
        tween.m_duration = duration;
        tween.m_from = target.localPosition;
        tween.m_to = to;
        return tween;
    }
}

public static class GoKitTweenExtensions
{
    public static GoTween localPositionTo(this Transform self, float duration, Vector3 endValue)
    {
        return GoTween.Begin(self, duration, endValue);
    }
}
