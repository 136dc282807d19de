/*
 * Handles goal kicks. A human keeper can swipe to kick in that direction, or else the inherited
 * pass runs; once the force timer drops below zero the kick is taken without waiting for input. AI
 * keepers choose between a long goal kick and a pass through DoPassOrGoalGick, which
 * GKPossessionAI reuses with its own probability.
 */
using System;
using UnityEngine;

public class GoalKickAI : PassActionAI
{
	private Vector2 m_shootDirection = Vector2.zero;
	private Boolean m_playerHasSwiped = false;
	private Single m_forceActionTimer;
	private Single m_bigKickProbability = 0.25f;

	public override void Setup (Player player, Vector2 targetPosition)
	{
		base.Setup (player, targetPosition);
		// Seconds before the action is forced: 2 when TeamManager reports AI control, otherwise
		// GameGlobals.GKForceActionTime.
		m_forceActionTimer = TeamManager.Instance.IsPlayerUnderAIControl () ? 2f : GameGlobals.GKForceActionTime;
		
		if (player.IsPCPlayer)
			InputWrapper.EventSwipeEnd += new InputWrapper.SwipeEndDelegate (OnGotSwipeEnd);
	}
	
	protected override void OnEnable ()
	{
		if (m_player != null && m_player.IsPCPlayer)
			InputWrapper.EventSwipeEnd += new InputWrapper.SwipeEndDelegate (OnGotSwipeEnd);
		
		base.OnEnable ();
	}
	
	protected override void OnDisable ()
	{
		InputWrapper.EventSwipeEnd -= new InputWrapper.SwipeEndDelegate (OnGotSwipeEnd);
		
		base.OnDisable ();
	}
	
	private void OnGotSwipeEnd (Gesture gesture, Vector2 swipeStart, Vector2 swipeEnd, Vector2 swipeDirection, Single swipeTime, Single swipeCurveAngle)
	{
		Vector2 playerDir = swipeEnd - swipeStart;
		PlayerController.Instance.InputTimer.InputReceived (PlayerController.EInputType.Swipe, playerDir.normalized, swipeStart.magnitude);
		
		m_shootDirection = playerDir.normalized;
		m_playerHasSwiped = true;
		m_inputReceived = true;
	}
	
	public override Boolean WaitForAction ()
	{
		// Once the timer is below zero DoAction fires on every call; the return value is still
		// whatever the inherited wait reports.
		if (m_forceActionTimer < 0)
			DoAction ();
		else
			m_forceActionTimer -= Time.deltaTime;
		
		return base.WaitForAction ();
	}
	
	protected override void DoControlledPlayerAction ()
	{
		// Make sure the ball is positioned at the GK's hands
		Ball.Instance.SetPosition (m_player.Physics.CollisionPoint, true);
		
		// An expired timer kicks with no direction, taking priority over any stored swipe.
		if (m_forceActionTimer < 0)
			Ball.Instance.GoalKick (m_player);
		else if (m_playerHasSwiped)
			Ball.Instance.GoalKick (m_player, m_shootDirection);
		else
			DoGKPass ();
	}
	
	private void DoGKPass ()
	{
		base.DoControlledPlayerAction ();
	}
	
	protected override void DoAIPlayerAction ()
	{
		DoPassOrGoalGick (m_player, m_bigKickProbability);
	}
	
	protected void DoPassOrGoalGick (Player player, Single goalKickProbability)
	{
		// This is defined by AI probability
		Player bestPlayer = null;
		
		Boolean passPossible = false;
		Single chance = UnityEngine.Random.Range (0f, 1f);
		// A roll below goalKickProbability goes straight to a goal kick without searching;
		// otherwise FindPass looks at one candidate, and finding none also ends in a goal kick.
		// E.g. with 0.25, a roll of 0.1 kicks and a roll of 0.6 passes if a receiver is found.
		if (chance >= goalKickProbability)
			passPossible = player.Team.FindPass (player, false, out bestPlayer, false, 1);
		
		// The ball is placed at the keeper's collision point before either kick or pass.
		Ball.Instance.SetPosition (player.Physics.CollisionPoint, true);
		
		if (chance < goalKickProbability || !passPossible) {
			// Goalkick
			Ball.Instance.GoalKick (player);
		} else {
			// Pass
			player.RequestPass (bestPlayer, false);
			player.ForcePass ();
		}
	}
	
	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		InputWrapper.EventSwipeEnd -= new InputWrapper.SwipeEndDelegate (OnGotSwipeEnd);
	}
}
