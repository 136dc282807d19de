/*
 * Holds one week's round of a competition for one leg. It is a SimpleSQL row whose matchups are
 * loaded lazily through CareerDataManager and cached, with the player's matchup and post-match
 * team news kept alongside. Properties marked Ignore are not stored as columns.
 */
using System.Collections.Generic;
using SimpleSQL;
using UnityEngine;

public class Fixtures
{
    public Fixtures()
    {

    }
    
    /// <summary>
    /// Constructor for via LoadMatchUps()
    /// </summary>
    public Fixtures(int weekNum, int competitionId, int leg)
    {
        this.competitionId = competitionId;
        this.weekNum = weekNum;
        this.leg = leg;

        m_matchUps = new List<MatchUp>();
    }

    /// <summary>
    /// The player's match becomes the most recently added matchup that is not an AI match.
    /// </summary>
    public void AddMatchUp(MatchUp matchUp)
    {
        if (m_matchUps == null)
            m_matchUps = new List<MatchUp>();

        m_matchUps.Add(matchUp);

        if(!matchUp.IsAIMatch)
        {
            PlayerMatch = matchUp;
        }
    }

    /// <summary>
    /// Stores the incident id and writes this row to the database at once.
    /// </summary>
    public void AddIncident( int incidentId)
    {
        this.incidentId = incidentId;

        DatabaseManager.Instance.UpdateObject( this);
    }

    [PrimaryKey, AutoIncrement]
    public int fixtureId { get; set; }

    [Indexed]
    public int weekNum { get; private set; }

    public int competitionId { get; private set; }

	public int leg{ get; set; }

    public bool roundOver { get; set; }

    public int incidentId { get; set; }

	[Ignore]
	public bool HasIncident
	{
		get {return incidentId > 0;}
	}
    [Ignore]
    public bool IsIncidentPlayedOut
    {
        // True when no incident is linked, meaning the id is 0 or less.
        get{ return (!HasIncident) || DatabaseManager.Instance.IsIncidentPlayedOut( incidentId); }
    }

    [Ignore]
    public MatchUp PlayerMatch
    {
        get
        {
            // A null search result is not cached, so the search repeats on each read until a
            // player match exists.
            if (m_playerMatch == null)
            {
                m_playerMatch = FindPlayerMatch();
            }
            return m_playerMatch;
        }
        private set
        {
            m_playerMatch = value;
        }
    }

    [Ignore]
    public List<MatchUp> MatchUps
    {
        get
        {
            // The first access loads the matchups for this week and competition; a null load
            // becomes an empty list.
            if (m_matchUps == null)
                LoadMatchUps();
            return m_matchUps;
        }
    }

    /// <summary>
    /// Team news is kept in memory only and is not stored with the row.
    /// </summary>
    [Ignore]
    public List<TeamNews> PostFixtureTeamNews
    {
        get
        {
            return m_postFixtureTeamNews;
        }
    }

    public void ClearMatchups()
    {
        // Reading MatchUps loads stored rows first, so stored matchups are deleted even if they
        // were never loaded before.
        if (MatchUps.Count > 0)
        {
            DatabaseManager.Instance.DeleteObjects(m_matchUps);
            m_matchUps.Clear();
        }
    }

    public MatchUp FindPlayerMatch()
    {
        foreach (MatchUp matchup in MatchUps)
        {
            if (!matchup.IsAIMatch)
                return matchup;
        }
        return null;
    }

    public MatchUp FindMatch( int team1, int team2)
    {
        foreach (MatchUp matchup in MatchUps)
        {
			// Finds the pair in either home/away order.
			if (matchup.homeTeamId == team1 && matchup.awayTeamId == team2 || matchup.homeTeamId == team2 && matchup.awayTeamId == team1) {
				return matchup;
            }
        }
        return null;
    }

    private void LoadMatchUps()
    {
        m_matchUps = CareerDataManager.LoadMatchUps(weekNum, competitionId);

        if (m_matchUps == null)
            m_matchUps = new List<MatchUp>();
    }

    public void AddPostMatchTeamNews(TeamNews teamNews)
    {
        if(teamNews != null)
        {
            m_postFixtureTeamNews.Add(teamNews);
        }
    }

    public void AddPostMatchTeamNews(List<TeamNews> teamNews)
    {
        if(teamNews != null)
        {
            if(teamNews.Count > 0)
            {
                m_postFixtureTeamNews.AddRange(teamNews);
            }
        }
    }

    private MatchUp m_playerMatch;
    private List<TeamNews> m_postFixtureTeamNews = new List<TeamNews>();
    private List<MatchUp> m_matchUps;
    private float m_incidentChance = 0.1f;
}
