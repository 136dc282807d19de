using System.Linq;

/// <summary>
/// A hired coach as the career uses it: his saved row and the bonus (percent) of the shop item he was hired as.
/// </summary>
public class CoachViewModel
{
    public CoachViewModel(Coach coachData)
    {
        CoachData = coachData;
        // The bonus comes from the coach shop item whose id matches coachDBId; with no matching
        // item the bonus is 0.
        CoachShopItem item = DatabaseManager.Instance.GetCoachShopItems().FirstOrDefault(i => i.id == coachData.coachDBId);
        Bonus = item != null ? item.bonus : 0;
    }

    public Coach CoachData { get; private set; }

    public int Bonus { get; private set; }

    public Coach.ECoachType CoachType { get { return CoachData.coachType; } }

    public Coach.ECoachLevel CoachLevel { get { return CoachData.coachLevel; } }

    public int GamesHired { get { return CoachData.gamesHired; } }

    public virtual string GetBonusDescription()
    {
        // For example, a bonus of 15 reads "+15%".
        return "+" + Bonus + "%";
    }

    /// <summary>
    /// The view model for a saved coach, by his type.
    /// </summary>
    public static CoachViewModel Create(Coach coachData)
    {
        if (coachData == null)
            return null;
        // Fitness and Finance have their own classes. Every other type, including any added later,
        // becomes a SkillsCoach.
        switch (coachData.coachType)
        {
            case Coach.ECoachType.Fitness:
                return new FitnessCoach(coachData);
            case Coach.ECoachType.Finance:
                return new AccountantCoach(coachData);
            default:
                return new SkillsCoach(coachData);
        }
    }
}
