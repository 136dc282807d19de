/*
 * Fills one knockout matchup row: each side shows its team name, score and background. The higher
 * score is coloured as the winner, and the player's team gets the player background. A missing
 * team makes every label show a question mark, in loser and normal colours.
 */
using UnityEngine;
using Core.Career;

public class UICompetitionTableRowCup : AutoMemberConnector
{
    public UILabel m_team1Label;
    public UILabel m_team2Label;
    public UILabel m_team1ResultLabel;
    public UILabel m_team2ResultLabel;
    public UISprite m_team1Bg;
    public UISprite m_team2Bg;
    public Color m_bgNormalColor = Color.white;
    public Color m_bgPlayerColor = Color.white;
    public Color m_winnerColor = Color.white;
    public Color m_loserColor = Color.white;

    public void Setup(TeamData team1, int team1Score, bool isTeam1PlayerTeam, TeamData team2, int team2Score, bool isTeam2PlayerTeam)
    {
        if (team1 == null || team2 == null)
        {
            m_team1Label.text = team1 != null ? team1.name : "?";
            m_team2Label.text = team2 != null ? team2.name : "?";
            m_team2Label.color = m_team1Label.color = m_loserColor;
            m_team2Bg.color = m_team1Bg.color = m_bgNormalColor;
            m_team1ResultLabel.text = m_team2ResultLabel.text = "?";
            return;
        }

        // If either team has a score, they have played.
        bool played = team1Score > 0 || team2Score > 0;

        // A 0-0 score counts as unplayed and shows '?' for both sides, and a draw leaves both
        // names in the loser colour. With a 2-1 score, team one is coloured as the winner and the
        // labels read 2 and 1.
        m_team1Label.text = team1.name;
        m_team1Label.color = team1Score > team2Score ? m_winnerColor : m_loserColor;
        m_team1Bg.color = isTeam1PlayerTeam ? m_bgPlayerColor : m_bgNormalColor;
        m_team1ResultLabel.text = played ? team1Score.ToString() : "?";

        m_team2Label.text = team2.name;
        m_team2Label.color = team2Score > team1Score ? m_winnerColor : m_loserColor;
        m_team2Bg.color = isTeam2PlayerTeam ? m_bgPlayerColor : m_bgNormalColor;
        m_team2ResultLabel.text = played ? team2Score.ToString() : "?";
    }
}
