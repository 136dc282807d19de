/*
 * Makes an object pulse by adding a ping-pong TweenScale between m_scale times its current scale
 * and that current scale. StopBouncing removes the tween and restores the scale captured by
 * StartBouncing.
 */
using UnityEngine;

public class UIPingPongTweener : MonoBehaviour
{
	public Vector3				m_scale							= new Vector3(1.1f, 1.1f, 1.1f);
	public float				m_duration						= 0.2f;

	private TweenScale			m_scaler;
	private Vector3				m_scaleOrigin					= Vector3.one;
	
	private bool				m_isBouncing;
	public bool					IsBouncing
	{
		get{ return m_isBouncing; }
	}
		
	public void StartBouncing()
	{
		// Stopping first restores the resting scale before it is captured again.
		if (m_scaler != null)
			StopBouncing();
		
		// Select bouncer
		m_scaleOrigin = transform.localScale;
		Vector3 sc = transform.localScale;
		sc.x = m_scale.x * m_scaleOrigin.x;
		sc.y = m_scale.y * m_scaleOrigin.y;
		sc.z = m_scale.z * m_scaleOrigin.z;
		// With a resting scale of (2,2,1) and m_scale 1.1, the tween swings between (2.2,2.2,1.1)
		// and (2,2,1) every 0.2 seconds.
		m_scaler = TweenScale.Begin(gameObject, m_duration, sc);
		m_scaler.from = sc;
		m_scaler.to = m_scaleOrigin;
		m_scaler.style = UITweener.Style.PingPong;
		m_isBouncing = true;
	}
	
	public void StopBouncing()
	{
		if (m_scaler != null)
		{
			m_scaler.ResetToBeginning();
			m_scaler.enabled = false;
			m_scaler.onFinished = null;
			Destroy(m_scaler);
			// The scale is restored after the tween is disabled and destroyed, so the tween cannot
			// overwrite it.
			transform.localScale = m_scaleOrigin;
			m_scaler = null;
			m_isBouncing = false;
		}
	}
}
