/// <summary>
/// The fitness coach: the team regains energy faster between matches, by his bonus.
/// </summary>
public class FitnessCoach : CoachViewModel
{
    /// <summary>
    /// Adds no members; the bonus and its description come from CoachViewModel.
    /// </summary>
    public FitnessCoach(Coach coachData) : base(coachData) { }
}
