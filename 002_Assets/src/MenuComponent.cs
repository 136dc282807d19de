/*
 * Slides a UI widget in and out past the screen edges. RecalculateBounds records the rest position
 * and computes one off-screen position per direction; Start calls it unless m_dontInStart is set,
 * and until it runs, every end position is zero. Show and Hide start a delayed routine on
 * Coroutiner that fills the shared animation fields. FixedUpdate then moves the transform from
 * those fields on each step, and EndAnimation snaps it to the end, settles IsVisible, and runs the
 * OnShow or OnHide hook and the callback. The instant variants fill the same fields and go
 * straight to EndAnimation.
 */
using UnityEngine;
using System;
using Velverix.Utilities;

public class MenuComponent : MonoBehaviour
{
	public bool IsVisible
	{
		get { return m_isVisible; }
		set { m_isVisible = value; }
	}

	public bool IsAnimating
	{
		get { return m_animRun; }
	}

	public EAnimationType ShowFrom
	{
		get { return m_showFrom; }
		set { m_showFrom = value; }
	}

	public EAnimationType HideTo
	{
		get { return m_hideTo; }
		set { m_hideTo = value; }
	}

	public bool m_startShown = false;
	public float m_animationTime = 1.0f;
	public bool m_springLerp = true;
	public float m_springStrength = 10.0f;
	public float m_offset = 10.0f;

	public EAnimationType m_showFrom;
	public EAnimationType m_hideTo;

	/// <summary>
	/// When set, Show clears m_showDelay after its first positive use, so only the first Show
	/// waits.
	/// </summary>
	public bool m_showDelayOnce = false;
	public float m_showDelay = 0.0f;
	public float m_hideDelay = 0.0f;

	public bool m_dontInStart = false;

	/// <summary>
	/// RecalculateBounds replaces this with ScreenType.GetForcedScreenSize; CalculateEndPositions
	/// uses half of each axis as the edge distance.
	/// </summary>
	private Vector2 m_screenSize			= new Vector2(1024.0f, 768.0f);

	private Bounds m_bounds				= new Bounds();
	private Vector3 m_startPosition		= Vector3.zero;
	/// <summary>
	/// Indexed by the int value of EAnimationType (0 to 3), and GetEndPosition depends on that
	/// order.
	/// </summary>
	private Vector3[] m_endPositions	= new Vector3[4];

	/// <summary>
	/// Progress added per second, set to 1 / m_animationTime when an animation starts.
	/// </summary>
	private float m_aniDeltaStep		= 1.0f;
	private Vector3 m_animStartPosition	= Vector3.zero;
	private Vector3 m_animEndPosition	= Vector3.zero;

	private bool m_isVisible			= false;

	/// <summary>
	/// True from the moment the delayed routine starts an animation until EndAnimation runs;
	/// FixedUpdate only moves the transform while it is set.
	/// </summary>
	private bool m_animRun				= false;
	private bool m_animShowing			= false;
	private float m_animDelta			= 0.0f;
	private Action m_animOnDone			= null;

	//////////////////////////////////////////////////
	//	Enums
	//////////////////////////////////////////////////

	public enum EAnimationType
	{
		Up = 0,
		Down = 1,
		Left = 2,
		Right = 3,
	}

	//////////////////////////////////////////////////
	//	Mono
	//////////////////////////////////////////////////

	protected virtual void Awake()
	{
	}

	protected virtual void Start()
	{
		if (m_dontInStart)
		{
			return;
		}

		// Recalculate bounds to make sure it is set correctly
		RecalculateBounds();

		m_isVisible = m_startShown;
	}

	/// <summary>
	/// Takes the current local position as the shown position, so it must run while the widget sits
	/// where it should rest.
	/// </summary>
	protected void RecalculateBounds()
	{
		m_screenSize = ScreenType.GetForcedScreenSize();

		m_bounds = NGUIMath.CalculateRelativeWidgetBounds(transform);
		m_startPosition = transform.localPosition;

		CalculateEndPositions();
	}

	//////////////////////////////////////////////////
	//	Show
	//////////////////////////////////////////////////

	public void Show()
	{
		Show(null);
	}

	public void ShowInstant()
	{
		ShowInstant(null);
	}

	public void ShowInstant(Action onDone)
	{
		OnPreShow();

		m_animEndPosition	= m_startPosition;
		m_animOnDone		= onDone;
		m_animShowing		= true;
		m_isVisible			= true;

		gameObject.SetActive(true);

		EndAnimation();
	}

	/// <summary>
	/// Pushes the widget back 0.1 on z and restores it at the end of the frame; EndAnimation starts
	/// this after every show or hide.
	/// </summary>
	System.Collections.IEnumerator RefreshRoutine()
	{
		Vector3 offset = new Vector3(0, 0, 0.1f);
		transform.localPosition -= offset;
		yield return new WaitForEndOfFrame();
		transform.localPosition += offset;
	}

	public void Show(Action onDone)
	{
		OnPreShow();

		gameObject.SetActive(true);

		// Moves from the off-screen position for m_showFrom to the rest position, and nothing
		// moves until m_showDelay has passed.
		Coroutiner.StartRoutine(InterpolateRoutine(GetEndPosition(m_showFrom), m_startPosition, m_showDelay, true, onDone));

		if (m_showDelayOnce)
		{
			if (m_showDelay > 0.0f)
			{
				m_showDelay = 0.0f;
			}
		}
	}

	protected virtual void OnPreShow()
	{
	}

	protected virtual void OnShow()
	{
	}

	//////////////////////////////////////////////////
	//	Hide
	//////////////////////////////////////////////////

	public void HideInstant()
	{
		HideInstant(null);
	}

	public void HideInstant(Action onDone)
	{
		// If the widget is already hidden, or a hide animation is running, the callback runs at
		// once and nothing else changes.
		if (m_isVisible && m_animRun && !m_animShowing)
		{
			if (onDone != null)
			{
				onDone();
			}

			return;
		}
		else if (!m_isVisible)
		{
			if (onDone != null)
			{
				onDone();
			}

			return;
		}

		OnPreHide();

		m_animEndPosition	= GetEndPosition(m_hideTo);
		m_animOnDone		= onDone;
		m_animShowing		= false;

		// Deactivates first, then tells EndAnimation not to move the transform, so the widget
		// stays where it was while inactive.
		gameObject.SetActive(false);

		EndAnimation(false);		
	}

	public void Hide()
	{
		Hide(null, -1);
	}

	public void Hide(Action onDone, float overrideDelay = -1)
	{
		if (m_isVisible && m_animRun && !m_animShowing)
		{
			if (onDone != null)
			{
				onDone();
			}

			return;
		}
		else if (!m_isVisible)
		{
			if (onDone != null)
			{
				onDone();
			}

			return;
		}

		OnPreHide();

		StopAllCoroutines();

		// A negative overrideDelay falls back to m_hideDelay, which is why Hide() passes -1.
		Coroutiner.StartRoutine(InterpolateRoutine(m_startPosition, GetEndPosition(m_hideTo), overrideDelay >= 0 ? overrideDelay : m_hideDelay, false, onDone));
	}

	protected virtual void OnPreHide()
	{
	}

	protected virtual void OnHide()
	{
	}

	//////////////////////////////////////////////////
	//	Update
	//////////////////////////////////////////////////

	private void FixedUpdate()
	{
		if (m_animRun)
		{
			if (m_springLerp)
			{
				transform.localPosition = NGUIMath.SpringLerp(m_animStartPosition, m_animEndPosition, m_springStrength, m_animDelta);
			}
			else
			{
				transform.localPosition = Vector3.Lerp(m_animStartPosition, m_animEndPosition, m_animDelta);
			}

			// Example: m_animationTime 1 gives a step of 1 per second, so the check below ends the
			// animation after about 0.6 seconds of fixed steps; with m_animationTime 2 it takes
			// about 1.2 seconds. EndAnimation then snaps the widget to the end position.
			m_animDelta += m_aniDeltaStep * Time.fixedDeltaTime;

			if (m_animDelta >= 0.6f)
			{
				EndAnimation();
			}
		}
	}

	private void EndAnimation(bool updatePosition = true)
	{
		if (updatePosition)
		{
			transform.localPosition = m_animEndPosition;
		}

		// IsVisible only takes its final value here and stays true for the whole of a hide
		// animation.
		m_isVisible = m_animShowing;

		m_animRun = false;

		if (m_animShowing)
		{
			OnShow();
		}
		else
		{
			OnHide();
		}

		Coroutiner.StartRoutine(RefreshRoutine());

		if (m_animOnDone != null)
		{
			m_animOnDone();
		}
	}

	//////////////////////////////////////////////////
	//	Functions
	//////////////////////////////////////////////////

	private System.Collections.IEnumerator InterpolateRoutine(Vector3 startPos, Vector3 endPos, float delay, bool showing, Action onDone)
	{
		yield return new WaitForSeconds(delay);

		// If another animation is still running when the delay ends, the new one starts from the
		// current position, so the widget does not jump.
		if (m_animRun)
		{
			startPos = transform.localPosition;
		}

		m_animRun			= true;
		m_animDelta			= 0.0f;
		m_aniDeltaStep		= 1.0f / m_animationTime;

		m_animStartPosition	= startPos;		
		m_animEndPosition	= endPos;
		m_animOnDone		= onDone;

		m_animShowing		= showing;
		// Set true even when hiding; EndAnimation settles the final value.
		m_isVisible			= true;
	}

	private void CalculateEndPositions()
	{
		Vector3 screenSizeHalf = m_screenSize * 0.5f;

		for (int i = 0; i < m_endPositions.Length; i++)
		{
			EAnimationType type = (EAnimationType)i;

			if (type == EAnimationType.Up)
			{
				// Example: rest y 0, bounds centre 0, extents 100, screen height 768. The bottom
				// edge is at -100, so the end y is 0 + 384 + 100 + 10 = 494, which puts the bottom
				// edge at 394, m_offset past half the screen height.
				float y = m_startPosition.y + m_bounds.center.y - m_bounds.extents.y;

				m_endPositions[i] = new Vector3(m_startPosition.x, m_startPosition.y + screenSizeHalf.y - y + m_offset);
			}
			else if (type == EAnimationType.Down)
			{
				// Mirror of Up: the top edge ends m_offset below minus half the screen height.
				float y = m_startPosition.y + m_bounds.center.y + m_bounds.extents.y;

				m_endPositions[i] = new Vector3(m_startPosition.x, m_startPosition.y - screenSizeHalf.y - y - m_offset);
			}
			else if (type == EAnimationType.Right)
			{
				// Same idea on x: the left edge ends m_offset beyond half the screen width.
				float x = m_startPosition.x + m_bounds.center.x - m_bounds.extents.x;

				m_endPositions[i] = new Vector3(m_startPosition.x + screenSizeHalf.x - x + m_offset, m_startPosition.y);
			}
			else if (type == EAnimationType.Left)
			{
				float x = m_startPosition.x + m_bounds.center.x + m_bounds.extents.x;

				m_endPositions[i] = new Vector3(m_startPosition.x - screenSizeHalf.x - x - m_offset, m_startPosition.y);
			}
		}
	}

	private Vector3 GetEndPosition(EAnimationType animType)
	{
		return m_endPositions[(int)animType];
	}
}
