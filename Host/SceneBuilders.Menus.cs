// The menu scene's MenuHandler with its main menu, the menu it starts at; each menu shown is logged.
using UnityEngine;

namespace Host
{
    public static partial class SceneBuilders
    {
        static partial void CreateMenus()
        {
            GameObject go = new GameObject("MenuHandler");
            MenuHandler handler = go.AddComponent<MenuHandler>();
            MainMenu mainMenu = AddChild(go, "MainMenu").AddComponent<MainMenu>();
            // Menu walks both lists without null checks.
            mainMenu.m_components = new MenuComponent[0];
            mainMenu.m_extraHideComponents = new MenuComponent[0];
            handler.m_mainMenu = mainMenu;
            handler.m_startAtMenu = mainMenu;
            handler.m_careerShopMenu = CreateCareerShopMenu(go);
            handler.m_careerManagerMenu = CreateCareerManagerMenu(go);
            handler.m_careerSquadMenu = CreateCareerSquadMenu(go);
            MenuHandler.OnMenuChange -= LogMenuShown;
            MenuHandler.OnMenuChange += LogMenuShown;
        }

        private static void LogMenuShown(Menu menu)
        {
            Debug.Log("Menu shown: " + menu.name);
        }
    }
}
