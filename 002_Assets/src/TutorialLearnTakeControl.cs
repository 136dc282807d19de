/*
 * Teaches taking control of a player. The ball is placed (center plus m_ballOffset the first time,
 * otherwise via ResetBall) and dropped loose at height 5. A new player runs in at double speed to
 * center plus (-10,5), and on arrival the tap handler is subscribed with that player's teammate AI
 * off. A tap on any player completes the step; Run keeps going while no player is controlled.
 */
using UnityEngine;

public class LearnTakeControl : TutorialSequenceBase
{
	Player m_player;

	public override void Activate (bool wasReactivated, SequenceParams data)
	{
		base.Activate(wasReactivated, data);

		if (wasReactivated == false)
		{
			Ball.Instance.SetPosition(GameGlobals.Pitch.CenterPoint + m_ballOffset);
		}
		else
		{
			ResetBall();
		}

		TimeHandler.SetTimeScale(2.0f);

		Ball.Instance.Height = 5;
		Ball.Instance.AssignPlayerInPossession(null);
		
		PlayerController.Instance.ReleaseControls();

		m_player = TutorialGameManager.Instance.GetNewPlayer();

		TutorialGameManager.Instance.ResetSkillOnAllFieldPlayers();

		TutorialGameManager.Instance.CameraFollowTarget.SetStateToArenaView(false);
		TutorialGameManager.Instance.PlayerTeam.SetIsOffense(false);
			
		TutorialGameManager.Instance.MovePlayerFromTo(m_player, null, GameGlobals.Pitch.CenterPoint - new Vector2(10, -5), delegate(Player runner)
		                                              {
			TimeHandler.SetTimeScale(1.0f);
			// Taps are accepted only after the runner has arrived.
			InputWrapper.EventTap += OnGotTap;
			
			m_player.gameObject.GetComponent<TutorialTeammateAI>().enabled = false;
			StartStep();
			
			AttachVisualsTo(m_player.gameObject, 0, 32);
		});
	}
			
	public override void Deactivate ()
	{
		base.Deactivate();

		InputWrapper.EventTap -= OnGotTap;
	}

	void OnGotTap(Gesture obj)
	{
		// Ignores taps that arrive after another sequence has become active.
		if (TutorialGameManager.Instance.SequenceOverseer.ActiveSequence != this)
		{
			return;
		}

		Player hitPlayer = (obj.pickObject != null ? obj.pickObject.GetComponent<Player>() : null);

		if (hitPlayer != null)
		{
			// Re-enables the teammate AI on whichever player was tapped, not only m_player.
			hitPlayer.gameObject.GetComponent<TutorialTeammateAI>().enabled = true;

			InputWrapper.EventTap -= OnGotTap;
			m_player.SetDribbleDirection(m_player.FacingDirectionReal);
			CompletedStep();
			TutorialGameManager.Instance.CameraFollowTarget.SetStateToNormalView();
		}
	}

	public override bool Run()
	{
		return (PlayerController.Instance.ControlledPlayer == null);
	}
}
