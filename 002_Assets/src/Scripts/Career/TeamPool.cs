using System.Collections.Generic;
using UnityEngine;

public class TeamPool
{
	private int m_competitionId;
	private int m_groupId;

	private List<TeamData> m_poolTeams;

	private Standings m_poolStandings;

	public TeamPool(int competitionId, int groupId)
	{
		m_competitionId = competitionId;
		m_groupId = groupId;
		m_poolTeams = new List<TeamData>();
	}

	/// <summary>
	/// teamCount only sets the initial list capacity.
	/// </summary>
	public TeamPool(int teamCount, int competitionId, int groupId)
	{
		m_competitionId = competitionId;
		m_groupId = groupId;
		m_poolTeams = new List<TeamData>(teamCount);
	}

	public List<TeamData> Teams
	{
		get { return m_poolTeams; }
	}

	public Standings Standings
	{
		get { return m_poolStandings; }
	}

	public int GroupNum
	{
		get { return m_groupId; }
	}

	public void AddTeam(TeamData team)
	{
		// A null team is logged and not added.
		if (team == null) {
			Debug.LogError("CAN NOT ADD NULL TEAMS!");
			return;
		}
		m_poolTeams.Add(team);
	}

	/// <summary>
	/// All or nothing: one null in the list means none of the teams are added.
	/// </summary>
	public void AddTeams(List<TeamData> teams)
	{
		// Do a preliminary check before adding teams
		foreach (TeamData team in teams) {
			if (team == null) {
				Debug.LogError("CAN NOT ADD NULL TEAMS!");
				return;
			}
		}
		m_poolTeams.AddRange(teams);
	}

	public bool ReplaceTeamWithFillerTeam(int teamId, int competitionId)
	{
		// Only the first match is replaced. Returns false with no change if the id is not in the
		// pool.
		TeamData teamToRemove = m_poolTeams.Find((t) => { return t.id == teamId; });
		if (teamToRemove == null)
			return false;

		// The filler is appended at the end, so the team order changes.
		m_poolTeams.Remove(teamToRemove);

		// The second argument (numTeams) always has to be 1 because otherwise the ID would be wrong.
		// As it stands, if the number is more than one, it will return more teams that will end up with the wrong IDs.
		m_poolTeams.AddRange(FillerTeams.Generate(FillerTeams.ECupType.FA, 1, competitionId, -1));

		return true;
	}

	public void GenerateStandings()
	{
		// Standings stays null until this has run.
		m_poolStandings = new Standings(m_poolTeams, CareerManager.PlayerTeamId, m_competitionId, m_groupId);
	}
}
