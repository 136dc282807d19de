/// <summary>
/// A coach for hire.
/// </summary>
public class CoachShopItem : RealShopItem
{
    /// <summary>
    /// Kept as int, unlike the enum-typed columns of Coach.
    /// </summary>
    public int coachType { get; set; }
    public int coachLevel { get; set; }
    /// <summary>
    /// The coach's bonus (percent) while hired.
    /// </summary>
    public int bonus { get; set; }
    /// <summary>
    /// For how many games the coach is hired.
    /// </summary>
    public int gamesHired { get; set; }
}
