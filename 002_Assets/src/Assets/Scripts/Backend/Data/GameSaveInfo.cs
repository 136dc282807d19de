using SimpleSQL;

/// <summary>
/// A save slot in the save list (lifetime database); its dynamic database is kept as gamesave_{id}.bytes.
/// </summary>
public class GameSaveInfo
{
    [PrimaryKey, AutoIncrement]
    public int id { get; set; }
    public string teamName { get; set; }
    public string competitionName { get; set; }
    /// <summary>
    /// CareerManager.UpdateGameSave fills year with the season number and week with the rounds
    /// played.
    /// </summary>
    public int year { get; set; }
    public int week { get; set; }
    public bool lastLoaded { get; set; }
}
