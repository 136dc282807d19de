/*
 * Grows a UISprite's width or height from zero up to a target length, either in fixed jumps at
 * timed intervals or by moving a steady number of units per second, as one UIAnimationComponent.
 * ResetAnimation has to run before Play: it copies m_fullLength into m_animationGoal, collapses
 * the sprite to zero on the animated axis and works out the jump interval. m_fullLength can be
 * read from another widget's width, and while that width is out of range a coroutine polls it
 * every frame. Play ignores calls while m_isPlaying is set, and Finish snaps to the goal and
 * invalidates a running routine through the m_playId counter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Velverix.Utilities;
using UnityEngine;

public class UIAnimationScale : UIAnimationComponent
{
	public enum ScaleAnimationType
	{
		Choppy,
		Smooth
	}

	public UISprite m_sprite;

	public ScaleAnimationType m_animationType;

	public UIWidget m_fullLengthWidget;

	public int m_fullLength = 180;

	public int m_fullLengthWidgetReduction;

	public int m_fullLengthWidgetOffset;

	/// <summary>
	/// Lower bound for a valid m_fullLength. Any value of 0 or less, such as the default -1,
	/// switches the lower check off.
	/// </summary>
	public int m_fullLengthErrorCheck = -1;

	/// <summary>
	/// Pixels added per jump in Choppy mode, and the divisor for the jump count in ResetAnimation.
	/// </summary>
	public int m_increaseSize = 25;

	public float m_smoothAnimationSpeed = 50f;

	public float m_animationTime = 2f;

	public bool m_horizontal;

	/// <summary>
	/// The length the routines grow toward. Only ResetAnimation sets it, so Instant and Finish use
	/// the value from the last reset.
	/// </summary>
	protected int m_animationGoal = 180;

	private float m_animStepTime = 0.1f;

	private bool m_isPlaying;

	private Action m_onAnimationFinish;

	/// <summary>
	/// Bumped by Finish; each routine saves the value it started with and exits after a wait once
	/// the two differ.
	/// </summary>
	private int m_playId;

	protected bool IsLengthInError
	{
		get
		{
			// A length above 2000 or below a positive m_fullLengthErrorCheck counts as not yet
			// valid.
			return m_fullLength > 2000 || (m_fullLengthErrorCheck > 0 && m_fullLength < m_fullLengthErrorCheck);
		}
	}

	private void Awake()
	{
		GetSprite();
	}

	protected virtual void OnEnable()
	{
		if (m_fullLengthWidget != null)
		{
			// The reduction is subtracted from the source widget's width, so a 300-wide widget
			// with a reduction of 20 gives a full length of 280.
			m_fullLength = m_fullLengthWidget.width - m_fullLengthWidgetReduction;
			if (IsLengthInError)
			{
				StopAllCoroutines();
				StartCoroutine(RealFullSizeRoutine());
			}
		}
	}

	private IEnumerator RealFullSizeRoutine()
	{
		// Reads the width again after every frame until it is in range, then reruns OnEnable,
		// which now finds no error, and snaps the sprite with Instant.
		while (IsLengthInError)
		{
			m_fullLength = m_fullLengthWidget.width - m_fullLengthWidgetReduction;
			yield return new WaitForEndOfFrame();
		}
		OnEnable();
		Instant();
	}

	private void GetSprite()
	{
		if (m_sprite == null)
		{
			m_sprite = GetComponent<UISprite>();
		}
	}

	protected virtual void Update()
	{
		if (m_fullLengthWidget != null)
		{
			// Keeps the sprite pinned to the source widget's local position, shifted horizontally
			// by m_fullLengthWidgetOffset, every frame.
			m_sprite.transform.localPosition = m_fullLengthWidget.transform.localPosition + new Vector3(m_fullLengthWidgetOffset, 0f);
		}
	}

	public override bool IsPlaying()
	{
		return m_isPlaying;
	}

	public override void ResetAnimation()
	{
		GetSprite();
		if (m_horizontal)
		{
			m_animationGoal = m_fullLength;
			m_sprite.SetDimensions(0, m_sprite.height);
		}
		else
		{
			m_animationGoal = m_fullLength;
			m_sprite.SetDimensions(m_sprite.width, 0);
		}
		// For example, a goal of 180 and an increase of 25 gives ceil(7.2) = 8 jumps, and an
		// animation time of 2 seconds gives 0.25 seconds between jumps.
		int steps = Mathf.CeilToInt((float)m_animationGoal / m_increaseSize);
		m_animStepTime = m_animationTime / steps;
	}

	public override void Play(Action onAnimationFinish)
	{
		if (!m_isPlaying)
		{
			m_onAnimationFinish = onAnimationFinish;
			// Smooth is chosen for any type other than Choppy.
			IEnumerator routine = ((m_animationType != ScaleAnimationType.Choppy) ? PlayAnimationSmoothRoutine() : PlayAnimationChoppyRoutine());
			Coroutiner.StartRoutine(routine);
		}
	}

	public override void Instant()
	{
		if (m_horizontal)
		{
			m_sprite.SetDimensions(m_animationGoal, m_sprite.height);
		}
		else
		{
			m_sprite.SetDimensions(m_sprite.width, m_animationGoal);
		}
		OnDone();
	}

	public override void Finish()
	{
		// The object is activated first so that it is visible in its final state.
		if (!base.gameObject.activeSelf)
		{
			base.gameObject.SetActive(true);
		}
		if (m_horizontal)
		{
			m_sprite.SetDimensions(m_animationGoal, m_sprite.height);
		}
		else
		{
			m_sprite.SetDimensions(m_sprite.width, m_animationGoal);
		}
		if (m_isPlaying)
		{
			StopAllCoroutines();
			// Finish may not reach a routine that Coroutiner started elsewhere; bumping the id
			// makes such a routine stop at its next check instead of resizing further or calling
			// the callback twice.
			m_playId++;
			m_isPlaying = false;
			if (m_onAnimationFinish != null)
			{
				m_onAnimationFinish();
			}
			m_onAnimationFinish = null;
		}
	}

	private IEnumerator PlayAnimationSmoothRoutine()
	{
		m_isPlaying = true;
		int playId = m_playId;
		bool animationDone = false;
		// The length is kept as a float because sprite dimensions are integers; re-reading the
		// rounded size each frame could stall growth at small per-frame steps.
		float current = ((!m_horizontal) ? m_sprite.height : m_sprite.width);
		while (!animationDone)
		{
			// m_animationTime is not used in this mode. At 50 units per second, growing from 0 to
			// 180 takes 3.6 seconds whatever the frame rate.
			current = Mathf.MoveTowards(current, m_animationGoal, m_smoothAnimationSpeed * Time.deltaTime);
			// Approximately catches the last frame, where the float lands on the goal, and the
			// value is then set exactly.
			if (Mathf.Approximately(current, m_animationGoal))
			{
				current = m_animationGoal;
				animationDone = true;
			}
			if (m_horizontal)
			{
				m_sprite.SetDimensions(Mathf.RoundToInt(current), m_sprite.height);
			}
			else
			{
				m_sprite.SetDimensions(m_sprite.width, Mathf.RoundToInt(current));
			}
			if (!animationDone)
			{
				yield return new WaitForEndOfFrame();
				// Checked only after a wait, because Finish can run during the wait but not during
				// the synchronous part of an iteration.
				if (playId != m_playId)
				{
					yield break;
				}
			}
		}
		m_isPlaying = false;
		if (m_onAnimationFinish != null)
		{
			m_onAnimationFinish();
		}
		m_onAnimationFinish = null;
		OnDone();
	}

	protected virtual void OnDone()
	{
	}

	private IEnumerator PlayAnimationChoppyRoutine()
	{
		m_isPlaying = true;
		int playId = m_playId;
		bool animationDone = false;
		while (!animationDone)
		{
			// The current size is re-read from the sprite each jump, so the growth continues from
			// whatever size the sprite has now.
			int length = ((!m_horizontal) ? m_sprite.height : m_sprite.width);
			// The last jump is clamped to the goal. With a goal of 180 and jumps of 25 the sizes
			// are 25, 50 … 175, then 180.
			if (length + m_increaseSize >= m_animationGoal)
			{
				length = m_animationGoal;
				animationDone = true;
			}
			else
			{
				length += m_increaseSize;
			}
			if (m_horizontal)
			{
				m_sprite.SetDimensions(length, m_sprite.height);
			}
			else
			{
				m_sprite.SetDimensions(m_sprite.width, length);
			}
			if (!animationDone)
			{
				yield return new WaitForSeconds(m_animStepTime);
				if (playId != m_playId)
				{
					yield break;
				}
			}
		}
		m_isPlaying = false;
		if (m_onAnimationFinish != null)
		{
			m_onAnimationFinish();
		}
		m_onAnimationFinish = null;
		OnDone();
	}
}
