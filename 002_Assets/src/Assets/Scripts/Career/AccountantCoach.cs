/// <summary>
/// The accountant: more money from every match and cheaper players, by his bonus.
/// </summary>
public class AccountantCoach : CoachViewModel
{
    public AccountantCoach(Coach coachData) : base(coachData) { }

    /// <summary>
    /// Bonus is a percent, so 15 gives 0.15. The same value serves as the earnings boost and the
    /// price discount.
    /// </summary>
    public float MatchEarningsBoost { get { return Bonus * 0.01f; } }

    public float PlayerPriceDiscount { get { return Bonus * 0.01f; } }
}
