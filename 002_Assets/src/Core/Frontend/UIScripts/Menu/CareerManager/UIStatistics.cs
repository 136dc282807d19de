using UnityEngine;

namespace Core.Career
{
    /// <summary>
    /// The manager's career statistics: matches played, won, drawn and lost, win percentage, goals and the longest unbeaten run.
    /// </summary>
    public class UIStatistics : MonoBehaviour
    {
        public UILabel m_playedLabel;
        public UILabel m_wonLabel;
        public UILabel m_drawnLabel;
        public UILabel m_lostLabel;
        public UILabel m_winPercentageLabel;
        public UILabel m_goalsLabel;
        public UILabel m_unbeatenRunLabel;

        /// <summary>
        /// Setup copies the career summary's totals into their labels as they stand at call time,
        /// so it must be called again after the summary changes. The win percentage is shown as
        /// stored with a percent sign, and goals appear as for and against, for example "12 - 7".
        /// </summary>
        public void Setup()
        {
            SummaryData data = CareerManager.PlayerData.SummaryData;

            m_playedLabel.text = data.matchesPlayed.ToString();
            m_wonLabel.text = data.matchesWon.ToString();
            m_drawnLabel.text = data.matchesDraw.ToString();
            m_lostLabel.text = data.matchesLost.ToString();
            m_winPercentageLabel.text = data.matchesWinPercentage + "%";
            m_goalsLabel.text = data.goalsFor + " - " + data.goalsAgainst;
            m_unbeatenRunLabel.text = data.undefeatedRunTotal.ToString();
        }
    }
}
