/// <summary>
/// The description arguments are the current season number and the name of the player's league.
/// </summary>
public class LeagueStartInfoIncident : Incident
{
	public LeagueStartInfoIncident()
	{
	}

	protected override string[] GetStringArgs()
	{
		return new string[] {CareerManager.PlayerData.seasonNumber.ToString(), CareerManager.PlayerLeague.Name};
	}
}
