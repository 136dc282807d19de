/*
 * Shows the manager's name, avatar and experience bar, and animates the bar when an incident
 * changes experience. Setup caches the current experience and fills the bar two frames later.
 * OnEnable and OnDisable add and remove the experience and incident handlers in pairs.
 */
using System.Collections;

using UnityEngine;

/// <summary>
/// General info about the manager and the status of that manager's career
/// by showing information about this season
/// </summary>
public class UIManagerOverview : MonoBehaviour
{
    public UILabel m_managerNameLabel;
    public UISprite m_avatarSprite;
    public UILevelBar m_levelBar;
    
    /// <summary>
    /// The experience last shown; OnIncidentTriggered animates from it to the current value and
    /// then updates it.
    /// </summary>
    private int m_currentExp;

    private void OnEnable()
    {
        if (CareerManager.PlayerData != null && CareerManager.PlayerData.ManagerData != null)
        {
			CareerManager.PlayerData.ManagerData.OnExpChanged += OnExpChanged;
        }
		Incident.OnIncidentTriggered += OnIncidentTriggered;
    }

    private void OnDisable()
    {
        if (CareerManager.PlayerData != null && CareerManager.PlayerData.ManagerData != null)
        {
			CareerManager.PlayerData.ManagerData.OnExpChanged -= OnExpChanged;
        }
		Incident.OnIncidentTriggered -= OnIncidentTriggered;
    }

	public void Setup(CareerPlayerData playerData)
	{ 
		m_managerNameLabel.text = playerData.name;
		m_avatarSprite.spriteName = playerData.ManagerData.avatarName;
		m_currentExp = playerData.ManagerData.experience;

		StartCoroutine(DelayedSetupRoutine(playerData));
	}

	private IEnumerator DelayedSetupRoutine(CareerPlayerData playerData)
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		m_levelBar.Setup(playerData.ManagerData, 0, true);
    }

    private void OnExpChanged(int experience, int level, bool levelChanged)
	{
		m_levelBar.Setup(CareerManager.PlayerData.ManagerData, 0, true);
    }

    private void OnIncidentTriggered(IncidentData.EIncidentType type)
    {
		// Example: a cached 120 with a current 170 sets the bar up from 120, replays its animation
		// and then caches 170; an unchanged value does nothing.
		if (CareerManager.PlayerData != null && CareerManager.PlayerData.ManagerData.experience != m_currentExp)
		{
			// Levelup and xp gain incident
			m_levelBar.Setup(CareerManager.PlayerData.ManagerData, m_currentExp, false);
			m_levelBar.ResetAnimation();
			m_levelBar.Play();

			m_currentExp = CareerManager.PlayerData.ManagerData.experience;
		}
    }
}
