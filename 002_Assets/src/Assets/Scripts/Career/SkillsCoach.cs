/// <summary>
/// The skills coach: raises the attacking (offensive) or defending skills of the team in matches by his bonus.
/// </summary>
public class SkillsCoach : CoachViewModel
{
    public SkillsCoach(Coach coachData) : base(coachData) { }

    private bool IsOffensive { get { return CoachType == Coach.ECoachType.OffensiveSkills || CoachLevel == Coach.ECoachLevel.Expert; } }

    public float PassingModifier { get { return IsOffensive ? Bonus * 0.01f : 0f; } }

    public float ShootingModifier { get { return IsOffensive ? Bonus * 0.01f : 0f; } }

    public float TechniqueModifier { get { return Bonus * 0.01f; } }
}
