/*
 * Base for short-lived behaviours that take over from the regular PlayerAI. Setup turns PlayerAI
 * off and records the target, Run moves toward the target and stops the player once Move returns
 * false, and OnDestroy turns PlayerAI back on unless the AI team is inactivated for a non-human
 * outfield player.
 */
using UnityEngine;

public class TemporaryPlayerAI : MonoBehaviour
{
	protected Player m_player;
	protected bool m_playerControlledTeam;
	protected Vector2 m_targetPosition = Vector2.zero;
	protected Vector2 m_targetDirection = Vector2.zero;

	public Player Player => m_player;

	protected virtual void OnEnable()
	{
	}

	protected virtual void OnDisable()
	{
	}

	public virtual void Setup(Player player, Vector2 targetPosition)
	{
		m_player = player;
		m_player.GetComponent<PlayerAI>().enabled = false;
		SetTargetPosition(targetPosition);
		// When TeamManager reports the human player under AI control, the team is treated as
		// AI-controlled.
		m_playerControlledTeam = (TeamManager.HasInstance && TeamManager.Instance.IsPlayerUnderAIControl()) ? false : player.IsPCPlayer;
	}

	public virtual void SetTargetPosition(Vector2 targetPosition)
	{
		m_targetPosition = targetPosition;
		m_targetDirection = (targetPosition - m_player.Physics.CollisionPoint).normalized;
	}

	protected virtual void Update()
	{
	}

	public virtual bool Run()
	{
		if (m_player.Physics.Move(m_targetPosition - m_player.Physics.CollisionPoint))
		{
			return true;
		}
		m_player.Stop();
		return false;
	}

	public virtual bool WaitForAction()
	{
		return false;
	}

	protected virtual void OnDestroy()
	{
		if (!TeamManager.HasInstance)
		{
			return;
		}
		if (TeamManager.HasInstance)
		{
			if (TeamManager.Instance.InactivateAITeam && !m_player.IsPCPlayer && !m_player.IsGoalKeeper)
			{
				m_player.GetComponent<PlayerAI>().enabled = false;
			}
			else
			{
				m_player.GetComponent<PlayerAI>().enabled = true;
			}
		}
	}
}
