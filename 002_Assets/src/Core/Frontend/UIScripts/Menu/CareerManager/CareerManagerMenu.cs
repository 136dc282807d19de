/*
 * Career manager screen that, before each show, sets up its statistics panel and tab menu and logs
 * the visit. Pressing Escape returns to the career menu, but only while no menu change is pending.
 */
using UnityEngine;
using Core.Career;

public class CareerManagerMenu : Menu
{
    public UIStatistics m_statistics;
    public UITabMenuBase m_tabMenu;
    public UICompetitionSpinSelect competitionSpinSelect;

    public void StartAtCompetition(int competitionId)
    {
        competitionSpinSelect.StartAtCompetition(competitionId);
    }

    protected override void OnPreShow()
    {
        base.OnPreShow();
        m_statistics.Setup();
        m_tabMenu.Initialize();
        CareerMenuAnalytics.RegisterScreenVisited("MANAGER"); 
    }

    private void Update()
    {
        if (MenuHandler.Instance.NextMenu == null && Input.GetKeyDown(KeyCode.Escape))
            OnBackClick();
    }

    private void OnBackClick()
    {
        MenuHandler.Instance.GotoCareerMenu();
    }
}
