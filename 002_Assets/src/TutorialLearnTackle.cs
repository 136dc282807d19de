/*
 * Teaches tackling. An opponent is spawned or reused, given a dribble AI aimed at m_goalTarget,
 * and run onto the ball at pitch center while everyone else is frozen. On arrival it receives the
 * ball and starts dribbling. Tapping it gives the nearest field player to the user and sets that
 * player defending. When a player with IsPCPlayer set, other than the opponent, gains the ball,
 * the next Run completes the step and returns false. Deactivate removes the dribble AI and walks
 * the opponent off the left edge before returning it.
 */
using UnityEngine;

public class LearnTackle : TutorialSequenceBase
{
	public Transform m_goalTarget;

	bool m_tackled = false;

	Player m_defender;

	[SerializeField] TutorialDribbleAI m_opponentDribbleAI;
	[SerializeField] Player m_opponentPlayer;

	bool m_hasCompleted = false;

	public override bool Setup()
	{
		return true;
	}

	public override void Activate(bool wasReactivated, SequenceParams data)
	{
		base.Activate(wasReactivated, data);

		StatCalculationsHelper.TutorialTackleOverride = true;

		GameGlobals.BallOut.TurnChecksOnOff(true, true);

		bool hadOpponentPlayer = m_opponentPlayer != null;

		EasyTouch.instance.enable = true;
		// Manual control stays off until a tap assigns the defender. Deactivate turns it back on.
		PlayerController.Instance.enabled = false;

		m_tackled = false;

		m_hasCompleted = false;

		m_opponentPlayer = (hadOpponentPlayer) ? m_opponentPlayer : TutorialGameManager.Instance.GetNewPlayer(false, true);
		// A fresh dribble AI is added on each activation. Deactivate destroys it.
		m_opponentDribbleAI = m_opponentPlayer.gameObject.AddComponent<TutorialDribbleAI>();
		m_opponentDribbleAI.Setup(m_opponentPlayer, MathHelper.ConvertScreenPosToWorld(m_goalTarget.position));
		// Kept off until the opponent reaches the ball, so it does not dribble without possession.
		m_opponentDribbleAI.enabled = false;

		m_opponentPlayer.TutorialSkillChange(true);

		TutorialGameManager.Instance.CameraFollowTarget.SetTarget(m_opponentPlayer.transform);

		Vector2 pos1 = new Vector2(GameGlobals.Pitch.Bounds.center.x, GameGlobals.Pitch.Bounds.center.y);

		Ball.Instance.ReleaseBall();
		Ball.Instance.SetPosition(pos1);

		AllPlayerStill(true);

		Vector2 pos2 = pos1 - new Vector2(0, 10);
			
		// Starts 10 units below center and stops 0.5 below it, next to the ball.
		TutorialGameManager.Instance.MovePlayerFromTo(m_opponentPlayer, pos2, 
		                                              pos1 - new Vector2(0, 0.5f), delegate (Player runner)
		{
			Ball.Instance.AssignPlayerInPossession(m_opponentPlayer);
			m_opponentDribbleAI.enabled = true;

			TimeHandler.SetTimeScale(1.0f);

			Ball.EventBallPossessionChanged += OnBallPossessionChanged;
			InputWrapper.EventTap += OnGotTap;
			
			StartStep();
			
			AttachVisualsTo(m_opponentPlayer.gameObject, 0, 20);
		});
	}

	public override void Deactivate()
	{
		base.Deactivate();
		
		InputWrapper.EventTap -= OnGotTap;
		Ball.EventBallPossessionChanged -= OnBallPossessionChanged;
		
		TutorialGameManager.Instance.CameraFollowTarget.SetTarget(null);

		StatCalculationsHelper.TutorialTackleOverride = false;

		PlayerController.Instance.enabled = true;

		if (m_opponentPlayer != null)
		{
			Destroy(m_opponentDribbleAI);
			m_opponentDribbleAI = null;
			
			Vector2 pos1 = new Vector2(GameGlobals.Pitch.Bounds.xMin, GameGlobals.Pitch.Bounds.center.y);
			Vector2 pos2 = pos1 - new Vector2(10, 0);
			
			TutorialGameManager.Instance.MovePlayerFromTo(m_opponentPlayer, m_opponentPlayer.Physics.Position, new Vector2[] { pos1, pos2 }, delegate (Player player) {
				
				TutorialGameManager.Instance.ReturnFieldPlayer(m_opponentPlayer);
				m_opponentPlayer = null;
				
				AllPlayerStill(false);
			});
		}
		else
		{
			AllPlayerStill(false);
		}
	}

	void OnGotTap(Gesture obj)
	{
		Player hitPlayer = (obj.pickObject != null ? obj.pickObject.GetComponent<Player>() : null);
		
		if (hitPlayer != null && hitPlayer == m_opponentPlayer)
		{
			// Defender is the field player closest to the opponent.
			m_defender = TutorialGameManager.Instance.FindClosestFieldPlayer(m_opponentPlayer);
			MakePlayerStill(m_defender, false);

			PlayerController.Instance.AssignControlledPlayer(m_defender);
			m_defender.SetDefending(m_opponentPlayer);

			ActivateVisuals(false);
		}
	}

	void OnBallPossessionChanged(Player obj, Player previousPlayer)
	{
		// Unsubscribes itself so the tackle is recorded once.
		if (obj != null && obj.IsPCPlayer && obj != m_opponentPlayer)
		{
			Ball.EventBallPossessionChanged -= OnBallPossessionChanged;
			m_tackled = true;
			EasyTouch.instance.enable = true;
		}
	}

	public override bool Run()
	{
		if (m_tackled)
		{
			m_hasCompleted = true;
			CompletedStep();
		}

		if (m_opponentDribbleAI != null && m_opponentDribbleAI.enabled)
		{
			// The dribble AI is driven from here each frame, and the opponent's PlayerAI is
			// switched off every frame so it cannot take over.
			m_opponentDribbleAI.Run();
		}

		// DISABLE REGULAR AI
		if (m_opponentPlayer != null)
			m_opponentPlayer.GetComponent<PlayerAI>().enabled = false;

		return (!m_hasCompleted);
	}
}
