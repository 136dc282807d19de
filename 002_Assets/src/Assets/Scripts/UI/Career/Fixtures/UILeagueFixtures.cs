/*
 * Builds the single-season fixtures table from CareerManager.CompleteFixtures and scrolls it
 * toward the latest results when shown. PopulateTable walks the fixtures once. It adds an incident
 * row before any fixture that has one and then a fixture row, counting into m_maxRowIndex and
 * counting finished-round rows into m_unplayedRowIndex. OnShow starts AutoScrollRoutine, which
 * turns those two counters into a scroll offset, so population must happen before the table is
 * shown. Incident entries are kept so UpdateIncidents can refresh their text later without
 * rebuilding the table.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Specific constructor for displaying completed fixtures in single season career
/// </summary>
public class UILeagueFixtures : UITableBase<Fixtures>
{
    /// <summary>
    /// Holds only the incident rows, so UpdateIncidents can refresh them; stays null until
    /// PopulateTable receives a non-null source.
    /// </summary>
    private List<UILeagueFixturesTableEntry> m_incidentEntries;
    /// <summary>
    /// Counts rows from fixtures whose round is over, incident rows included; AutoScrollRoutine
    /// scrolls past this many rows.
    /// </summary>
    private int m_unplayedRowIndex;
    private int m_maxRowIndex;

    protected override bool UsePopulateTableRoutine
    {
        get { return false; }
    }

    protected override IEnumerable<Fixtures> GetDataSource()
    {
        return CareerManager.CompleteFixtures;
    }

    protected override void PopulateTable(IEnumerable<Fixtures> dataSource)
    {
        // Both counters restart on each population, so a rebuilt table does not inherit earlier
        // scroll targets.
        m_unplayedRowIndex = 0;
        m_maxRowIndex = 0;

        if (dataSource != null)
        {
            m_incidentEntries = new List<UILeagueFixturesTableEntry>();

            foreach (Fixtures fixture in dataSource)
            {
                // A fixture without a player match is skipped along with byes, and neither
                // advances the row counters.
                if (fixture.PlayerMatch == null || fixture.PlayerMatch.IsBye)
                {
                    // Dont display byes
                    continue;
                }

                // The incident row goes above its fixture row and is counted by the same roundOver
                // rule as the fixture.
                if (fixture.HasIncident)
                {
                    CreateIncidentRow(fixture.incidentId, fixture.IsIncidentPlayedOut);
                    m_maxRowIndex++;
                    if (fixture.roundOver) m_unplayedRowIndex++;
                }

                CreateFixtureRow(fixture);
                m_maxRowIndex++;
                if (fixture.roundOver) m_unplayedRowIndex++;
            }
        }

        OnPopulateDone();
    }

    protected override void OnShow()
    {
        StartCoroutine(AutoScrollRoutine());
    }

    /// <summary>
    /// Scroll down by the number of visible rows to autoscroll to the latest results
    /// for a more pleasurable user experience 
    /// </summary>
    private System.Collections.IEnumerator AutoScrollRoutine()
    {
        // wait for ui grid to reposition
        yield return new WaitForEndOfFrame();
        // add one more yield frame to allow ui grid to reposition children
        yield return new WaitForEndOfFrame();

        // Example: cellHeight 40 and a 400-high panel give 10 visible rows, half of that 5; with
        // 20 counted rows and 12 from finished rounds, 8 remain, more than 5, so scrollChange is
        // -200 and the move on y is 40*12 + 2 - 200 = 282.
        float itemHeight = m_uiGrid.cellHeight;
        int maxNumRowsVisible = Mathf.RoundToInt(m_entriesRowPanel.height / itemHeight);
        int halfMaxNumRowsVisible = maxNumRowsVisible / 2;
        
        float scrollChange = 0.0f;
        if (m_maxRowIndex - m_unplayedRowIndex > halfMaxNumRowsVisible)
        {
            scrollChange = -halfMaxNumRowsVisible * itemHeight;
        }

        // Resetting first makes the move start from the panel's start position instead of adding
        // to an earlier offset; RestrictWithinBounds then clamps the result when there are few
        // rows.
        m_draggablePanel.ResetPosition();
        m_draggablePanel.MoveRelative(new Vector3(0.0f, itemHeight * m_unplayedRowIndex + 2 + scrollChange, 0.0f));
        m_draggablePanel.RestrictWithinBounds(true);
        m_draggablePanel.UpdateScrollbars(false);

        ShowScrollArrows(true);
    }

    /// <summary>
    /// Populate a row with incident information
    /// </summary>
    private void CreateIncidentRow(int incidentId, bool triggered)
    {
        IncidentData incident = DatabaseManager.Instance.GetIncident(incidentId);
        if (incident.IsInfoIncident)
        {
            // don't display info incidents
            return;
        }

        GameObject newRowObject = NGUITools.AddChild(m_uiGrid.gameObject, m_tableRowObject);
        newRowObject.SetActive(true);
        m_tableRows.Add(newRowObject);

        UILeagueFixturesTableEntry tableEntry = newRowObject.GetComponent<UILeagueFixturesTableEntry>();
        tableEntry.Initialize(incident, triggered);

        m_incidentEntries.Add(tableEntry);
    }

    /// <summary>
    /// Populate a row with fixture information
    /// </summary>
    private void CreateFixtureRow(Fixtures fixture)
    {
        GameObject newRowObject = NGUITools.AddChild(m_uiGrid.gameObject, m_tableRowObject);
        newRowObject.SetActive(true);
        m_tableRows.Add(newRowObject);

        UILeagueFixturesTableEntry tableEntry = newRowObject.GetComponent<UILeagueFixturesTableEntry>();
        tableEntry.Initialize(fixture);
    }

    public void UpdateIncidents()
    {
        // Does nothing before PopulateTable has built the list.
        if (m_incidentEntries == null) return;

        foreach (UILeagueFixturesTableEntry incidentEntry in m_incidentEntries)
        {
            incidentEntry.UpdateIncidentRow();
        }
    }
}
