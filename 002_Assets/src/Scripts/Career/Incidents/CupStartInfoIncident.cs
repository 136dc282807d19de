/*
 * Setup looks up the cup by RelevantCompetitionId, stores its name and gathers the player's
 * opponents from every round. Setup succeeds only when at least one opponent is found. The joined
 * opponent names and the cup name become the description arguments.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class CupStartInfoIncident : Incident
{
	/// <summary>
	/// This is a set, so an opponent met in several rounds is listed once. A HashSet does not
	/// define the order in which it lists them.
	/// </summary>
	private HashSet<string> opponents = new HashSet<string>();
	private string competitionName = string.Empty;

	public CupStartInfoIncident()
	{
	}

	public override bool Setup()
	{
		Competition cup = CareerManager.GetCompetition(RelevantCompetitionId);

		if (cup == null)
			return false;

		competitionName = cup.Name;
		opponents.Clear();
		foreach (KeyValuePair<int, Fixtures> idFixturesPair in cup.Fixtures) {
			MatchUp playerMatch = idFixturesPair.Value.PlayerMatch;

			// Rounds without a player match and bye matches are skipped. From each remaining
			// match, the side that is not the player's is taken.
			if (playerMatch != null && !playerMatch.IsBye)
				opponents.Add(playerMatch.MatchUpType == MatchUp.EMatchUpType.HomeTeamPC ? playerMatch.AwayTeam.name : playerMatch.HomeTeam.name);
		}

		// If opponents are added, they are revealed 
		return opponents.Count > 0;
	}

	protected override string[] GetStringArgs()
	{
		return new string[] {string.Join(", ", opponents.ToArray<string>()), competitionName};
	}
}
