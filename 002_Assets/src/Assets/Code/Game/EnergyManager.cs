/*
 * Drains player energy during a match at a rate fixed in Start. OnEnable picks up the team and
 * game manager singletons, or deactivates the object if either is missing. Start derives the rate
 * from the career league's energy usage or from a per-match percentage, spread over the total game
 * minutes. Update then applies one drain step to both controlled teams each time the game clock
 * moves past the last recorded value.
 */
using UnityEngine;

public class EnergyManager : MonoBehaviour
{
    private TeamManager m_teamManager;
    private GameManager m_gameManager;
    private float m_currentMinute;

    public float m_percentToDropPerMatch = 0.5f;

    private float m_energyDropPerMinute = 0.01f;

    private void OnEnable()
    {
        if(TeamManager.HasInstance)
        {
            m_teamManager = TeamManager.Instance;
        }
        else
        {
            Debug.LogError("No Team Manager instance available, disabling energy manager..");
            gameObject.SetActive(false);
            m_teamManager = null;
            return;
        }
        
        if (GameManager.HasInstance)
        {
            m_gameManager = GameManager.Instance;
        }
        else
        {
            Debug.LogError("No Game Manager instance available, disabling energy manager..");
            gameObject.SetActive(false);
            m_gameManager = null;
            return;
        }
    }

    private void OnDisable()
    {
    }

    void Start()
    {
		// Economized against total game minutes, regardless of number of matches
		if( CareerManager.InCareer )
		{
			// Career example: usedPerMatch 40 over 90 total minutes gives 40 * 0.01 / 90 ≈ 0.0044
			// per step, so 90 one-minute steps cost 0.4.
			m_energyDropPerMinute = CareerManager.PlayerLeague.EnergyUsage.usedPerMatch * 0.01f / m_gameManager.TotalGameMinutes;
		} else
		{
			// Outside a career the inspector percentage is spread the same way, for example 0.5 /
			// 90 ≈ 0.0056 per step.
			m_energyDropPerMinute = m_percentToDropPerMatch/m_gameManager.TotalGameMinutes;
		}
    }

    void Update()
    {
		if( m_teamManager == null || m_gameManager == null )
		{
			return;
		}

		// GameTimeMinutes will grow even if energy is set to minimum.
		if( m_gameManager.GameTimeMinutes > m_currentMinute )
		{
			// Storing the new time first allows only one drain per clock advance. The step size
			// does not depend on how far the clock moved.
			m_currentMinute = m_gameManager.GameTimeMinutes;
			DecreaseEnergyForTeam( m_teamManager.PlayerControlledTeam );
			DecreaseEnergyForTeam( m_teamManager.OpponentControlledTeam );
		}
    }

    private void IncreaseEnergyForTeam(Team team, float percentToIncrease)
    {
		if(team == null)
		{
			Debug.LogError("EnergyManager.cs - team is null! cannot increase energy!");
			return;
		}

        foreach (PlayerData playerData in team.Info.Players)
        {
            playerData.DynamicInfo.IncreaseEnergy(percentToIncrease);
        }
    }

    private void DecreaseEnergyForTeam(Team team)
    {
		if(team == null)
		{
			Debug.LogError("EnergyManager.cs - team is null! cannot decrease energy!");
			return;
		}

        foreach (Player player in team.AllFieldPlayers)
        {
			// Every field player is scaled by its own GameEnergyLossScale. The goalkeeper, matched
			// by reference, gets half of that.
			if( team.GoalKeeper == player )
			{
				// GK energy drains at half the rate
				player.Info.DynamicInfo.DecreaseEnergy(m_energyDropPerMinute * player.GameEnergyLossScale * 0.5f);
			} else
			{
            	player.Info.DynamicInfo.DecreaseEnergy(m_energyDropPerMinute * player.GameEnergyLossScale);
			}
        }
    }
}
