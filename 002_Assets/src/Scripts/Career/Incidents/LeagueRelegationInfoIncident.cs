/// <summary>
/// The only description argument is the name of the relevant competition, looked up through
/// CareerDataManager.
/// </summary>
public class LeagueRelegationInfoIncident : Incident
{
	public LeagueRelegationInfoIncident()
	{
	}

	protected override string[] GetStringArgs()
	{
		return new string[] {CareerDataManager.GetCompetition(RelevantCompetitionId).name};
	}
}
