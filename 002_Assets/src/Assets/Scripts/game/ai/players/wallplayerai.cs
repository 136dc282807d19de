/*
 * Defensive wall member. Setup leaves PlayerAI on and collisions off while the player walks to its
 * spot facing the look-at position. WaitInWall swaps both once the player is in place, and
 * DisperseAndDestroy removes this component after disperseDelay seconds.
 */
using UnityEngine;

public class WallPlayerAI : TemporaryPlayerAI
{
	private float m_disperseDelay;
	private float m_postKickTimer;
	private Vector2 m_lookAtPosition = Vector2.zero;

	public void Setup(Player player, Vector2 targetPosition, Vector2 lookAtPos, float disperseDelay)
	{
		base.Setup(player, targetPosition);
		m_lookAtPosition = lookAtPos;
		m_player.Physics.SetDesiredPosition(targetPosition);
		// Unlike the base Setup, this turns PlayerAI back on.
		GetComponent<PlayerAI>().enabled = true;
		GetComponent<CollisionBehaviour>().enabled = false;
		m_disperseDelay = disperseDelay;
	}

	public override bool Run()
	{
		m_player.Physics.UpdateFacingDirection(m_lookAtPosition);
		return base.Run();
	}

	public void WaitInWall()
	{
		GetComponent<PlayerAI>().enabled = false;
		GetComponent<CollisionBehaviour>().enabled = true;
	}

	public void DisperseAndDestroy()
	{
		m_postKickTimer = m_disperseDelay;
		StartCoroutine(WaitForDisperse());
	}

	private System.Collections.IEnumerator WaitForDisperse()
	{
		while (m_postKickTimer > 0f)
		{
			m_postKickTimer -= Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		Destroy(this);
	}
}
