/*
 * Fills a single label with the current season number and the career summary's played, won, drawn,
 * lost, goals for and against, and unbeaten-run totals, in a fixed English format read at call
 * time.
 */
using UnityEngine;

/// <summary>
/// The career hub's ticker line of the manager's statistics.
/// </summary>
public class StatisticsTicker : MonoBehaviour
{
    public UILabel m_label;

    public void SetupText()
    {
        SummaryData data = CareerManager.PlayerData.SummaryData;
        m_label.text = string.Format("Season {0}   Played {1}   Won {2}   Drawn {3}   Lost {4}   Goals {5}-{6}   Unbeaten run {7}",
                                     CareerManager.PlayerData.seasonNumber, data.matchesPlayed, data.matchesWon, data.matchesDraw, data.matchesLost,
                                     data.goalsFor, data.goalsAgainst, data.undefeatedRunTotal);
    }
}
