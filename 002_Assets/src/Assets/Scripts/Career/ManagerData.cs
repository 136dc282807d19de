using SimpleSQL;

/// <summary>
/// The manager's money, experience and level (the save's ManagerData table).
/// </summary>
public class ManagerData
{
    [PrimaryKey]
    public int id { get; set; }
    public int money { get; set; }
    public int experience { get; set; }
    public int level { get; set; }
}
