using UnityEngine;

/// <summary>
/// Setup for all the staff a manager has working under
/// them which offer some various bonus to their team if
/// a certain threshold is met
/// </summary>
public class UIStaffOverview : MonoBehaviour
{
    public CoachInfoRow m_fitnessCoachRow;
    public CoachInfoRow m_accountantRow;
    public CoachInfoRow m_skillsCoachRow;

    private CoachInfoRow m_selectedCoach;

    public void Setup(CareerPlayerData playerData)
    {
        // Each row takes its staff member from player data and a localisation key for the no-staff
        // case.
        m_fitnessCoachRow.Setup(playerData.FitnessCoach, "Career.Overview.Coach.NoFittnessCoach");
		m_skillsCoachRow.Setup(playerData.SkillsCoach, "Career.Overview.Coach.NoSkillsCoach");
		m_accountantRow.Setup(playerData.Accountant, "Career.Overview.Coach.NoAccountant");
    }
}
