using SimpleSQL;

/// <summary>
/// The money a division pays: per result and, at season end, by place.
/// </summary>
public class DivisionCurrencyEarnings
{
    [PrimaryKey]
    public int id { get; set; }
    public int win { get; set; }
    public int draw { get; set; }
    public int loss { get; set; }
    public int goal { get; set; }
    /// <summary>
    /// Paid at season end for each place above the last.
    /// </summary>
    public int positionBonus { get; set; }
}
