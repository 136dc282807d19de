/*
 * Prepare works out the player's final league rank and end-of-league money, stores them with the
 * competition name in the incident data, and saves the incident. Triggering and the description
 * later read those stored values back. Triggering also registers a league win when the rank is 1
 * and pays the money.
 */
using System;
using UnityEngine;

public class LeagueEndInfoIncident : Incident
{
	public LeagueEndInfoIncident()
	{
	}

	public void Prepare()
	{
		Competition competition = CareerManager.GetCompetition(RelevantCompetitionId);

		// Both stay 0 when an exception is thrown, and nothing is stored in that case because the
		// stores come after the calculation.
		int leagueRank = 0;
		int moneyEarned = 0;
		try {
			string competitionName = string.Empty;

			if (competition != null) {
				leagueRank = competition.GetTeamLeagueRank(CareerManager.PlayerData.TeamId);
				int teamsInCompetition = CareerDataManager.GetTeamsOfOngoingCompetition(competition.CompetitionData.id).Count;

				// Calculate how much money is earned for finishing in the league.
				moneyEarned = competition.CurrencyEarnings.positionBonus * (teamsInCompetition - leagueRank + 1);
				competitionName = competition.Name;
			} else {
				// The player didn't play the league, so we're simulating a first place finish.
				CompetitionData playedCompetitionData = CareerDataManager.GetCompetition(RelevantCompetitionId);
				DivisionCurrencyEarnings currencyEarnings = DatabaseManager.Instance.GetDivisionCurrencyEarnings(playedCompetitionData.currencyEarningsId);

				leagueRank = 1;
				// With rank 1, the multiplier works out as 24.
				moneyEarned = currencyEarnings.positionBonus * (24 - leagueRank + 1);
				competitionName = playedCompetitionData.name;
			}

			// Rank, money and name go into the incident's numeric and text slots so that
			// SaveIncident stores them for the later trigger and description.
			IncidentData.incidentNumValue1 = leagueRank;
			IncidentData.incidentNumValue2 = moneyEarned;
			IncidentData.incidentTextValue = competitionName;

			SaveIncident();
		} catch (Exception e) {
			Debug.LogException(e);
		}
	}

	protected override void TriggerEvent(IncidentData.EIncidentResponse response)
	{
		// The rank is stored as a float, so it is compared with 1.0f.
		if (IncidentData.incidentNumValue1 == 1.0f) {
			// The player won the league
			AchievementHandler.RegisterCompetitionWin(CareerManager.GetCompetition(RelevantCompetitionId));
		}

		CareerManager.PlayerData.ManagerData.IncreaseMoney(Mathf.RoundToInt(IncidentData.incidentNumValue2));

		base.TriggerEvent(response);
	}

	protected override string[] GetStringArgs()
	{
		try {
			// The stored floats are rounded back to ints for display.
			return new string[] {Mathf.RoundToInt(IncidentData.incidentNumValue1).ToString(), IncidentData.incidentTextValue,
				IngameCurrencyEx.GetFormattedCurrency(Mathf.RoundToInt(IncidentData.incidentNumValue2), false)
			};
		} catch (Exception e) {
			Debug.LogException(e);
		}

		return new string[] {"Unknown", "Error"};
	}
}
