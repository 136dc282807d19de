using SimpleSQL;

/// <summary>
/// The money a division pays: per match played, a win or draw bonus and, at season end, by place.
/// </summary>
public class DivisionCurrencyEarnings
{
    [PrimaryKey]
    public int id { get; set; }
    public int matchEarnings { get; set; }
    /// <summary>
    /// Paid per match: the win bonus for a win, the draw bonus for a draw.
    /// </summary>
    public int winBonus { get; set; }
    public int drawBonus { get; set; }
    public int goal { get; set; }
    /// <summary>
    /// Paid at season end for each place above the last.
    /// </summary>
    public int positionBonus { get; set; }
}
