using System.Collections.Generic;

/// <summary>
/// An incident that sets another one (first value: its type) on the player's round some matches ahead
/// (second value); chained incidents are set the same way.
/// </summary>
public class TriggerIncident : Incident
{
	public TriggerIncident()
	{
	}

	/// <summary>
	/// Ties a random incident of the type to the player's round matchDelay rounds from now.
	/// </summary>
	public static void Create(IncidentData.EIncidentType type, int relevantCompetitionId, int matchDelay)
	{
		// Without a player league, rank 0 is used.
		int leagueRank = CareerManager.PlayerLeague != null ? CareerManager.PlayerLeague.CompetitionData.leagueRank : 0;
		IncidentData data = DatabaseManager.Instance.GetRandomIncident(leagueRank, type);
		if (data == null)
			return;

		List<Fixtures> rounds = new List<Fixtures>();
		foreach (Competition competition in CareerManager.GetCompetitions(CareerManager.PlayerData.countryId)) {
			foreach (Fixtures fixtures in competition.Fixtures.Values) {
				// Only unplayed rounds with a player match and no incident yet can take it.
				if (!fixtures.roundOver && fixtures.PlayerMatch != null && !fixtures.HasIncident)
					rounds.Add(fixtures);
			}
		}
		// Sorted by week, so the index counts rounds ahead.
		rounds.Sort((f1, f2) => f1.weekNum.CompareTo(f2.weekNum));

		if (rounds.Count > 0)
			rounds[System.Math.Min(System.Math.Max(matchDelay, 1), rounds.Count - 1)].AddIncident(data.id);
	}

	protected override void TriggerEvent(IncidentData.EIncidentResponse response)
	{
		// The first value is cast to the type, the second to the delay.
		Create((IncidentData.EIncidentType)(int)IncidentData.incidentNumValue1, RelevantCompetitionId, (int)IncidentData.incidentNumValue2);
		base.TriggerEvent(response);
	}
}
