// The menu scene's DatabaseManager: its three SimpleSQLManagers read the SQL under Resources/Database.
using SimpleSQL;
using UnityEngine;

namespace Host
{
    public static partial class SceneBuilders
    {
        static partial void CreateDatabaseManager()
        {
            // Kept across scenes: built by the first scene that holds it.
            if (DatabaseManager.HasInstance)
            {
                return;
            }
            GameObject go = new GameObject("DatabaseManager");
            DatabaseManager manager = go.AddComponent<DatabaseManager>();
            manager.m_staticDatabase = CreateDatabase(go, "StaticDatabase", true);
            manager.m_dynamicDatabase = CreateDatabase(go, "DynamicDatabase", false);
            manager.m_lifetimeDatabase = CreateDatabase(go, "LifetimeDatabase", false);
            // These queries run as soon as the three databases are set, so a database that fails
            // to open shows at start.
            Debug.Log("Databases open: " + manager.GetAllTeams().Count + " teams, " + manager.GetAllCountries().Count + " countries.");
        }

        // The static data is built anew from its SQL at each start; the save data is kept.
        private static SimpleSQLManager CreateDatabase(GameObject parent, string name, bool overwriteIfExists)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = parent.transform;
            SimpleSQLManager database = go.AddComponent<SimpleSQLManager>();
            // The object's name is also the resource's name, for example
            // Resources/Database/StaticDatabase.
            database.databaseFile = Resources.Load<TextAsset>("Database/" + name);
            database.overwriteIfExists = overwriteIfExists;
            return database;
        }
    }
}
