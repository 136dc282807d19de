/// <summary>
/// The skills coach: the team's skills rise in matches by his bonus (percent of the skill scale, in skill points).
/// </summary>
public class SkillsCoach : CoachViewModel
{
    public SkillsCoach(Coach coachData) : base(coachData) { }

    /// <summary>
    /// All six modifiers have the same value. If SkillMax were 100, a bonus of 10 would give 10
    /// points. Mathf.RoundToInt sends .5 to the even integer, so 4.5 gives 4.
    /// </summary>
    public int PassingModifier { get { return UnityEngine.Mathf.RoundToInt(Bonus * 0.01f * GameGlobals.SkillMax); } }

    public int ShootingModifier { get { return UnityEngine.Mathf.RoundToInt(Bonus * 0.01f * GameGlobals.SkillMax); } }

    public int TechniqueModifier { get { return UnityEngine.Mathf.RoundToInt(Bonus * 0.01f * GameGlobals.SkillMax); } }

    public int TacklingModifier { get { return UnityEngine.Mathf.RoundToInt(Bonus * 0.01f * GameGlobals.SkillMax); } }

    public int StrengthModifier { get { return UnityEngine.Mathf.RoundToInt(Bonus * 0.01f * GameGlobals.SkillMax); } }

    public int SpeedModifier { get { return UnityEngine.Mathf.RoundToInt(Bonus * 0.01f * GameGlobals.SkillMax); } }
}
