using System;
using UnityEngine;
using Velverix.Utilities;

/// <summary>
/// A label wider than its max width scrolls in a loop of Show, Scroll, FadeOut and FadeIn. A label
/// that fits stays in Idle.
/// </summary>
[RequireComponent(typeof(UILabel))]
public class TextScroll : MonoBehaviour
{	
	private enum EState
	{
		Idle,
		Show,
		Scroll,
		FadeOut,
		FadeIn,
	}

	public Action<TextScroll> OnStart						= null;
	public Action<TextScroll> OnEnd							= null;

	public int m_maxWidth									= 0;					// maxwidth of the text, leave 0 if none
	public UIPanel m_maxWidthPanel							= null;
	public float m_scrollPadding							= 0.0f;
	public float m_scrollSpeed								= 30.0f;				// speed the text scrolls
	public float m_fadeSpeed								= 2.0f;					// speed with which to fade in and out
	public float m_showTime									= 3.0f;					// time to wait b/f starting to scroll
	public float m_fadeOutDelay								= 3.0f;					// time to wait before scrolling out
	public float m_fadeIndelay								= 0.5f;					// time to wait before scrolling in
	public float m_initialDelay								= 0.1f;
	public bool m_scrollRight								= false;				// scroll to right or left?
	public bool m_scrollFull								= false;				// Scroll full distance or only what is needed to get out of mask
	public bool m_startOutside								= false;				// Start outside of mask width
	public bool m_skipReposition							= false;
	public bool m_isCentered								= false;
	public float m_yOffset									= 0.0f;
	public bool PauseScroll									= false;

	private Vector3 m_startPos								= Vector3.zero;			// start position of this text

	private UILabel m_label									= null;
	private UIGrid m_grid									= null;

	private bool m_needScroll								= false;
	private float m_distanceToScroll						= 0f;
	private float m_distanceScrolled						= 0f;

	private float m_fadeValue								= 0f;

	private bool m_destroyed								= false;

	// State machine
	private StateMachine<EState> m_stateMachine				= new StateMachine<EState>();

	// Public
	/////////////////////////////////////////////////////

	public bool IsIdle
	{
		get
		{
			// Before the first trigger there is no current state, so both queries return false
			// until then.
			return m_stateMachine.HasCurrentState && m_stateMachine.CurrentStateType == EState.Idle;
		}
	}

	public bool HasScrolled
	{
		get { return m_stateMachine.HasCurrentState && m_stateMachine.CurrentStateType == EState.Scroll && m_distanceScrolled >= m_distanceToScroll; }
	}

	// Mono
	/////////////////////////////////////////////////////

	void Awake()
	{
		// Setup states		
		m_stateMachine.AddState(EState.Idle,		ShowEnter,		null,			null);
		// Idle above shares ShowEnter, so a label that fits is still reset to its start position
		// at full alpha, just without updates.
		m_stateMachine.AddState(EState.Show,		ShowEnter,		ShowUpdate,		null);
		m_stateMachine.AddState(EState.Scroll,		ScrollEnter,	ScrollUpdate,	null);
		m_stateMachine.AddState(EState.FadeOut,		FadeOutEnter,	FadeOutUpdate,	null);
		m_stateMachine.AddState(EState.FadeIn,		FadeInEnter,	FadeInUpdate,	null);
	}

	void OnDestroy()
	{
		m_destroyed = true;
	}

	void OnEnable()
	{		
		// get the default position
		if (m_label == null)
		{
			m_label					= GetComponent<UILabel>();
		}

		m_grid									= transform.parent != null ? transform.parent.GetComponent<UIGrid>() : null;

		if (m_grid != null)
		{
			m_grid.onReposition					+= OnReposition;
		}

		m_label.alpha			= 0f; // to avoid 1 frame flicker

		Coroutiner.StartRoutine(DelayedStart());
	}

	private System.Collections.IEnumerator DelayedStart()
	{
		// The label stays disabled through m_initialDelay and is only measured afterwards.
		m_label.enabled	= false;

		yield return new WaitForSeconds(m_initialDelay);

		// The object may have been destroyed during the wait, so this stops before touching the
		// label.
		if (m_destroyed)
		{
			yield break;
		}

		if (m_maxWidthPanel != null)
		{
			m_maxWidth			= Mathf.RoundToInt(m_maxWidthPanel.width);
		}

		OnReposition();
		m_label.onTextChanged += Recalculate;
		Recalculate();

		m_label.enabled	= true;
	}

	void OnDisable()
	{
		transform.localPosition = m_startPos;

		m_label.onTextChanged -= Recalculate;

		if (m_grid != null)
		{
			m_grid.onReposition					-= OnReposition;
		}
	}

	void Update()
	{
		m_stateMachine.Update();
	}

	private void OnReposition()
	{
		if (!m_skipReposition && m_maxWidthPanel != null)
		{	
			// x is the left edge of the clip region, so a width of 200 centered at 0 gives -100. A
			// zero m_yOffset keeps the current y.
			transform.localPosition = new Vector3(-((m_maxWidthPanel.finalClipRegion.z * 0.5f) - m_maxWidthPanel.baseClipRegion.x), m_yOffset == 0 ? transform.localPosition.y : m_yOffset);

			if (m_isCentered)
			{
				transform.localPosition += new Vector3(m_label.printedSize.x * 0.5f, 0);
			}			
		}
		
		if (m_startOutside)
		{
			// With m_startOutside the text starts one max width to the right, past the mask.
			m_startPos = transform.localPosition + new Vector3(m_maxWidth, 0);
		}
		else if (m_maxWidthPanel != null && m_maxWidthPanel.clipping == UIDrawCall.Clipping.SoftClip)
		{
			m_startPos = transform.localPosition + new Vector3(m_maxWidthPanel.clipSoftness.x, 0);
		}
		else
		{
			m_startPos = transform.localPosition;
		}
	}

	private void Recalculate()
	{
		// Example: text 300 wide at scale 1, with max width 200 and padding 10, gives 110. With
		// m_scrollFull it gives 310, and m_startOutside adds 400 more.
		m_distanceToScroll = (NGUIMath.CalculateRelativeWidgetBounds(m_label.transform, true).size.x * m_label.transform.localScale.x - (m_scrollFull ? 0 : m_maxWidth)) + m_scrollPadding;

		// double the max width to scroll fully out
		if (m_startOutside)
		{
			m_distanceToScroll += m_maxWidth * 2;
		}

		// make sure we need to scroll
		m_needScroll = m_distanceToScroll > 0;

		// if no scroll trigger idle state (stops fade and scroll)
		if (m_needScroll)
		{
			m_stateMachine.TriggerState(EState.Show);
		}
		else if (!m_needScroll)
		{
			m_stateMachine.TriggerState(EState.Idle);
		}
	}

	private void ShowEnter()
	{
		// set start pos and full alpha
		transform.localPosition						= m_startPos;
		m_label.alpha								= 1f;

		if (OnStart != null)
		{
			OnStart(this);
		}
	}

	private void ShowUpdate()
	{
		// wait until time to scroll
		if (m_stateMachine.TimeInState >= m_showTime)
		{
			m_stateMachine.TriggerState(EState.Scroll);
		}
	}

	private void ScrollEnter()
	{
		m_distanceScrolled = 0f;
	}

	private void ScrollUpdate()
	{
		if (PauseScroll)
		{
			return;
		}

		// update distance
		m_distanceScrolled += Time.deltaTime * m_scrollSpeed;

		// done scrolling?
		if (m_distanceScrolled >= m_distanceToScroll)
		{
			// The distance is clamped so the final position is exactly the start plus or minus the
			// scroll distance.
			m_distanceScrolled								= m_distanceToScroll;
			m_stateMachine.TriggerState(EState.FadeOut);
		}

		// scroll to new position
		transform.localPosition							= m_startPos + new Vector3(m_scrollRight ? m_distanceScrolled : -m_distanceScrolled, 0f, 0f);
	}

	private void FadeOutEnter()
	{
		m_fadeValue										= 1f;
	}

	/// <summary>
	/// The fade starts m_fadeOutDelay seconds after scrolling ends. At an m_fadeSpeed of 2 it then
	/// takes 0.5 seconds.
	/// </summary>
	private void FadeOutUpdate()
	{
		// wait until done scrolling to fade
		if (m_stateMachine.TimeInState >= m_fadeOutDelay)
		{
			// update fade
			m_fadeValue							-= Time.deltaTime * m_fadeSpeed;

			// done with fadeout?
			if (m_fadeValue <= 0)
			{
				m_fadeValue						= 0f;
				m_stateMachine.TriggerState(EState.FadeIn);
				
			}

			// set alpha
			m_label.alpha						= m_fadeValue;
		}
	}

	private void FadeInEnter()
	{
		// OnEnd fires once the label has faded out, just before it is reset and fades back in.
		if (OnEnd != null)
		{
			OnEnd(this);
		}

		// Reset
		m_fadeValue										= 0f;
		transform.localPosition							= m_startPos;
	}

	private void FadeInUpdate()
	{
		// wait before fading in again
		if (m_stateMachine.TimeInState >= m_fadeIndelay)
		{
			// update fade
			m_fadeValue							+= Time.deltaTime * m_fadeSpeed;

			// done with fadein?
			if (m_fadeValue >= 1f)
			{
				m_fadeValue						= 1f;
				m_stateMachine.TriggerState(EState.Show);				
			}

			// set alpha
			m_label.alpha						= m_fadeValue;
		}
	}
}
