/*
 * A goal-target task that is updated after each player round. Once its duration has run out on a
 * Yes response, it compares the player's goals in that round with the target. It posts a
 * TaskResultIncident whether the target is met or not, and pays the bonus only when it is met.
 */
using UnityEngine;

public class GoalBonusIncident : Incident
{
	public GoalBonusIncident()
	{
	}

	public override void UpdateActiveIncident(Fixtures lastPlayedPlayerRound, bool decrementDuration)
	{
		// Rounds with no player match, or with a bye, return before the base update, so they leave
		// the incident untouched.
		if (lastPlayedPlayerRound == null || lastPlayedPlayerRound.PlayerMatch == null || lastPlayedPlayerRound.PlayerMatch.IsBye)
			return;

		base.UpdateActiveIncident(lastPlayedPlayerRound, decrementDuration);

		if (IncidentDuration <= 0 && IncidentData.incidentResponse == IncidentData.EIncidentResponse.Yes) {
			// The player's goals are the home score when the player is home and the away score
			// otherwise. For example, with a target of 2 and the player away in a 1-3 result, 3 >=
			// 2 succeeds.
			int teamGoals = lastPlayedPlayerRound.PlayerMatch.MatchUpType == MatchUp.EMatchUpType.HomeTeamPC
				? lastPlayedPlayerRound.PlayerMatch.homeTeamScore
				: lastPlayedPlayerRound.PlayerMatch.awayTeamScore;
			bool successCondition = teamGoals >= GetGoalsRequired();

			TaskResultIncident result = new TaskResultIncident();
			result.Prepare(IncidentData.incidentType, successCondition, GetGoalsRequired(), GetBonusAmount());
			CareerManager.AddInfoIncident(result);

			if (successCondition) {
				CareerManager.PlayerData.ManagerData.IncreaseMoney(GetBonusAmount());
				CareerManager.PlayerData.SaveManagerData();
			}
		}
	}

	/// <summary>
	/// incidentNumValue2 holds the bonus, and incidentNumValue1 holds the goal target.
	/// </summary>
	private int GetBonusAmount()
	{
		return (int)IncidentData.incidentNumValue2;
	}

	private int GetGoalsRequired()
	{
		return (int)IncidentData.incidentNumValue1;
	}

	protected override string[] GetStringArgs()
	{
		return new string[] {GetGoalsRequired().ToString(), IngameCurrencyEx.GetFormattedCurrency(GetBonusAmount(), false)};
	}

	public override string GetInfoRowString()
	{
		// Returns an empty string, so no info-row text is shown for this incident.
		return string.Empty;
	}
}
