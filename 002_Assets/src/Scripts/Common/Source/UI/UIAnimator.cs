/*
 * Plays a list of UIAnimationComponents either all at once or one after another with a fixed pause
 * between them, and can cut the whole sequence short. In sequence mode each component's finish
 * callback schedules the next one after m_animationInterval seconds. IsPlaying covers both the
 * gaps between components and any component that is still running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Velverix.Utilities;
using UnityEngine;

public class UIAnimator : MonoBehaviour
{
	public List<UIAnimationComponent> m_animationComponents = new List<UIAnimationComponent>();

	public float m_animationInterval = 1f;

	public bool m_startAllAnimationsInstantly;

	private bool m_animationsAborted;

	private bool m_isAnimating;

	public bool IsPlaying
	{
		get
		{
			// In sequence mode this flag stays true during the pauses, when no component reports
			// playing.
			if (m_isAnimating)
			{
				return m_isAnimating;
			}
			foreach (UIAnimationComponent animationComponent in m_animationComponents)
			{
				if (animationComponent.IsPlaying())
				{
					return true;
				}
			}
			return false;
		}
	}

	public void StartAnimations()
	{
		m_animationsAborted = false;
		foreach (UIAnimationComponent animationComponent in m_animationComponents)
		{
			animationComponent.ResetAnimation();
		}
		if (m_startAllAnimationsInstantly)
		{
			// Instant mode passes no callbacks and never sets m_isAnimating, so IsPlaying then
			// depends only on the components.
			foreach (UIAnimationComponent animationComponent2 in m_animationComponents)
			{
				animationComponent2.Play(null);
			}
			return;
		}
		m_isAnimating = true;
		StartAnimationQueue(0);
	}

	public void FinishAnimations()
	{
		// Set before finishing the components, because Finish calls their callbacks, which
		// schedule the next step; the flag makes those pending steps stop.
		m_animationsAborted = true;
		foreach (UIAnimationComponent animationComponent in m_animationComponents)
		{
			animationComponent.Finish();
		}
		m_isAnimating = false;
		StopAllCoroutines();
	}

	private void StartAnimationQueue(int count)
	{
		// An empty list ends the sequence at once.
		if (count == m_animationComponents.Count)
		{
			m_isAnimating = false;
		}
		else
		{
			// With three components and an interval of 1 second, component 1 starts 1 second after
			// component 0 finishes, and so on.
			m_animationComponents[count].Play(delegate
			{
				Coroutiner.StartRoutine(WaitAndStartAnimation(count + 1));
			});
		}
	}

	private IEnumerator WaitAndStartAnimation(int count)
	{
		yield return new WaitForSeconds(m_animationInterval);
		if (!m_animationsAborted)
		{
			StartAnimationQueue(count);
		}
	}
}
