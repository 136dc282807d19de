/// <summary>
/// A team made up to fill a competition, kept in the save's FillerTeamData table.
/// </summary>
public class FillerTeamData : FullTeamData
{
}
