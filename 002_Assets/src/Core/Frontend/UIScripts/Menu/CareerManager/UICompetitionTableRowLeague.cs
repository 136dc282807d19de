using UnityEngine;

namespace Core.Career
{
    /// <summary>
    /// A team's row in a league table: rank, name, played, won, drawn, lost, goal difference and points; the player's
    /// team is highlighted and a promotion, relegation or qualification line is drawn under the row as the mapping says.
    /// </summary>
    public class UICompetitionTableRowLeague : AutoMemberConnector
    {
        public UILabel m_rankLabel;
        public UILabel m_teamLabel;
        public UILabel m_playedLabel;
        public UILabel m_wonLabel;
        public UILabel m_drawnLabel;
        public UILabel m_lostLabel;
        public UILabel m_goalDifferenceLabel;
        public UILabel m_pointsLabel;
        public UISprite m_background;
        public GameObject m_promotionLine;
        public GameObject m_relegationLine;
        public GameObject m_qualificationLine;
        public Color m_bgNormalColor = Color.white;
        public Color m_bgPlayerColor = Color.white;

        /// <summary>
        /// Kept so that callers can read which line this row shows.
        /// </summary>
        public CompetitionPromotionMapping.EDisplayTableLine TableLine { get; private set; }

        public void Setup(int rank, string teamName, bool isPlayerTeam, StandingsEntry entry, CompetitionPromotionMapping.EDisplayTableLine tableLine)
        {
            m_rankLabel.text = rank.ToString();
            m_teamLabel.text = teamName;
            m_playedLabel.text = entry.played.ToString();
            m_wonLabel.text = entry.wins.ToString();
            m_drawnLabel.text = entry.draws.ToString();
            m_lostLabel.text = entry.losses.ToString();
            m_goalDifferenceLabel.text = entry.GoalDifference.ToString();
            m_pointsLabel.text = entry.Points.ToString();
            // Both colours default to white, so the player's row stands out only once they are set
            // differently in the inspector.
            m_background.color = isPlayerTeam ? m_bgPlayerColor : m_bgNormalColor;

            TableLine = tableLine;
            // At most one of the three lines is shown; None hides all of them.
            m_promotionLine.SetActive(tableLine == CompetitionPromotionMapping.EDisplayTableLine.Promotion);
            m_relegationLine.SetActive(tableLine == CompetitionPromotionMapping.EDisplayTableLine.Relegation);
            m_qualificationLine.SetActive(tableLine == CompetitionPromotionMapping.EDisplayTableLine.Qualification);
        }
    }
}
