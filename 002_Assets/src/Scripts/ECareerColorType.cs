/// <summary>
/// Whether a shirt colour is offered for a career team's home or away kit (game_colors.careerColorType).
/// </summary>
public enum ECareerColorType
{
    /// <summary>
    /// These numbers are what the table holds, so keep them.
    /// </summary>
    Undefined = 0,
    Home = 1,
    Away = 2
}
