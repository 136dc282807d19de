/*
 * Squad menu whose back action returns to the career menu.
 */
using UnityEngine;

public class CareerSquadMenu : Menu
{
    private void OnBackClick()
    {
        MenuHandler.Instance.GotoCareerMenu();
    }
}
