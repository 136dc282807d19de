// Stand-in for NGUI's tweens (UITweener, TweenAlpha, TweenScale, TweenColor) and EventDelegate: a tween moves its
// value from 'from' to 'to' over its duration in its Update (real time, as NGUI's tweens ignore the time scale),
// then calls its onFinished delegates and its event receiver.
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
    public delegate void Callback();

    private readonly Callback m_callback;

    public EventDelegate(Callback callback)
    {
        m_callback = callback;
    }

    public static void Add(List<EventDelegate> list, Callback callback)
    {
        if (!list.Exists(d => d.m_callback == callback))
        {
            list.Add(new EventDelegate(callback));
        }
    }

    public static void Execute(List<EventDelegate> list)
    {
        // A null list or null entry throws here; NGUI's Execute skips both and removes one-shot
        // delegates once they have run.
        foreach (EventDelegate d in list.ToArray())
        {
            d.m_callback();
        }
    }
}

public abstract class UITweener : MonoBehaviour
{
    public enum Method
    {
        Linear,
        EaseIn,
        EaseOut,
        EaseInOut
    }

    public enum Style
    {
        Once,
        Loop,
        PingPong
    }

    private bool m_started;
    private float m_startTime;
    private float m_factor;
    private float m_direction = 1f;

    public Method method = Method.Linear;
    public Style style = Style.Once;
    public float delay;
    public float duration = 1f;
    public GameObject eventReceiver;
    public string callWhenFinished;
    public List<EventDelegate> onFinished = new List<EventDelegate>();


    public void Play(bool forward)
    {
        m_direction = forward ? 1f : -1f;
        enabled = true;
    }

    // Back to the start of its direction, to play again.
    public void ResetToBeginning()
    {
        m_started = false;
        m_factor = m_direction > 0f ? 0f : 1f;
        Sample(m_factor, false);
    }

    private void Update()
    {
        if (!m_started)
        {
            m_started = true;
            m_startTime = Time.unscaledTime + delay;
        }
        if (Time.unscaledTime < m_startTime)
        {
            return;
        }
        m_factor += (duration > 0f ? Time.unscaledDeltaTime / duration : 1f) * m_direction;
        if (style == Style.Loop && m_factor > 1f)
        {
            m_factor -= Mathf.Floor(m_factor);
        }
        else if (style == Style.PingPong && (m_factor > 1f || m_factor < 0f))
        {
            m_factor = m_factor > 1f ? 2f - m_factor : -m_factor;
            m_direction = -m_direction;
        }
        if (style == Style.Once && (m_factor > 1f || m_factor < 0f))
        {
            m_factor = Mathf.Clamp01(m_factor);
            Sample(m_factor, true);
            enabled = false;
            EventDelegate.Execute(onFinished);
            if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
            {
                eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
            }
            return;
        }
        Sample(m_factor, false);
    }

    public void Sample(float factor, bool isFinished)
    {
        float t = Mathf.Clamp01(factor);
        // NGUI eases with sine curves (EaseIn 1−sin(π/2·(1−t)), EaseOut sin(π/2·t), EaseInOut
        // t−sin(2πt)/2π), then applies its animation curve; this stub uses t², 1−(1−t)² and
        // smoothstep, which agree at the ends: EaseIn at t = 0.5 gives 0.25 here, about 0.29 in
        // NGUI.
        if (method == Method.EaseIn)
        {
            t = t * t;
        }
        else if (method == Method.EaseOut)
        {
            t = 1f - (1f - t) * (1f - t);
        }
        else if (method == Method.EaseInOut)
        {
            t = t * t * (3f - 2f * t);
        }
        OnUpdate(t, isFinished);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    // The object's tween of this type, restarted from its beginning.
    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null)
        {
            comp = go.AddComponent<T>();
        }
        comp.m_started = false;
        comp.m_factor = 0f;
        comp.m_direction = 1f;
        comp.duration = duration;
        comp.style = Style.Once;
        comp.eventReceiver = null;
        comp.callWhenFinished = null;
        comp.enabled = true;
        return comp;
    }

    // A tween of no duration ends at once.
    protected T Started<T>() where T : UITweener
    {
        if (duration <= 0f)
        {
            Sample(1f, true);
            enabled = false;
        }
        return (T)this;
    }
}

public class TweenAlpha : UITweener
{
    private float m_alpha = 1f;

    public float from = 1f;
    public float to = 1f;

    // The alpha of the object's widget or panel (or of one below it), else its own.
    public float value
    {
        get
        {
            UIRect rect = Target;
            return rect != null ? rect.alpha : m_alpha;
        }
        set
        {
            UIRect rect = Target;
            if (rect != null)
            {
                rect.alpha = value;
            }
            m_alpha = value;
        }
    }

    private UIRect Target
    {
        get
        {
            UIRect rect = GetComponent<UIRect>();
            return rect != null ? rect : GetComponentInChildren<UIRect>();
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Mathf.Lerp(from, to, factor);
    }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration);
        comp.from = comp.value;
        comp.to = alpha;
        return comp.Started<TweenAlpha>();
    }

    public static TweenAlpha Begin(GameObject go, float duration, float from, float to)
    {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration);
        comp.from = from;
        comp.to = to;
        comp.value = from;
        return comp.Started<TweenAlpha>();
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    public Vector3 value
    {
        get { return transform.localScale; }
        set { transform.localScale = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Vector3.Lerp(from, to, factor);
    }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale comp = Begin<TweenScale>(go, duration);
        comp.from = comp.value;
        comp.to = scale;
        return comp.Started<TweenScale>();
    }

    public static TweenScale Begin(GameObject go, float duration, Vector3 from, Vector3 to)
    {
        TweenScale comp = Begin<TweenScale>(go, duration);
        comp.from = from;
        comp.to = to;
        comp.value = from;
        return comp.Started<TweenScale>();
    }
}

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    public Color value
    {
        // Only a UIWidget on this object itself is used, with a NullReferenceException if there is
        // none; NGUI's TweenColor also drives a child widget, a sprite renderer, a material or a
        // light.
        get { return GetComponent<UIWidget>().color; }
        set { GetComponent<UIWidget>().color = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Color.Lerp(from, to, factor);
    }

    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        TweenColor comp = Begin<TweenColor>(go, duration);
        comp.from = comp.value;
        comp.to = color;
        return comp.Started<TweenColor>();
    }
}
