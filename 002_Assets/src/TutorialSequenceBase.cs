using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One step of the tutorial: a sequence run by the TutorialGameManager's SequenceOverseer that shows its
/// instruction while it waits for the step's gesture.
/// </summary>
public abstract class TutorialSequenceBase : Sequence
{
	public Vector2 m_startOffset = new Vector2(5, -15);
	public Vector2 m_ballOffset = new Vector2(-10, 0);
	public GameObject m_visualInstruction;

	GameObject m_attachTarget;
	Vector3 m_attachOffset;
	bool m_isStepCompleted = false;

	public bool IsStepCompleted
	{
		get { return m_isStepCompleted; }
	}

	public override void Activate (bool wasReactivated, SequenceParams data = null)
	{
		// A reactivated step starts over: not completed, following nothing, its instruction hidden
		// until StartStep shows it.
		m_isStepCompleted = false;
		m_attachTarget = null;
		ActivateVisuals(false);
	}

	public override void Deactivate ()
	{
		m_attachTarget = null;
		ActivateVisuals(false);
	}

	void LateUpdate ()
	{
		if (m_attachTarget != null && m_visualInstruction != null)
		{
			m_visualInstruction.transform.position = m_attachTarget.transform.position;
			// The offset is added to the local position, so it is in the units of the
			// instruction's parent, not world units.
			m_visualInstruction.transform.localPosition += m_attachOffset;
		}
	}

	#region Steps
	/// <summary>
	/// The step now waits for its gesture: its instruction shows.
	/// </summary>
	protected void StartStep ()
	{
		m_isStepCompleted = false;
		ActivateVisuals();
	}

	/// <summary>
	/// The step's gesture was made.
	/// </summary>
	protected void CompletedStep ()
	{
		m_isStepCompleted = true;
		m_attachTarget = null;
		ActivateVisuals(false);
	}

	public void ActivateVisuals (bool activate = true)
	{
		if (m_visualInstruction != null)
		{
			NGUITools.SetActive(m_visualInstruction, activate);
		}
	}

	/// <summary>
	/// The instruction follows the target, offset by x and y.
	/// </summary>
	protected void AttachVisualsTo (GameObject target, float x = 0, float y = 0)
	{
		m_attachTarget = target;
		m_attachOffset = new Vector3(x, y, 0);
		// Placed at once, so the instruction doesn't show at its old place for a frame before the
		// next LateUpdate.
		LateUpdate();
	}
	#endregion

	#region Players and ball
	/// <summary>
	/// Keeps the player standing where he is (still) or gives him back to his AI.
	/// </summary>
	protected void MakePlayerStill (Player player, bool still = true)
	{
		if (player == null)
		{
			return;
		}

		TutorialTeammateAI teammateAI = player.GetComponent<TutorialTeammateAI>();
		if (teammateAI != null)
		{
			teammateAI.enabled = !still;
		}

		// The base AI runs only for a player without a TutorialTeammateAI; while still, neither AI
		// runs.
		player.PlayerAI.enabled = !still && teammateAI == null;

		if (still)
		{
			// Only a player made still is stopped; one given back keeps moving under his AI.
			player.Stop(true);
		}
	}

	protected void AllPlayerStill (bool still)
	{
		foreach (Player player in TutorialGameManager.Instance.PlayerTeam.AllFieldPlayers)
		{
			MakePlayerStill(player, still);
		}
	}

	/// <summary>
	/// Puts the ball back, loose, where the step starts.
	/// </summary>
	public virtual void ResetBall ()
	{
		Ball.Instance.ReleaseBall();
		Ball.Instance.SetPosition(GameGlobals.Pitch.CenterPoint + m_ballOffset);
	}
	#endregion
}
