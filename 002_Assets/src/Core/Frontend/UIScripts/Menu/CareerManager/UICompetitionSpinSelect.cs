/*
 * Spin selector listing the player's country competitions, with leagues first by descending league
 * rank and cups after by start week. Each item is named after its competition. Turning the spinner
 * finds that competition by name, hands it to the competition table and repopulates the table. A
 * pending start id, set before showing, picks the first active row and is cleared on hide.
 */
using UnityEngine;
using System.Collections.Generic;
using Core.Career;

public class UICompetitionSpinSelect : UISpinSelect
{
    public UICompetitionTable m_table;
    public GameObject m_prefab;

    private int m_startAtCompetition = -1;
    private List<CompetitionData> m_competitions = new List<CompetitionData>();

    /// <summary>
    /// This empty override means the base class's Awake does not run.
    /// </summary>
    protected override void Awake()
    {
    }

    public void StartAtCompetition(int competitionId)
    {
        m_startAtCompetition = competitionId;
    }

    /// <summary>
    /// Items are rebuilt on every show, and competitions that are neither League nor Cup are
    /// dropped.
    /// </summary>
    protected override void OnPreShow()
    {
        foreach (var item in m_items)
        {
            DestroyImmediate(item.gameObject);
        }
        m_items.Clear();

        m_competitions = CareerDataManager.GetAllCompetitions(false, CareerManager.PlayerData.countryId, true, false);
        var leagues = m_competitions.FindAll(c => c.competitionTypeId == CompetitionDefines.ECompetitionType.League);
        var cups = m_competitions.FindAll(c => c.competitionTypeId == CompetitionDefines.ECompetitionType.Cup);
        m_competitions.Clear();
        leagues.Sort((c1, c2) => c2.leagueRank.CompareTo(c1.leagueRank));
        cups.Sort((c1, c2) => c1.startWeek.CompareTo(c2.startWeek));
        m_competitions.AddRange(leagues);
        m_competitions.AddRange(cups);

        // Stays 0 when no competition matches the pending id, including the default -1.
        int index = 0;
        for (int i = 0; i < m_competitions.Count; ++i)
        {
            CompetitionData competition = m_competitions[i];
            if (competition.id == m_startAtCompetition)
                index = i;

            CreateItem(competition.FormattedName);
        }

        base.OnPreShow();

        // Must be called after the base.OnPreShow and other show functions.
        SetActiveRow(index);
    }
    protected override void OnHide()
    {
        m_startAtCompetition = -1;
        base.OnHide();
    }

    private void CreateItem(string name)
    {
        GameObject item = NGUITools.AddChild(gameObject, m_prefab);
        item.name = name;
        item.transform.localPosition = m_prefab.transform.position;

        var label = item.transform.GetChild(0).GetComponent<UILabel>();
        label.text = name.ToUpper();

        AddItem(item);
    }

    protected override void OnSpinChange(GameObject go)
    {
        // The match is case-insensitive and takes the first competition whose formatted name
        // equals the item name.
        CompetitionData competitionData = m_competitions.Find(c => string.Compare(go.name, c.FormattedName, true) == 0);
        if (competitionData == null)
        {
            Debug.LogError("Failed to get league from league name: " + go.name);
            return;
        }

        m_table.SelectedCompetition = CareerManager.GetCompetition(competitionData.id);
        m_table.RepopulateTable();
    }
}
