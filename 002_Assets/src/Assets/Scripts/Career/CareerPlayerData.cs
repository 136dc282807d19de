using SimpleSQL;

/// <summary>
/// The career of the save: the manager, his team and the season (the save's CareerPlayerData table).
/// </summary>
public class CareerPlayerData
{
    [PrimaryKey]
    public int id { get; set; }
    public string name { get; set; }
    public string teamName { get; set; }
    public int teamId { get; set; }
    public int countryId { get; set; }
    public int seasonNumber { get; set; }

    [Ignore]
    public PlayerTeam Team { get; set; }

    [Ignore]
    public ManagerData ManagerData { get; set; }

    [Ignore]
    public int TeamId
    {
        get { return Team != null ? Team.id : teamId; }
    }
}
