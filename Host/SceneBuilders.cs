// The scenes, built in code: each builder creates the objects that scene holds for the game's code to run.
using UnityEngine;

namespace Host
{
    public static partial class SceneBuilders
    {
        // Menus_XPlatform: the menu camera and the persistent services.
        public static void BuildMenus()
        {
            CreateCamera("Main Camera");
            CreateDatabaseManager();
        }

        // The DatabaseManager with its three databases (SceneBuilders.Database.cs).
        static partial void CreateDatabaseManager();

        // Game_XPlatform: the match camera and the match objects.
        public static void BuildGame()
        {
            CreateCamera("Main Camera");
        }

        public static Camera CreateCamera(string name)
        {
            GameObject go = new GameObject(name);
            go.tag = "MainCamera";
            go.transform.position = new Vector3(0f, 0f, -10f);
            return go.AddComponent<Camera>();
        }
    }
}
