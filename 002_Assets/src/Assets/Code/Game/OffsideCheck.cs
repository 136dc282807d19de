using System;
using UnityEngine;

/// <summary>
/// Offside: a player beyond the second-last opponent (and the ball, in the opponents' half) when a teammate passes
/// to him is offside once he gets the ball.
/// </summary>
public class OffsideCheck : MonoBehaviour
{
	/// <summary>
	/// The offside player and where he stood when the ball was played.
	/// </summary>
	public event Action<Player, Vector2> EventOffsideOffense;

	/// <summary>
	/// Set by a pass. The next pass or the next player to get the ball clears it.
	/// </summary>
	private Player	m_offsidePlayer = null;
	private Vector2	m_offsidePosition;

	private void Awake()
	{
		GameGlobals.OffsideCheck = this;
	}

	private void OnEnable()
	{
		Ball.EventBallPassed += OnBallPassed;
		Ball.EventBallPossessionChanged += OnBallPossessionChanged;
	}

	private void OnDisable()
	{
		Ball.EventBallPassed -= OnBallPassed;
		Ball.EventBallPossessionChanged -= OnBallPossessionChanged;
	}

	private void OnDestroy()
	{
		if (GameGlobals.OffsideCheck == this)
		{
			GameGlobals.OffsideCheck = null;
		}
	}

	/// <summary>
	/// The y of the line beyond which the attacking team's players stand offside: the second-last opponent's.
	/// </summary>
	public bool GetOffsideLine(Team attackingTeam, out float offsideLine)
	{
		offsideLine = 0f;
		// On false, offsideLine is 0 and means nothing.
		if (!TeamManager.HasInstance || attackingTeam == null)
		{
			return false;
		}

		Team defenders = TeamManager.Instance.GetOpposingTeam(attackingTeam);
		if (defenders == null || defenders.AllFieldPlayers == null)
		{
			return false;
		}

		//! The last two defenders towards their own goal.
		float sign = attackingTeam.IsLeftSide ? 1f : -1f;
		float last = float.MinValue;
		float secondLast = float.MinValue;
		foreach (Player player in defenders.AllFieldPlayers)
		{
			float depth = player.Physics.Position.y * sign;
			// Keeps the two deepest in one pass. With a single defender, secondLast stays MinValue
			// and there is no line.
			if (depth > last)
			{
				secondLast = last;
				last = depth;
			}
			else if (depth > secondLast)
			{
				secondLast = depth;
			}
		}

		if (secondLast == float.MinValue)
		{
			return false;
		}
		// Back to pitch y. Against a right-side attack, defenders at y 10 and 25 give depths -10
		// and -25, so the line is at y 25.
		offsideLine = secondLast * sign;
		return true;
	}

	private void OnBallPassed(Player passer, Player receiver, Vector2? passDestination)
	{
		// Every pass clears the previous suspicion, even one that goes on to fail the checks
		// below.
		m_offsidePlayer = null;
		if (passer == null || receiver == null || receiver.Team != passer.Team)
		{
			return;
		}

		float line;
		if (!GetOffsideLine(passer.Team, out line))
		{
			return;
		}

		float sign = passer.IsOnLeftSide ? 1f : -1f;
		float y = receiver.Physics.Position.y * sign;
		bool inOpponentHalf = y > GameGlobals.Pitch.CenterPoint.y * sign;
		// All compare depths: past halfway, past the line and ahead of the passer. Level with the
		// line is onside.
		if (inOpponentHalf && y > line * sign && y > passer.Physics.Position.y * sign)
		{
			m_offsidePlayer = receiver;
			// Where he stood at the pass, not where he gets the ball.
			m_offsidePosition = receiver.Physics.Position;
		}
	}

	private void OnBallPossessionChanged(Player player, Player previousPlayer)
	{
		if (player == null)
		{
			// A loose ball keeps the suspicion.
			return;
		}

		Player offsidePlayer = m_offsidePlayer;
		// Any player getting the ball clears it, so an intercepted pass never leads to offside.
		m_offsidePlayer = null;
		if (player == offsidePlayer && EventOffsideOffense != null)
		{
			EventOffsideOffense(player, m_offsidePosition);
		}
	}
}
