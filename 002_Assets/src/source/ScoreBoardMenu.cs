/*
 * Shows the in-match score board. On enable it fades in three panels, orders the two sides as home
 * and away, writes the score and the goal scorer lists, and decides whether each scorer list must
 * scroll. Scorer labels are pooled per side: existing labels are hidden, then reused by index or
 * cloned from the first one when more are needed. Update scrolls any list whose content is taller
 * than its clipped panel and wraps it around. The header text comes from a per-period localization
 * key, and FadeOutAndDisable fades all three panels out before deactivating the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class ScoreBoardMenu : MonoBehaviour
{
    /// <summary>
    /// Pairs a match period with the localization key shown in the header; SetHeaderLabel uses the
    /// first entry that matches.
    /// </summary>
    [Serializable]
    public class PeriodKeyMapping
    {
        public GameManager.EPeriod period;
        public string key = string.Empty;
    }

    public UILabel m_headerLabel;
    public UILabel m_scoreLabel;
    public UILabel m_homeTeamLabel;
    public UILabel m_awayTeamLabel;

    public UISprite m_backgroundSprite;

    public UIPanel m_homeGoalShooterPanel;
    public UIGrid m_homeGoalShooterGrid;
    /// <summary>
    /// Needs at least one label set in the inspector; its first entry is the template cloned for
    /// extra scorers.
    /// </summary>
    public List<UILabel> m_homeGoalShooterLabels;
    public GameObject m_tacticsButton;

    public TextScroll m_scoreTextScroll;

    public List<PeriodKeyMapping> m_periodKeyMapping;

    /// <summary>
    /// Set in OnEnable when the home scorer grid is taller than its panel; Update scrolls only
    /// while this is true.
    /// </summary>
    private bool m_scrollHomeShooters = false;

    public UIPanel m_awayGoalShooterPanel;
    public UIGrid m_awayGoalShooterGrid;
    public List<UILabel> m_awayGoalShooterLabels;
    private bool m_scrollAwayShooters = false;

    private UIPanel m_panel;

    public float m_fadeInSpeed = 1.0f;
    public float m_fadeOutSpeed = 2.0f;

    public float m_scrollSpeed = 22.0f;
    /// <summary>
    /// Overwritten in OnEnable; the 128 start values matter only before the first enable.
    /// </summary>
    private float m_homeScrollPanelHeight = 128f;
    private float m_homeGridHeight = 128f;

    private float m_awayScrollPanelHeight = 128f;
    private float m_awayGridHeight = 128f;

    private void Awake()
    {
        m_panel = GetComponent<UIPanel>();
    }

    private void OnEnable()
    {
        PanelTools.Fade(m_panel, 0, 1, m_fadeInSpeed);
        PanelTools.Fade(m_awayGoalShooterPanel, 0, 1, m_fadeInSpeed);
        PanelTools.Fade(m_homeGoalShooterPanel, 0, 1, m_fadeInSpeed);

        // Reset so scrolling from a previous enable stops unless the new content needs it again.
        m_scrollHomeShooters = false;
        m_scrollAwayShooters = false;

        GameStatistics homeStats;
        GameStatistics awayStats;
        Team homeTeam;
        Team awayTeam;

        // The player's side goes on the left only when it is the home team; otherwise teams and
        // statistics are swapped together.
        if (TeamManager.Instance.PlayerControlledTeam == TeamManager.Instance.HomeTeam)
        {
            homeTeam = TeamManager.Instance.PlayerControlledTeam;
            awayTeam = TeamManager.Instance.OpponentControlledTeam;
            homeStats = GameManager.Instance.PlayerControlledTeamStatistics;
            awayStats = GameManager.Instance.OpponentControlledTeamStatistics;
        }
        else
        {
            awayTeam = TeamManager.Instance.PlayerControlledTeam;
            homeTeam = TeamManager.Instance.OpponentControlledTeam;
            awayStats = GameManager.Instance.PlayerControlledTeamStatistics;
            homeStats = GameManager.Instance.OpponentControlledTeamStatistics;
        }

        m_homeTeamLabel.text = homeTeam.TeamName;
        m_awayTeamLabel.text = awayTeam.TeamName;

        if (homeStats.PenaltyGoals > 0 || awayStats.PenaltyGoals > 0)
        {
            // Example: 1-1 with a 4-3 shoot-out gives "1-1 (AET)   4-3 (P)". This longer text
            // turns on the TextScroll, which stays off for a plain score.
            m_scoreLabel.text = homeStats.Goals + "-" + awayStats.Goals + " (AET)   " + homeStats.PenaltyGoals + "-" + awayStats.PenaltyGoals + " (P)";
            m_scoreTextScroll.enabled = true;
        }
        else
        {
            m_scoreTextScroll.enabled = false;
            m_scoreLabel.text = homeStats.Goals + "-" + awayStats.Goals;
        }

        // With an empty list there is no template, so no scorers are shown for that side.
        if (m_homeGoalShooterLabels.Count > 0)
        {
            DisableUILabels(m_homeGoalShooterLabels);

            for (int i = 0; i < homeStats.GoalShooters.Count; i++)
            {
                GameStatisticGoalShooter goalShooter = homeStats.GoalShooters[i];

                UILabel label = GetAvailableLabelOrCreateNew(m_homeGoalShooterLabels, i, m_homeGoalShooterGrid.gameObject);

                if (label != null)
                {
                    // Home rows read name then goal time; away rows below read time then name.
                    label.text = goalShooter.m_name + " " + goalShooter.m_goalTime.ToString();
                }
            }

            m_homeGoalShooterGrid.Reposition();
        }

        if (m_awayGoalShooterLabels.Count > 0)
        {
            DisableUILabels(m_awayGoalShooterLabels);

            for (int i = 0; i < awayStats.GoalShooters.Count; i++)
            {
                GameStatisticGoalShooter goalShooter = awayStats.GoalShooters[i];

                UILabel label = GetAvailableLabelOrCreateNew(m_awayGoalShooterLabels, i, m_awayGoalShooterGrid.gameObject);

                if (label != null)
                {
                    label.text = goalShooter.m_goalTime.ToString() + " " + goalShooter.m_name;
                }
            }

            m_awayGoalShooterGrid.Reposition();
        }

        // finalClipRegion.w is the visible height of each clipped scorer panel.
        m_homeScrollPanelHeight = m_homeGoalShooterPanel.finalClipRegion.w;
        m_awayScrollPanelHeight = m_awayGoalShooterPanel.finalClipRegion.w;

        // Counts every child of the grid, including labels left inactive from earlier enables,
        // plus one extra row. Example: 3 children with cellHeight 20 gives 80, which scrolls in a
        // panel 60 high but not in one 128 high.
        m_awayGridHeight = (m_awayGoalShooterGrid.transform.childCount + 1) * m_awayGoalShooterGrid.cellHeight;
        m_homeGridHeight = (m_homeGoalShooterGrid.transform.childCount + 1) * m_homeGoalShooterGrid.cellHeight;

        if (m_awayGridHeight > m_awayScrollPanelHeight)
        {
            m_scrollAwayShooters = true;
        }

        if (m_homeGridHeight > m_homeScrollPanelHeight)
        {
            m_scrollHomeShooters = true;
        }

        // Tactics cannot be opened once the match has reached its End period.
        m_tacticsButton.SetActive(!(GameManager.Instance.CurrentPeriod == GameManager.EPeriod.End));

        SetHeaderLabel();
    }

    private void OnDisable()
    {
    }

    private void SetHeaderLabel()
    {
        GameManager.EPeriod period = GameManager.Instance.CurrentPeriod;

        // Takes the first entry for this period; if none exists, an error is logged and the
        // previous header text stays.
        PeriodKeyMapping keyMapping = m_periodKeyMapping.Find(k => k.period == period);

        if (keyMapping == null)
        {
            Debug.LogError("No mapping found for: " + period);
        }
        else
        {
            m_headerLabel.text = LanguageManager.Instance.GetTextValue(keyMapping.key);
        }
    }

    private void Update()
    {
        if (m_scrollHomeShooters)
        {
            // Moves the grid up by m_scrollSpeed units per second. Once y reaches the grid height
            // it jumps to minus that height, so with height 80 and speed 22 one full cycle of 160
            // units takes about 7.3 seconds.
            float newY = m_homeGoalShooterGrid.transform.localPosition.y + m_scrollSpeed * Time.deltaTime;

            // reset
            if (newY >= m_homeGridHeight)
            {
                newY = -m_homeGridHeight;
            }

            m_homeGoalShooterGrid.transform.localPosition = new Vector3(m_homeGoalShooterGrid.transform.localPosition.x, newY, m_homeGoalShooterGrid.transform.localPosition.z);
        }

        if (m_scrollAwayShooters)
        {
            float newY = m_awayGoalShooterGrid.transform.localPosition.y + m_scrollSpeed * Time.deltaTime;

            // reset
            if (newY >= m_awayGridHeight)
            {
                newY = -m_awayGridHeight;
            }

            m_awayGoalShooterGrid.transform.localPosition = new Vector3(m_awayGoalShooterGrid.transform.localPosition.x, newY, m_awayGoalShooterGrid.transform.localPosition.z);
        }
    }

    public void FadeOutAndDisable()
    {
        // Only an active object can start the coroutine, so a board that is already hidden is
        // ignored.
        if (gameObject.activeSelf)
        {
            PanelTools.Fade(m_panel, 1, 0, m_fadeOutSpeed);
            PanelTools.Fade(m_awayGoalShooterPanel, 1, 0, m_fadeOutSpeed);
            PanelTools.Fade(m_homeGoalShooterPanel, 1, 0, m_fadeOutSpeed);
            StartCoroutine(FadeOutRoutine());
        }
    }

    private IEnumerator FadeOutRoutine()
    {
        yield return new WaitForSeconds(m_fadeOutSpeed);
        gameObject.SetActive(false);
    }

    private void DisableUILabels(List<UILabel> list)
    {
        foreach (UILabel label in list)
        {
            if (label.gameObject.activeSelf)
            {
                label.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Returns null for an empty list. Callers pass indices in rising order from 0, so an index
    /// past the end equals Count, and the clone appended here lands at that index. A clone is
    /// copied from the first label as a child of creationParent, made pixel perfect, then scaled to
    /// half size. Every label returned is activated.
    /// </summary>
    private UILabel GetAvailableLabelOrCreateNew(List<UILabel> labelList, int currentIndex, GameObject creationParent)
    {
        UILabel label = null;

        if (labelList.Count == 0)
        {
            return label;
        }

        if (currentIndex > labelList.Count - 1)
        {
            // duplicate the first element and add it to the list
            GameObject childGO = NGUITools.AddChild(creationParent, labelList[0].gameObject);
            label = childGO.GetComponent<UILabel>();
            label.MakePixelPerfect();
            label.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

            labelList.Add(label);
        }
        else
        {
            label = labelList[currentIndex];
        }

        label.gameObject.SetActive(true);

        return label;
    }
}
