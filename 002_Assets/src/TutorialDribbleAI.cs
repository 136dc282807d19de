using UnityEngine;

/// <summary>
/// Dribbles the tutorial's opponent with the ball towards a target, run by LearnTackle while enabled.
/// </summary>
[RequireComponent(typeof(Player))]
public class TutorialDribbleAI : MonoBehaviour
{
	Player m_player;
	Vector2 m_target;

	public void Setup (Player player, Vector2 target)
	{
		m_player = player;
		m_target = target;
	}

	/// <summary>
	/// Keeps the player dribbling towards the target while he has the ball; there he stands.
	/// </summary>
	public void Run ()
	{
		// Does nothing once he has lost the ball.
		if (Ball.Instance.PlayerInPossession != m_player)
		{
			return;
		}

		// Within one player radius of the target he stops, further away he dribbles on; the
		// distances are compared squared.
		if ((m_target - m_player.Physics.Position).sqrMagnitude > m_player.Physics.Radius * m_player.Physics.Radius)
		{
			m_player.SetDribbleDestination(m_target);
		}
		else
		{
			m_player.Stop();
		}
	}
}
