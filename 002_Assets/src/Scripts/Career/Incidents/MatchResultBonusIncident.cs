/// <summary>
/// The board pays a bonus (value 1) if the team wins its next match.
/// </summary>
public class MatchResultBonusIncident : Incident
{
	public MatchResultBonusIncident()
	{
	}

	public override void UpdateActiveIncident(Fixtures lastPlayedPlayerRound, bool decrementDuration)
	{
		// A missing round, a round without the player's match, or a bye returns before the base
		// update, so such rounds don't count towards the duration.
		if (lastPlayedPlayerRound == null || lastPlayedPlayerRound.PlayerMatch == null || lastPlayedPlayerRound.PlayerMatch.IsBye)
			return;

		base.UpdateActiveIncident(lastPlayedPlayerRound, decrementDuration);

		// Resolves only once the duration is down to zero after the base update, unless the
		// response was No.
		if (IncidentDuration <= 0 && IncidentData.incidentResponse != IncidentData.EIncidentResponse.No) {
			bool successCondition = lastPlayedPlayerRound.PlayerMatch.GetWinningTeam() == CareerManager.PlayerTeamId;

			TaskResultIncident result = new TaskResultIncident();
			// A result incident is reported whether the team won or not, with a required count of
			// 1 and the bonus that was at stake.
			result.Prepare(IncidentData.incidentType, successCondition, 1, GetBonusAmount());
			CareerManager.AddInfoIncident(result);

			// Money is added and saved only on a win.
			if (successCondition) {
				CareerManager.PlayerData.ManagerData.IncreaseMoney(GetBonusAmount());
				CareerManager.PlayerData.SaveManagerData();
			}
		}
	}

	private int GetBonusAmount()
	{
		// The first value is truncated to int, so 500.9 pays 500.
		return (int)IncidentData.incidentNumValue1;
	}

	protected override string[] GetStringArgs()
	{
		return new string[] {IngameCurrencyEx.GetFormattedCurrency(GetBonusAmount(), false)};
	}

	public override string GetIconSpriteName()
	{
		return "CAREER_OVERVIEW_icon_money";
	}
}
