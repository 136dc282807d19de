/*
 * Kick-off pass: with a SupportPlayer set, it passes to that player and makes that player's next
 * decision a quick second pass sideways; without one it uses the ordinary AI pass.
 */
using UnityEngine;

public class KickOffAI : PassActionAI
{
	public Player SupportPlayer { get; set; }

	protected override void DoAIPlayerAction()
	{
		if (SupportPlayer == null)
		{
			base.DoAIPlayerAction();
		}
		else
		{
			m_player.RequestPass(SupportPlayer);
			SupportPlayer.PlayerAI.NextDecisionOverride = SecondPassDescision;
		}
		m_player.UpdateControlledPlayerBehavior();
	}

	private void SecondPassDescision(PlayerAI playerAI)
	{
		Player passer = playerAI.GetComponent<Player>();
		if (passer == null)
		{
			return;
		}

		Player previousPlayerInPossession = Ball.Instance.PreviousPlayerInPossession;
		// There is no second pass once the kicker is more than 20 units away, checked squared
		// against 400.
		if ((previousPlayerInPossession.Physics.Position - passer.Physics.Position).sqrMagnitude > 20f * 20f)
		{
			return;
		}

		Player receiver = passer.Team.FindClosestPlayerInDirection(passer, m_player.IsOnLeftSide ? Vector3.down : Vector3.up, Ball.Instance.PreviousPlayerInPossession);
		if (receiver != null)
		{
			passer.RequestPass(receiver, true);
		}
	}
}
