/*
 * Gives a button press and click feedback by scaling a target transform. A click tweens the target
 * up to its base scale times m_clickedScale, reverses the same tween back down, then destroys it,
 * restores the base scale and calls ReadyForSend on an attached DelayedButtonSend. Pressing tweens
 * up to the same scale and releasing tweens back. Enabling and disabling register the object with,
 * and unregister it from, that sender.
 */
using UnityEngine;

public class UIButtonScaleOnClick : MonoBehaviour
{
	public Transform m_tweenTarget;

	public Vector3 m_pressedScale = new Vector3(1.1f, 1.1f, 1.1f);

	public Vector3 m_clickedScale = new Vector3(1.15f, 1.15f, 1.15f);

	public float m_duration = 0.1f;

	public float m_delay;

	private bool m_started;

	private bool m_reachedMid;

	private Vector3 m_scale = Vector3.zero;

	private TweenScale m_tweenScale;

	private DelayedButtonSend m_sendComponent;

	private void Start()
	{
		// Guarded so that OnClick or OnPress can run this setup first if they arrive before Start.
		if (!m_started)
		{
			m_started = true;
			if (m_tweenTarget == null)
			{
				m_tweenTarget = base.transform;
			}
			// The base scale is captured once, and every restore returns to it.
			m_scale = m_tweenTarget.localScale;
		}
	}

	private void OnEnable()
	{
		if (m_sendComponent == null)
		{
			m_sendComponent = GetComponent<DelayedButtonSend>();
		}
		if (m_started && m_tweenTarget != null)
		{
			m_tweenTarget.localScale = m_scale;
		}
		if (m_sendComponent != null)
		{
			m_sendComponent.Register(base.gameObject);
		}
	}

	private void OnDisable()
	{
		// Leaves a half-finished click tween at the base scale and drops it, so the next click
		// starts a new one.
		if (m_started && m_tweenTarget != null && m_tweenScale != null)
		{
			m_tweenScale.value = m_scale;
			m_tweenScale.enabled = false;
			m_tweenScale = null;
		}
		m_reachedMid = false;
		if (m_sendComponent != null)
		{
			m_sendComponent.Unregister(base.gameObject);
		}
	}

	private void OnClick()
	{
		if (!base.enabled)
		{
			return;
		}
		if (!m_started)
		{
			Start();
		}
		// While a click tween exists, further clicks are ignored.
		if (!(m_tweenScale != null))
		{
			m_tweenTarget.localScale = m_scale;
			m_tweenScale = TweenScale.Begin(m_tweenTarget.gameObject, m_duration, Vector3.Scale(m_scale, m_clickedScale));
			m_tweenScale.method = UITweener.Method.EaseInOut;
			m_tweenScale.eventReceiver = base.gameObject;
			// callWhenFinished holds a method name that is sent to eventReceiver when the tween
			// ends, which chains the up half to OnScaleMid.
			m_tweenScale.callWhenFinished = "OnScaleMid";
			m_tweenScale.delay = m_delay;
		}
	}

	private void OnPress(bool isPressed)
	{
		if (!base.enabled)
		{
			return;
		}
		if (!m_started)
		{
			Start();
		}
		TweenScale tweenScale = TweenScale.Begin(m_tweenTarget.gameObject, m_duration, (!isPressed) ? m_scale : Vector3.Scale(m_scale, m_clickedScale));
		tweenScale.method = UITweener.Method.EaseInOut;
	}

	private void OnScaleMid()
	{
		m_reachedMid = true;
		if (m_tweenScale != null)
		{
			m_tweenScale.callWhenFinished = "OnScaleEnd";
			// Play(false) runs the same tween in reverse, back to the base scale, and then
			// OnScaleEnd is called.
			m_tweenScale.Play(false);
		}
	}

	private void OnScaleEnd()
	{
		// The flag makes sure cleanup only follows the reverse half, after OnScaleMid.
		if (m_reachedMid)
		{
			m_reachedMid = false;
			if (m_tweenScale != null)
			{
				Object.Destroy(m_tweenScale);
				m_tweenScale = null;
				m_tweenTarget.localScale = m_scale;
			}
			if (m_sendComponent != null)
			{
				m_sendComponent.ReadyForSend(base.gameObject, null);
			}
		}
	}
}
