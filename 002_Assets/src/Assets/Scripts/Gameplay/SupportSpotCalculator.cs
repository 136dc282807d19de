using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Picks the teammate best placed to receive a pass: free of opponents on the ball's way, at a passing distance,
/// and (unless defending) further up the pitch.
/// </summary>
public static class SupportSpotCalculator
{
	/// <summary>
	/// Teammates nearer than this are never passed to.
	/// </summary>
	private const float c_minPassDistance = 4f;

	/// <summary>
	/// One of the numCandidates best placed teammates (the best with GameSettings' aiBestCandidateChance); null
	/// when no pass is safe.
	/// </summary>
	public static Player DetermineBestPositionedPlayerForPass(Player passer, List<Player> players, bool defensive, bool threatAhead, int numCandidates)
	{
		GameSettings.Settings settings = GameSettings.Current;
		// Up the pitch is +y for a passer on the left side and -y otherwise.
		float forward = passer.IsOnLeftSide ? 1f : -1f;
		float maxDistance = settings.longPassDistance;
		List<KeyValuePair<float, Player>> candidates = new List<KeyValuePair<float, Player>>();

		foreach (Player player in players)
		{
			if (player == passer || player.IsGoalKeeper || player.FellOver || player.IsBenched)
			{
				continue;
			}

			Vector2 offset = player.Physics.Position - passer.Physics.Position;
			float distance = offset.magnitude;
			if (distance < c_minPassDistance || distance > maxDistance || !passer.Team.IsPassSafe(passer.Physics.Position, player.Physics.Position))
			{
				continue;
			}

			//! Progress up the pitch counts; defending it counts less, and a threat ahead favours the nearer men.
			float progress = offset.y * forward * (defensive ? 0.25f : 1f);
			// For example, with no threat ahead, midLongPassDistance 20, distance 12 and progress
			// 8, the score is 8 - 8 * 0.25 = 6.
			float score = progress - (threatAhead ? distance * 0.5f : Mathf.Abs(distance - settings.midLongPassDistance) * 0.25f);
			candidates.Add(new KeyValuePair<float, Player>(score, player));
		}

		if (candidates.Count == 0)
		{
			return null;
		}

		// Highest score first.
		candidates.Sort((a, b) => b.Key.CompareTo(a.Key));
		// At least 1 and never more than the number of candidates.
		int count = Mathf.Clamp(numCandidates, 1, candidates.Count);
		if (count == 1 || Random.Range(0f, 1f) < settings.aiBestCandidateChance)
		{
			return candidates[0].Value;
		}
		// The int Random.Range excludes its maximum, so this picks from the 2nd to the count-th
		// best.
		return candidates[Random.Range(1, count)].Value;
	}
}
