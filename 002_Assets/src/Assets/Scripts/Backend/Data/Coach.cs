/*
 * A hired coach as a stored row: his kind (offence, defence, fitness or finance), level and games
 * hired, with the kind's display text looked up by name.
 */
using SimpleSQL;

/// <summary>
/// A coach the manager has hired (the save's Coach table).
/// </summary>
public class Coach
{
    public enum ECoachType
    {
        OffensiveSkills = 0,
        DefensiveSkills = 1,
        Fitness = 2,
        Finance = 3
    }

    public enum ECoachLevel
    {
        Amateur = 0,
        Pro = 1,
        Expert = 2
    }

    [PrimaryKey]
    public int coachId { get; set; }
    public int coachDBId { get; set; }
    public ECoachType coachType { get; set; }
    public ECoachLevel coachLevel { get; set; }
    public int gamesHired { get; set; }

    public static string GetTranslatedTypeName(ECoachType type)
    {
        // The enum member's name forms the text key, so Fitness reads Career.Coach.Type.Fitness;
        // renaming a member changes its key.
        return LanguageManager.Instance.GetTextValue("Career.Coach.Type." + type);
    }
}
