/*
 * Teaches passing to a teammate. On first activation with a single field player, a second player
 * is spawned at double speed and run in; on arrival it is frozen, marked with visuals, and the tap
 * and possession handlers are subscribed. On reactivation, ActivateRoutine steers the first player
 * onto the ball each frame until someone holds it, then subscribes. Tapping the second player
 * while the ball is held unfreezes it and waits until it has the ball to complete the step.
 * Meanwhile Run keeps the first player chasing a loose ball.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LearnPass : TutorialSequenceBase
{
	bool m_hasPassed = false;

	private Player m_firstPlayer;
	private Player m_secondPlayer;
	
	CameraFollowTarget m_cameraFollow;

	public override void Activate (bool wasReactivated, SequenceParams sequenceParams = null)
	{
		base.Activate(wasReactivated, sequenceParams);

		if (m_cameraFollow == null)
		{
			m_cameraFollow = Camera.main.GetComponent<CameraFollowTarget>();
		}

		m_hasPassed = false;
		EasyTouch.instance.enable = false;

		// Picks the first field player that is not m_secondPlayer. On first activation
		// m_secondPlayer is still null, so this is the first field player.
		m_firstPlayer = TutorialGameManager.Instance.PlayerTeam.AllFieldPlayers.Find(delegate(Player p) {
			return (p != m_secondPlayer);
		});

		if (wasReactivated)
		{
			ResetBall();

			MakePlayerStill(m_secondPlayer);

			StartCoroutine(ActivateRoutine());
		}
		else if (TutorialGameManager.Instance.PlayerTeam.AllFieldPlayers.Count == 1)
		{
			TimeHandler.SetTimeScale(2.0f);

			m_secondPlayer = TutorialGameManager.Instance.GetNewPlayer(true, true);
			m_secondPlayer.TutorialSkillChange(false);

			m_cameraFollow.SetTarget(m_secondPlayer.transform);
			// Runs from center plus (-20,15) to center minus m_startOffset.
			TutorialGameManager.Instance.MovePlayerFromTo(m_secondPlayer, GameGlobals.Pitch.CenterPoint - new Vector2(20, -15), GameGlobals.Pitch.CenterPoint - m_startOffset, delegate(Player runner)
			{
				MakePlayerStill(m_secondPlayer);

				StartStep();
				AttachVisualsTo(m_secondPlayer.gameObject, 0, 48);

				EasyTouch.instance.enable = true;

				InputWrapper.EventTap += OnGotTap;
				Ball.EventBallPossessionChanged += OnPossessionChanged;

				TimeHandler.SetTimeScale(1.0f);
			});
		}
	}

	IEnumerator ActivateRoutine()
	{
		m_firstPlayer.Physics.SetDesiredPosition(Ball.Instance.Position);
		PlayerController.Instance.AssignControlledPlayer(m_firstPlayer);

		TimeHandler.SetTimeScale(2.0f);

		while (Ball.Instance.PlayerInPossession == null)
		{
			// The target is refreshed every frame because the ball keeps moving until someone
			// takes it.
			m_firstPlayer.Physics.SetDesiredPosition(Ball.Instance.Position);
			yield return new WaitForEndOfFrame();
		}

		TimeHandler.SetTimeScale(1.0f);
		
		EasyTouch.instance.enable = true;

		InputWrapper.EventTap += OnGotTap;
		Ball.EventBallPossessionChanged += OnPossessionChanged;

		ActivateVisuals();
		AttachVisualsTo(m_secondPlayer.gameObject, 0, 48);
	}
	
	public override void Deactivate ()
	{
		base.Deactivate();

		AllPlayerStill(false);

		if (m_cameraFollow != null)
		{
			m_cameraFollow.SetTarget(null);
		}

		InputWrapper.EventTap -= OnGotTap;
		Ball.EventBallPossessionChanged -= OnPossessionChanged;
	}

	void OnPass(Player from, Player to, Vector2? targetPoint)
	{
		to.Physics.SetDesiredPosition(targetPoint.Value);
	}

	void OnPossessionChanged(Player p1, Player p2)
	{
		if (p1 == null)
		{
			ActivateVisuals(false);
		}
	}

	void OnGotTap(Gesture obj)
	{
		// Taps are ignored while nobody holds the ball, since a pass needs a holder.
		if (Ball.Instance.PlayerInPossession == null)
		{
			return;
		}

		Player hitPlayer = (obj.pickObject != null ? obj.pickObject.GetComponent<Player>() : null);
		
		if (hitPlayer == m_secondPlayer)
		{
			MakePlayerStill(m_secondPlayer, false);

			ActivateVisuals(false);

			// Completion waits for the receiver to actually hold the ball, not just for the tap.
			StartCoroutine(WaitForReciver(m_secondPlayer, delegate {

				CompletedStep();
				m_hasPassed = true;

				m_secondPlayer.gameObject.GetComponent<TutorialTeammateAI>().enabled = true;

			}));

			InputWrapper.EventTap -= OnGotTap;
		}

		// Any tap with the ball held returns the camera to normal view, even a tap that misses the
		// teammate.
		TutorialGameManager.Instance.CameraFollowTarget.SetStateToNormalView();
	}

	IEnumerator WaitForReciver(Player receiver, System.Action onDone)
	{
		while (Ball.Instance.PlayerInPossession != receiver)
		{
			yield return new WaitForEndOfFrame();
		}

		onDone();
	}
	
	public override bool Run ()
	{
		if (Ball.HasInstance)
		{
			if (m_firstPlayer != null)
			{
				if (Ball.Instance.IsOut)
				{
					// When the ball is out, the first player heads to center instead of chasing
					// it.
					m_firstPlayer.Physics.SetDesiredPosition(GameGlobals.Pitch.CenterPoint);
				}
				else if (Ball.Instance.IsLoose && m_firstPlayer.Team.Receiver == null)
				{
					m_firstPlayer.Physics.ChaseBall();
				}
			}
		}

		return !m_hasPassed;
	}
}
