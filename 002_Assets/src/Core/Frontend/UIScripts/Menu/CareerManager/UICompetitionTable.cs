/*
 * Builds a scrolling standings view for the selected competition through the base table's
 * coroutine path, with a null data source. Leagues show one ranked table with promotion lines,
 * taken from the first team pool. Cups walk the chain of qualifying competitions: they show the
 * current round's matchups or group tables, collapse finished rounds behind show buttons that
 * expand in place, and mark rounds not yet reached. Team records come from the player's data, the
 * career team store or the filler team list, depending on the team id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Core.Career;

public class UICompetitionTable : UITableBase<StandingsEntry>
{
    public GameObject m_leagueHeader;
    public GameObject m_cupHeader;
    public UICompetitionTableRowLeague m_leagueTableRow;
    public UICompetitionTableRowCup m_cupTableRow;
    public GameObject m_cupTableHeaderRow;



    /// <summary>
    /// True makes the base RepopulateTable start PopulateTableRoutine as a coroutine, which ignores
    /// its argument and reads SelectedCompetition instead.
    /// </summary>
    protected override bool UsePopulateTableRoutine
    {
        get
        {
            return true;
        }
    }

    public Competition SelectedCompetition { get; set; }

    /// <summary>
    /// The base Awake is not called, and the table shows nothing until a competition is assigned.
    /// </summary>
    protected override void Awake()
    {
        SelectedCompetition = null;
    }
    protected override IEnumerable<StandingsEntry> GetDataSource()
    {
        return null;
    }
    protected override IEnumerator PopulateTableRoutine(IEnumerable<StandingsEntry> dataSource)
    {
        // With no competition selected the routine ends before OnPopulateDone, so the grid and
        // scroll state stay as ClearTable left them.
        if (SelectedCompetition == null)
            yield break;

        m_leagueHeader.SetActive(SelectedCompetition.CompetitionType == CompetitionDefines.ECompetitionType.League);
        m_cupHeader.SetActive(SelectedCompetition.CompetitionType == CompetitionDefines.ECompetitionType.Cup);

        // A competition with no team pools gets a single not-started message row. Any type other
        // than League or Cup gets no rows but still runs OnPopulateDone.
        if (SelectedCompetition.TeamPools.Count == 0)
            EmptyPopulate();
        else if (SelectedCompetition.CompetitionType == CompetitionDefines.ECompetitionType.League)
            LeaguePopulate(SelectedCompetition);
        else if (SelectedCompetition.CompetitionType == CompetitionDefines.ECompetitionType.Cup)
            CupPopulate(SelectedCompetition);

        OnPopulateDone();
        yield break;
    }

    private void EmptyPopulate()
    {
        GameObject newRow = NGUITools.AddChild(m_uiGrid.gameObject, m_cupTableHeaderRow);
        newRow.SetActive(true);
        newRow.GetComponentInChildren<UILabel>().text = LanguageManager.Instance.GetTextValue("Career.Manager.CupNotStarted");
        m_tableRows.Add(newRow);
    }

    private void CupPopulate(Competition endCompetition)
    {
        // Gets all linking competitions excluding the base one.
        List<CompetitionData> chainedCompetitions = CareerDataManager.GetChainedCompetitions(endCompetition.CompetitionData.id, false, CompetitionDefines.EQualificationType.AllWinningTeams);
        chainedCompetitions.Add(endCompetition.CompetitionData); // Now we add the base one to the end of the list.


        // The loop counts fully played competitions from the start of the chain.
        // competitionChainId ends at the first one with an unfinished fixture, or at the last
        // entry if all are finished; a competition with no fixtures counts as finished.
        int competitionChainId = -1;
        int lastCompetitionChainId = -1;
        int displayCompetitionChain = 0;
        foreach (var competitionChain in chainedCompetitions)
        {
            // We display up to the last season that has been played
            // but dont display any fixtures yet to be played.
            Competition tareget = CareerManager.GetCompetition(competitionChain.id);
            // Keeps the previous entry's id so the empty-round step back below has an earlier
            // round to fall back to.
            lastCompetitionChainId = competitionChainId;
            competitionChainId = tareget.CompetitionData.id;
            bool breakOut = false;
            foreach (var fixture in tareget.Fixtures)
            {
                breakOut = !fixture.Value.roundOver;
                if (breakOut)
                    break;
            }

            if (breakOut)
                break;

            displayCompetitionChain++;
        }


        Competition lastCompetition = CareerManager.GetCompetition(competitionChainId);
        // Sometimes empty competition chains are added.
        // If no matchups are found, we step back by one so we skip the last (empty) round.
        if (lastCompetition.Fixtures.Count == 0 || lastCompetition.Fixtures.Values[0].MatchUps.Count == 0)
        {
            displayCompetitionChain--;
            if (lastCompetitionChainId != -1)
                competitionChainId = lastCompetitionChainId;
        }

        // Worked example: for a chain of R1, R2 and Final, where both rounds are finished and
        // Final has an unplayed fixture, the count is 2 and the chain id is Final. R1 and R2 each
        // take a show button and lower the count. Final, with the count at 0 and matching the
        // chain id, has its content shown.
        for (int i = 0; i < chainedCompetitions.Count; ++i)
        {
            CompetitionData competitionData = chainedCompetitions[i];
            Competition competition = CareerManager.GetCompetition(competitionData.id);
            if (competition == null)
                Debug.LogError("Failed to get Competition from ID: " + competitionData.id);
            else
            {
                // A not-played row needs the count used up and a competition other than the
                // current one, so only entries after the current round get it.
                bool showButton = displayCompetitionChain <= 0 && competition.CompetitionData.id != competitionChainId;

                // Add the title.
                GameObject newRow = NGUITools.AddChild(m_uiGrid.gameObject, m_cupTableHeaderRow);
                newRow.name = string.Format("{0}", GetSortingName(competitionData.startWeek));
                newRow.SetActive(true);
                newRow.GetComponentInChildren<UILabel>().text = competition.Name;
                m_tableRows.Add(newRow);

                if (showButton)
                {
                    newRow = NGUITools.AddChild(m_uiGrid.gameObject, m_cupTableHeaderRow);
                    newRow.name = string.Format("{0}{1}", GetSortingName(competitionData.startWeek), GetSortingName(0));
                    newRow.SetActive(true);
                    newRow.GetComponentInChildren<UILabel>().text = "   " + LanguageManager.Instance.GetTextValue("Career.Manager.CupNotPlayed");
                    m_tableRows.Add(newRow);
                }
                else if (displayCompetitionChain > 0 && i + 1 < chainedCompetitions.Count)
                {
                    // Only reached for entries before the last one, so the final chain entry is
                    // never collapsed behind a button.
                    displayCompetitionChain--;


                    // Add Show Button.
                    UIButton[] uiButtons = newRow.GetComponentsInChildren<UIButton>(true);
                    if (uiButtons != null && uiButtons.Length > 0)
                    {
                        UIButton button = uiButtons[0];
                        button.gameObject.SetActive(true);
                        // The button's name carries the competition id, which
                        // OnShowCompetitionContent parses back.
                        button.name = competition.CompetitionData.id.ToString();
                        UIEventListener.Get(button.gameObject).onClick += OnShowCompetitionContent;
                    }
                    else
                    {
                        Debug.LogError("No button for click to show!");
                    }
                }
                else
                {
                    DisplayCupContent(competition);
                }
            }
        }
    }

    /// <summary>
    /// Maps a value to one character whose code is value + 35, so 2 gives code 37, and names built
    /// from these characters follow the order of their values. A value below -35 makes
    /// Convert.ToChar throw.
    /// </summary>
    private string GetSortingName(int value)
    {
        return new string(System.Convert.ToChar(35 + value), 1);
    }

    private void DisplayCupContent(Competition competition)
    {
        int playerTeamId = CareerManager.PlayerData.Team.id;
        // Knockout cups get a row for each matchup of each fixture; any other type is drawn as
        // group tables.
        if (competition.CompetitionType == CompetitionDefines.ECompetitionType.Cup)
        {
            foreach (KeyValuePair<int, Fixtures> fixture in competition.Fixtures)
            {
                int matchUpNum = 1;
                foreach (MatchUp matchUp in fixture.Value.MatchUps)
                {
                    var cupRow = NGUITools.AddChild<UICompetitionTableRowCup>(m_uiGrid.gameObject, m_cupTableRow);
                    cupRow.name = string.Format("{0}{1}{2}", GetSortingName(competition.CompetitionData.startWeek), GetSortingName(matchUp.weekNum), GetSortingName(matchUpNum));
                    // A side is marked as the player's only when the matchup is not an AI match
                    // and its team id equals the player's.
                    cupRow.Setup(matchUp.HomeTeam, matchUp.homeTeamScore, !matchUp.IsAIMatch && matchUp.homeTeamId == playerTeamId,
                        matchUp.AwayTeam, matchUp.awayTeamScore, !matchUp.IsAIMatch && matchUp.awayTeamId == playerTeamId);
                    cupRow.gameObject.SetActive(true);
                    m_tableRows.Add(cupRow.gameObject);

                    // We dont increase the matchUp index for the tie breaker as it should be the smallest indent.
                }
            }
        }
        else
        {
            // Creation of cup group competitions.
            Dictionary<int, List<StandingsEntry>> groups = new Dictionary<int, List<StandingsEntry>>(); // Key: groupid
            List<TeamData> teams = new List<TeamData>();
            // Entries from all pools are merged by group id, and every pool's teams go into one
            // list that the rows below search.
            foreach (TeamPool pool in competition.TeamPools)
            {
                List<StandingsEntry> standings = pool.Standings.StandingsEntries;
                foreach (StandingsEntry se in standings)
                {
                    if (groups.ContainsKey(se.groupId))
                    {
                        groups[se.groupId].Add(se);
                    }
                    else
                    {
                        groups.Add(se.groupId, new List<StandingsEntry>() { se });
                    }
                }

                teams.AddRange(GetTeamsInCompetition(standings));
            }

            // Creation of cup group competitions.
            foreach (var group in groups)
            {
                // Add the title.
                GameObject newRow = NGUITools.AddChild(m_uiGrid.gameObject, m_leagueHeader);
                newRow.name = string.Format("{0}{1}", GetSortingName(competition.CompetitionData.startWeek), GetSortingName(group.Key));
                newRow.SetActive(true);
                // Character code 65 plus the group id gives the label, so id 0 reads Group A and
                // id 1 reads Group B.
                newRow.GetComponentInChildren<UILabel>().text = string.Format("Group {0}", new string(System.Convert.ToChar(65 + group.Key), 1));
                m_tableRows.Add(newRow);

                int rank = 1;
                // Sorts by points only, highest first; List.Sort is not stable, so teams level on
                // points can come out in any order.
                group.Value.Sort((e1, e2) => e2.points.CompareTo(e1.points));

                //Populate the entries.
                foreach (StandingsEntry entry in group.Value)
                {
                    TeamData teamData = teams.Find(t => t.id == entry.teamId);
                    if (teamData == null)
                    {
                        Debug.LogError("Failed to get team fro cup group round! TeamId: " + entry.teamId);
                        continue;
                    }

                    // Used records are removed, so a second entry with the same team id finds a
                    // record only if that team was gathered from more than one pool.
                    teams.Remove(teamData);

                    newRow = NGUITools.AddChild(m_uiGrid.gameObject, m_leagueTableRow.gameObject);
                    newRow.name = string.Format("{0}{1}{2}", GetSortingName(competition.CompetitionData.startWeek), GetSortingName(group.Key), GetSortingName(rank));
                    newRow.SetActive(true);
                    UICompetitionTableRowLeague newRowLeague = newRow.GetComponent<UICompetitionTableRowLeague>();
                    newRowLeague.Setup(rank++, teamData.name, entry.teamId == playerTeamId, entry, CompetitionPromotionMapping.EDisplayTableLine.None);
                    m_tableRows.Add(newRowLeague.gameObject);
                }
            }
        }
    }
    private void LeaguePopulate(Competition competition)
    {
        // Outside the player's league, the highlight compares team ids against int.MinValue
        // instead of the player's team id.
        int playerTeamId = int.MinValue;
        if (CareerManager.PlayerLeague.CompetitionData.id == SelectedCompetition.CompetitionData.id)
            playerTeamId = CareerManager.PlayerData.Team.id;

        List<StandingsEntry> standings = competition.TeamPools[0].Standings.GetSortedStandings();
        List<TeamData> teams = GetTeamsInCompetition(standings);

        int rank = 1;
        foreach (StandingsEntry entry in standings)
        {
            TeamData teamData = teams.Find(t => t.id == entry.teamId);
            if (teamData == null)
            {
                Debug.LogError("Failed to get team from standings teamId!");
                continue;
            }

            // Positive qualification types count places from the top and negative ones from the
            // bottom: in a 20-team table, rank 20 gives 20 - 21 = -1 and rank 19 gives -2. The
            // first matching mapping sets the row's table line.
            CompetitionPromotionMapping promotionMapping = competition.PromotionsFrom.Find(p => ((p.qualificationTypeId > 0 && (int)p.qualificationTypeId == rank) ||
                                                                                                (p.qualificationTypeId < 0 && (int)p.qualificationTypeId == rank - (standings.Count + 1))));

            GameObject newRow = NGUITools.AddChild(m_uiGrid.gameObject, m_leagueTableRow.gameObject);
            newRow.SetActive(true);
            newRow.name = string.Format("{0}", GetSortingName(rank));
            UICompetitionTableRowLeague newRowLeague = newRow.GetComponent<UICompetitionTableRowLeague>();
            newRowLeague.Setup(rank++, teamData.name, entry.teamId == playerTeamId, entry, promotionMapping != null ? promotionMapping.displayTableLine : CompetitionPromotionMapping.EDisplayTableLine.None);

            m_tableRows.Add(newRowLeague.gameObject);

            teams.Remove(teamData); // No need to look at it again!
        }
    }
    private List<TeamData> GetTeamsInCompetition(List<StandingsEntry> standings)
    {
        // int.MaxValue stands for the selected competition not being the player's league; then the
        // player's team, if present, is looked up like any other.
        int playerTeamId = int.MaxValue;

        if (CareerManager.PlayerLeague.CompetitionData.id == SelectedCompetition.CompetitionData.id)
            playerTeamId = CareerManager.PlayerData.Team.id;

        List<int> teamIds = new List<int>();
        List<int> fillerTeamIds = new List<int>();
        foreach (var standing in standings)
        {
            // Ids above zero are fetched from CareerTeamDataManager and the rest as filler teams,
            // each kind in one batch.
            if (standing.teamId != playerTeamId)
            {
                if (standing.teamId > 0)
                    teamIds.Add(standing.teamId);
                else
                    fillerTeamIds.Add(standing.teamId);
            }
        }

        List<TeamData> teams = new List<TeamData>();
        // The player's record comes straight from PlayerData, so the list holds the player's team
        // first, then career teams, then filler teams.
        if (playerTeamId != int.MaxValue)
            teams.Add(CareerManager.PlayerData.Team);

        if (teamIds.Count > 0)
            teams.AddRange(CareerTeamDataManager.GetTeams(teamIds));

        if (fillerTeamIds.Count > 0)
            teams.AddRange(DatabaseManager.Instance.GetFillerTeams(fillerTeamIds));

        return teams;
    }




    public void OnShowCompetitionContent(GameObject button)
    {
        // Unhooking and hiding the button lets each round expand only once.
        UIEventListener.Get(button.gameObject).onClick -= OnShowCompetitionContent;
        button.SetActive(false);

        Competition competition = CareerManager.GetCompetition(System.Convert.ToInt32(button.name));
        if (competition == null)
        {
            Debug.LogError("Failed to get competition from button!");
            return;
        }

        // OnPopulateDone resets the scroll position, so the saved y offset is applied afterwards
        // to keep the view where it was.
        float offset = this.m_draggablePanel.transform.localPosition.y;

        // The new rows join m_tableRows, so the next ClearTable removes them with the rest.
        DisplayCupContent(competition);
        OnPopulateDone();

        m_draggablePanel.MoveRelative(new Vector3(0, offset));
    }
}
