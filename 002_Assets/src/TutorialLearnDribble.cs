/*
 * Teaches dribbling toward m_targetPoint. Once someone holds the ball, it listens for taps near
 * the target. A hit hides the visuals, disables touch input and waits until the holder stops
 * dribbling, then re-enables input, completes the step and lets Run finish. Losing possession
 * removes the tap handler.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LearnDribble : TutorialSequenceBase
{
	public GameObject m_targetPoint;
	public float m_requiredDribbleTime = 1.0f;

	bool m_checkForSuccess = false;

	public override void Activate (bool wasReactivated, SequenceParams sequenceParams = null)
	{
		base.Activate(wasReactivated, sequenceParams);

		m_checkForSuccess = false;

		if (wasReactivated)
		{
			ResetBall();
		}

		StartCoroutine(ActivateRoutine());
	}

	IEnumerator ActivateRoutine()
	{
		// Handlers are only subscribed once someone has the ball, so taps before then are ignored.
		while (Ball.Instance.PlayerInPossession == null)
		{
			yield return new WaitForEndOfFrame();
		}
		
		InputWrapper.EventTap += OnGotTap;
		Ball.EventBallPossessionChanged += OnPossessionChanged;

		StartStep();

		AttachVisualsTo(m_targetPoint);
	}
	
	public override void Deactivate ()
	{
		InputWrapper.EventTap -= OnGotTap;
		Ball.EventBallPossessionChanged -= OnPossessionChanged;
	}

	void OnPossessionChanged(Player p1, Player p2)
	{
		if (p1 == null)
		{
			InputWrapper.EventTap -= OnGotTap;
			ActivateVisuals(false);
		}
	}

	void OnGotTap(Gesture obj)
	{
		// Z is zeroed so the test is a flat 2D distance. An offset of (15,20) has magnitude 25 and
		// is rejected, since it exceeds 24.
		Vector3 touchPoint = obj.GetTouchToWorldPoint(0, false) - m_targetPoint.transform.position;
		touchPoint.z = 0;

		if (touchPoint.magnitude <= 24.0f)
		{
			ActivateVisuals(false);

			StartCoroutine(DribbleCheckRoutine());

			// Touch stays off until DribbleCheckRoutine sees the dribble end.
			EasyTouch.instance.enable = false;

			InputWrapper.EventTap -= OnGotTap;
		}
	}

	IEnumerator DribbleCheckRoutine()
	{
		while (Ball.Instance.PlayerInPossession == null || Ball.Instance.PlayerInPossession.IsDribbling)
		{
			yield return new WaitForEndOfFrame();
		}

		m_checkForSuccess = true;

		EasyTouch.instance.enable = true;

		CompletedStep();
	}

	public override bool Run ()
	{
		// Returns false, ending the sequence, only after the check routine has run and the current
		// holder is not dribbling.
		if (m_checkForSuccess && Ball.Instance.PlayerInPossession != null && !Ball.Instance.PlayerInPossession.IsDribbling)
		{
			return false;
		}

		return true;
	}
}
