/*
 * Closes the tutorial. The first activation stores 1 under TutorialCompleteKey in PlayerPrefs.
 * Control and input are turned off, and FinishUpRoutine stops every field player into a goal-idle
 * pose. When all are done, it hides the instructions, re-enables input, clears m_run so Run ends,
 * shows the tutorial button and invokes OnComplete. Deactivate registers the training-complete
 * achievement and restores control.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TutorialCompleted : TutorialSequenceBase
{
	public static string TutorialCompleteKey = "tutorial_completed";
	/// <summary>
	/// Invoked at the end of FinishUpRoutine when a handler is attached.
	/// </summary>
	public static Action OnComplete;

	bool m_run = false;

	public override void Activate (bool wasReactivated, SequenceParams sequenceParams = null)
	{
		TimeHandler.UsePlayerMaxSpeed = false;

		m_run = true;

		EasyTouch.instance.enable = false;

		if (wasReactivated == false)
		{
			// Written only on the first activation, not when the sequence is reactivated.
			PlayerPrefs.SetInt(TutorialCompleteKey, 1);
		}

		DeactivateControl();

		StartStep();

		StartCoroutine(FinishUpRoutine());
	}

	public override void Deactivate ()
	{
		AchievementHandler.RegisterTrainingComplete();

		ActivateControl();

		base.Deactivate();
	}

	IEnumerator FinishUpRoutine()
	{
		TutorialGameManager.Instance.CameraFollowTarget.SetStateToArenaView(false, GameGlobals.Pitch.GetComponent<UIPitch>().CompleteBounds.center);
		Ball.Instance.SetPosition(Ball.Instance.LastPlayerInPossession.Physics.Position);
			
		yield return new WaitForSeconds(1);

		TimeHandler.SetTimeScale(2.0f);
		
		Vector2 pos1 = new Vector2(GameGlobals.Pitch.Bounds.xMin, GameGlobals.Pitch.Bounds.center.y);
		Vector2 pos2 = pos1 - new Vector2(10, 0);

		// Counts down as each per-player routine finishes. With 3 players, the wait below ends
		// after the third callback; with none, it is skipped.
		int count = TutorialGameManager.Instance.PlayerTeam.AllFieldPlayers.Count;

		foreach (Player p in TutorialGameManager.Instance.PlayerTeam.AllFieldPlayers)
		{
			StartCoroutine(FinishUpPlayerRoutine(p, new Vector2[] { pos1, pos2 }, delegate {

				count--;

			}));
		}

		while (count > 0)
		{
			yield return new WaitForEndOfFrame();
		}

		TutorialGameManager.Instance.HideAllInstructions();

		yield return new WaitForSeconds(1);

		EasyTouch.instance.enable = true;

		m_run = false;

		TutorialGameManager.Instance.FadeButtons(false);
		TutorialGameManager.Instance.ShowTutorialButton();

		if (OnComplete != null)
		{
			OnComplete();
		}
	}

	IEnumerator FinishUpPlayerRoutine(Player player, Vector2[] endWaypoints, System.Action onDone)
	{
		player.enabled = false;
		player.gameObject.GetComponent<TutorialTeammateAI>().enabled = false;

		UIPlayer uiPlayer = player.GetComponent<UIPlayer>();

		player.Stop();
		uiPlayer.PlayAnimation(UIPlayer.EAnimation.GoalIdleSouth);

		// Each player holds the pose for a random 2 to 3 seconds before reporting done.
		yield return new WaitForSeconds(UnityEngine.Random.Range(2f, 3f));

		onDone();
	}

	public override bool Run ()
	{
		// True until FinishUpRoutine has finished.
		return m_run;
	}
}
