/*
 * Teaches shooting. It listens for goals and, when m_thirdPlayer is unset, plays the
 * swipe-to-shoot hand animation. A goal completes the step, and 1.5 seconds later a flag lets Run
 * end once the ball is still.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LearnShoot : TutorialSequenceBase
{
	bool m_hasScoredGoal = false;
	Player m_thirdPlayer;

	public override void Activate (bool wasReactivated, SequenceParams sequenceParams = null)
	{
		base.Activate(wasReactivated, sequenceParams);

		m_hasScoredGoal = false;

		// Subscribed on every activation. OnBallGoal and Deactivate both remove it.
		GameGlobals.BallOut.EventGoalMade += OnBallGoal;

		if (wasReactivated)
		{
			ResetBall();

			Ball.Instance.Height = 5;
			Ball.Instance.AssignPlayerInPossession(null);
			PlayerController.Instance.ReleaseControls();
		}

		if (m_thirdPlayer == null)
		{
			TimeHandler.SetTimeScale(1.0f);

			EasyTouch.instance.enable = true;
			StartStep();

			TutorialHandAnimation animation = m_visualInstruction.GetComponent<TutorialHandAnimation>();
			animation.Stop();
			animation.Play(LanguageManager.Instance.GetTextValue("Tutorial.SwipeToShoot"));
		}
	}

	public override void Deactivate ()
	{
		base.Deactivate();

		GameGlobals.BallOut.EventGoalMade -= OnBallGoal;
	}

	public override bool Run ()
	{
		EasyTouch.instance.enable = true;

		// Ends only after the post-goal delay and once the ball has stopped in 3D.
		return !(m_hasScoredGoal && Ball.Instance.IsStill3D);
	}

	void OnBallGoal(Team team, Player player)
	{
		// Unsubscribes first so a second goal during the delay does not complete the step again.
		GameGlobals.BallOut.EventGoalMade -= OnBallGoal;

		CompletedStep();
		StartCoroutine(EndRoutine());
	}
	
	IEnumerator EndRoutine()
	{
		yield return new WaitForSeconds(1.5f);

		m_hasScoredGoal = true;
	}
}
