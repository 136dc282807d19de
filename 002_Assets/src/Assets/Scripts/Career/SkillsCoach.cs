/// <summary>
/// The skills coach: the team's skills rise in matches by his bonus.
/// </summary>
public class SkillsCoach : CoachViewModel
{
    public SkillsCoach(Coach coachData) : base(coachData) { }

    public float PassingModifier { get { return Bonus * 0.01f; } }

    public float ShootingModifier { get { return Bonus * 0.01f; } }

    public float TechniqueModifier { get { return Bonus * 0.01f; } }
}
