using SimpleSQL;

/// <summary>
/// The manager experience a division gives per result.
/// </summary>
public class DivisionExperienceEarnings
{
    [PrimaryKey]
    public int id { get; set; }
    public int win { get; set; }
    public int draw { get; set; }
    public int loss { get; set; }
}
