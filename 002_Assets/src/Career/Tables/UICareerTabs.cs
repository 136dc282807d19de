/*
 * Switches the career screen between a league table panel and a fixtures panel when a tab button
 * is clicked. Click handlers are attached while the menu is enabled and removed when it is
 * disabled. Each time the menu is about to show, it opens on the league table. A switch marks
 * every button active or inactive, hides the current panel, and shows the new panel only once that
 * hide has finished.
 */
using UnityEngine;
using System.Collections.Generic;

public class UICareerTabMenu : MenuComponent
{
    public List<UICareerTabButton> m_tabButtons = new List<UICareerTabButton>();

    // EDITOR
    public UILeagueTable m_leagueTable;
    public UILeagueFixtures m_fixtures;

    // PRIVATE
    private MenuComponent m_activeComponent;
    /// <summary>
    /// OnButtonClick compares the clicked tab with this value, so clicking the tab that is already
    /// active does nothing.
    /// </summary>
    private UICareerTabButton.ECareerTabButtonType m_activeButtonType = UICareerTabButton.ECareerTabButtonType.Fixtures;

    // EVENTS
    void OnEnable()
    {
        foreach (var tab in m_tabButtons)
        {
            UIEventListener.Get(tab.gameObject).onClick += OnButtonClick;
        }
    }

    void OnDisable()
    {
        foreach (var tab in m_tabButtons)
        {
            UIEventListener.Get(tab.gameObject).onClick -= OnButtonClick;
        }
    }

    protected override void OnPreShow()
    {
        base.OnPreShow();

        // Fixtures are hidden at once so that only the league table is visible when the menu
        // opens.
        m_fixtures.HideInstant();
        ActivateTabType(UICareerTabButton.ECareerTabButtonType.LeagueTable);
    }

    // TAB FUNCTIONS
    private void ActivateTabType(UICareerTabButton.ECareerTabButtonType buttonType)
    {
        foreach (var button in m_tabButtons)
        {
            if (button.m_buttonType == buttonType)
            {
                button.SetActive();
            }
            else
            {
                button.SetInactive();
            }
        }
        m_activeButtonType = buttonType;

        // The first switch has no panel to hide. Later switches show the new panel from the hide
        // callback, so the two panels are never visible together.
        if (m_activeComponent == null)
        {
            ShowTab(buttonType);
        }
        else
        {
            m_activeComponent.HideInstant(() =>
            {
                ShowTab(buttonType);
            });
        }
    }

    private void ShowTab(UICareerTabButton.ECareerTabButtonType buttonType)
    {
        if (buttonType == UICareerTabButton.ECareerTabButtonType.LeagueTable)
        {
            // Each panel's first child is turned on for the chosen tab and off for the other one.
            m_leagueTable.transform.GetChild(0).gameObject.SetActive(true);
            m_leagueTable.ShowInstant();
            m_fixtures.transform.GetChild(0).gameObject.SetActive(false);
            m_activeComponent = m_leagueTable;
        }
        else if (buttonType == UICareerTabButton.ECareerTabButtonType.Fixtures)
        {
            m_fixtures.transform.GetChild(0).gameObject.SetActive(true);
            m_fixtures.ShowInstant();
            m_leagueTable.transform.GetChild(0).gameObject.SetActive(false);
            m_activeComponent = m_fixtures;
        }
    }

    private void OnButtonClick(GameObject clickedButton)
    {
        UICareerTabButton tabButton = clickedButton.GetComponent<UICareerTabButton>();
        if (tabButton == null)
        {
            Debug.LogError("Invalid Tab button clicked!");
            return;
        }

        // Clicks are ignored while the current panel is animating, so hide and show chains cannot
        // overlap.
        if (m_activeComponent != null && m_activeComponent.IsAnimating)
        {
            return;
        }

        if (tabButton.m_buttonType != m_activeButtonType)
        {
            ActivateTabType(tabButton.m_buttonType);
        }
    }
}
