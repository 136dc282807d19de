/// <summary>
/// The sprite names of the formation screen's small effect icons.
/// </summary>
public static class FormationIcons
{
    public enum EType
    {
        Injury,
        YellowCard,
        RedCard,
        Energy,
        Happy,
        Unhappy,
        SkillUp,
        SkillDown
    }

    public static string GetSpriteName(EType type)
    {
        // YellowCard gives "formation_icon_yellowcard"; sprite names must use this lowercase form.
        return "formation_icon_" + type.ToString().ToLower();
    }
}
