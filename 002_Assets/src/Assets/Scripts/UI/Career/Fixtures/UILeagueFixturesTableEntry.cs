/*
 * Fills one row of the league fixtures table, either as a match or as an incident. A match row
 * shows week, competition, opponent and home or away, and once the round is over it also shows the
 * score with a result letter. An incident row shows a marker and the incident header, which stays
 * hidden until the incident has triggered. UpdateIncidentRow later re-checks that state through
 * DatabaseManager, using the stored id and the cached header text.
 */
using UnityEngine;

/// <summary>
/// Specific single fixture entry row component
/// </summary>
public class UILeagueFixturesTableEntry : MonoBehaviour
{
	/// <summary>
	/// Holds the fixture id or the incident id, depending on m_incidentRow; UpdateIncidentRow uses
	/// it only as an incident id.
	/// </summary>
	private int m_dataId;
	private bool m_incidentRow;
	private string m_incidentText;

	public UILabel m_weekLabel;
	public UILabel m_competitionLabel;
	public UILabel m_oppositionLabel;
	public UILabel m_resultLabel;
	public UILabel m_homeAwayLabel;
	public Color m_normalTextColor = Color.white;

	public Color m_incidentColor = Color.yellow;

	public void Initialize(Fixtures fixtures)
	{
        m_dataId = fixtures.fixtureId;
		m_incidentRow = false;
		InitializeMatchUpText(fixtures.PlayerMatch, fixtures.competitionId, fixtures.roundOver);
	}

	public void Initialize(IncidentData incident, bool triggered)
	{
        m_dataId = incident.id;
		m_incidentRow = true;
		InitializeIncidentText(incident, triggered);
	}

	private void InitializeMatchUpText(MatchUp matchUp, int competitionId, bool roundOver)
	{
		if (matchUp == null || matchUp.HomeTeam == null || matchUp.AwayTeam == null)
		{
			Debug.LogError("WTF2...");
			return;
		}

		m_competitionLabel.color = m_normalTextColor;
        m_competitionLabel.text = CareerManager.GetCompetition(competitionId).Name;

		m_weekLabel.color = m_normalTextColor;
		m_weekLabel.text = matchUp.weekNum < 0 ? string.Empty : matchUp.weekNum.ToString();

		m_oppositionLabel.color = m_normalTextColor;

		// Stays "D" when neither goals nor penalty scores differ. The colour codes tint W green
		// and L red, and the comparisons are mirrored when the player is the away side, which
		// covers any match-up type other than HomeTeamPC.
		string resultLabel = "D";
		if (matchUp.IsBye) 
		{
			m_oppositionLabel.text = "BYE";
			m_homeAwayLabel.text = string.Empty;
		}
		else if (matchUp.MatchUpType == MatchUp.EMatchUpType.HomeTeamPC)
		{
			m_oppositionLabel.text = matchUp.AwayTeam.name;
			m_homeAwayLabel.text = "H";
			if (matchUp.homeTeamScore > matchUp.awayTeamScore || matchUp.homeTeamPenaltyScore > matchUp.awayTeamPenaltyScore) resultLabel = "[00FF00]W";
			else if (matchUp.homeTeamScore < matchUp.awayTeamScore || matchUp.homeTeamPenaltyScore < matchUp.awayTeamPenaltyScore) resultLabel = "[FF0000]L";
		}
		else
		{
			m_oppositionLabel.text = matchUp.HomeTeam.name;
			m_homeAwayLabel.text = "A";
			if (matchUp.homeTeamScore > matchUp.awayTeamScore || matchUp.homeTeamPenaltyScore > matchUp.awayTeamPenaltyScore) resultLabel = "[FF0000]L";
			else if (matchUp.homeTeamScore < matchUp.awayTeamScore || matchUp.homeTeamPenaltyScore < matchUp.awayTeamPenaltyScore) resultLabel = "[00FF00]W";
		}

		// Unfinished fixtures show the opponent but no score or result.
		if (roundOver)
		{
			m_resultLabel.text = matchUp.GetScoreOnlyAsString() + " " + resultLabel;
		}
		else
		{
			m_resultLabel.text = string.Empty;
		}
	}

	private void InitializeIncidentText(IncidentData incident, bool triggered)
	{
		m_weekLabel.color = m_incidentColor;
		m_weekLabel.text = "!";

		m_competitionLabel.color = m_incidentColor;
		m_competitionLabel.text = "Incident";

		// The header text is cached so UpdateIncidentRow can show it later without fetching the
		// incident again.
		m_incidentText = incident.GetHeaderText();
		if (triggered)
		{
			m_oppositionLabel.color = m_incidentColor;
			m_oppositionLabel.text = m_incidentText;
		}
		else
		{
			m_oppositionLabel.text = string.Empty;
		}

		m_resultLabel.text = m_homeAwayLabel.text = string.Empty;
	}

    public void UpdateIncidentRow()
    {
        // Match rows return at once; an incident counts as triggered when DatabaseManager finds a
        // triggered record for its id.
        if (!m_incidentRow) return;

        bool triggered = DatabaseManager.Instance.GetTriggeredIncident(m_dataId) != null;

        if (triggered)
        {
            m_oppositionLabel.color = m_incidentColor;
            m_oppositionLabel.text = m_incidentText;
        }
        else
        {
            m_oppositionLabel.text = string.Empty;
        }
    }
}
