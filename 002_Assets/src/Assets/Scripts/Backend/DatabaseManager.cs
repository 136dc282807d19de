/*
 * Wraps three SimpleSQL databases behind one scene-persistent singleton: a static database of game
 * data that is only read, a dynamic working database holding the current career, and a lifetime
 * database listing save slots in its GameSaveInfo table. Save slots are files in
 * Application.persistentDataPath that are copied into or out of the dynamic database's working
 * file, and the lifetime table marks which slot was loaded last. Callers reach everything through
 * Instance: Awake registers the singleton, Start initializes the static and dynamic databases, and
 * Destroy closes them again. Most members build one SQL query each, choosing the static or dynamic
 * database by where the table lives. CreateInitialCareerData drops and recreates the career tables
 * inside one transaction.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using SimpleSQL;
using System;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Expects m_staticDatabase, m_dynamicDatabase and m_lifetimeDatabase to be assigned from outside,
/// since nothing here creates them; Start calls Initialize only on the static and dynamic managers,
/// while the lifetime manager is used without an Initialize call in this class.
/// </summary>
public class DatabaseManager : MonoBehaviour
{
    /// <summary>
    /// The backend database, used only as a data provider.
    /// </summary>
    public SimpleSQLManager m_staticDatabase;

    /// <summary>
    /// The dynamic data loaded depending on save game.
    /// </summary>
    public SimpleSQLManager m_dynamicDatabase;

    /// <summary>
    /// The database holder for all saved game instances.
    /// </summary>
    public SimpleSQLManager m_lifetimeDatabase;

    /// <summary>
    /// Set by Awake and cleared by Destroy; every static accessor reads this one field, so there is
    /// one active manager at a time.
    /// </summary>
    private static DatabaseManager s_instance = null;
    /// <summary>
    /// Throws a UnityException instead of returning null, so code that can run before Awake or
    /// after Destroy should test HasInstance first.
    /// </summary>
    public static DatabaseManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                throw new UnityException("DatabaseManager: Missing instance!");
            }
            return s_instance;
        }
    }
    /// <summary>
    /// Lets callers probe for the singleton without triggering the exception that Instance throws
    /// when it is unset.
    /// </summary>
    public static bool HasInstance
    {
        get
        {
            return s_instance != null;
        }
    }
    /// <summary>
    /// Destroys this instance.
    /// For memory purposes should only be called when starting a new game or continuing a game.
    /// </summary>
	public static void Destroy()
    {
        // Closes the static and dynamic connections before the GameObject goes; Close leaves the
        // lifetime database open.
        if (s_instance != null)
        {
            s_instance.Close();
            // With one GameObject argument this resolves to UnityEngine.Object.Destroy rather than
            // to this parameterless static method, so it removes the GameObject and does not
            // recurse.
            Destroy(s_instance.gameObject);
        }
        // Cleared even when it was already null, so a later Awake can register a fresh instance
        // without hitting the duplicate check.
        s_instance = null;
    }
	private void Awake()
	{
        // A second Awake throws instead of replacing the first manager; because of
        // DontDestroyOnLoad, loading a scene that contains another DatabaseManager therefore
        // raises this exception.
        if (s_instance != null)
        {
            throw new UnityException("DatabaseManager: Only one instance allowed!");
        }
        s_instance = this;
        // Keeps the GameObject, and with it the open database connections, alive across scene
        // loads.
        DontDestroyOnLoad(gameObject);
    }
	private void Start()
	{
        // The static and dynamic databases are initialized here; SelectGameSaveDB initializes the
        // dynamic one again after copying a save slot over its working file.
        m_staticDatabase.Initialize(true);

        m_dynamicDatabase.Initialize(true);
	}
    /// <summary>
    /// Perform safety checks on the dynamic data.  Used to upgrade database in the event of version changes.
    /// </summary>
    public void SafetyCheck()
    {
        // Check user player data
        SimpleDataTable table = m_dynamicDatabase.QueryGeneric("PRAGMA table_info(" + typeof(PlayerDynamicSaveData).Name + ")");
        bool found = false;
        foreach (SimpleDataRow row in table.rows)
        {
            // Comparison ignores case, in line with SQLite treating column identifiers
            // case-insensitively.
            if (String.Compare(row[1].ToString(), "injuryLength", true) == 0)
            {
                found = true;
                break;
            }
        }
        // When injuryLength is absent the table is dropped and recreated from the current
        // PlayerDynamicSaveData mapping, so every stored row in it is discarded rather than
        // migrated.
        if (!found)
        {
            m_dynamicDatabase.Execute(DropIfExists(typeof(PlayerDynamicSaveData).Name));
            m_dynamicDatabase.CreateTable<PlayerDynamicSaveData>();
        }
        // IncidentData is upgraded in place instead: each missing column is added with ALTER
        // TABLE, which keeps existing rows and leaves the new column NULL in them.
        SimpleDataTable table2 = m_dynamicDatabase.QueryGeneric("PRAGMA table_info(" + typeof(IncidentData).Name + ")");
        // Each name here needs a matching branch below; a name without one would be detected as
        // missing but never added.
        List<string> vars = new List<string> { "headerTranslationKey", "descTranslationKey", "relevateCompetitionId" };
        // Columns are checked one at a time, so a save lacking two of them gets two separate ALTER
        // TABLE statements.
        foreach (string column in vars)
        {
            bool found2 = false;
            foreach (SimpleDataRow row in table2.rows)
            {
                if (String.Compare(row[1].ToString(), column, true) == 0)
                {
                    found2 = true;
                    break;
                }
            }
            if (!found2)
            {
                if (String.Compare(column, "headerTranslationKey", true) == 0)
                {
                    // SQLite does not enforce the VARCHAR length, so the 16 only sets the column's
                    // declared type.
                    m_dynamicDatabase.Execute("ALTER TABLE IncidentData ADD headerTranslationKey VARCHAR(16);");
                }
                else if (String.Compare(column, "descTranslationKey", true) == 0)
                {
                    m_dynamicDatabase.Execute("ALTER TABLE IncidentData ADD descTranslationKey VARCHAR(16);");
                }
                else if (String.Compare(column, "relevateCompetitionId", true) == 0)
                {
                    m_dynamicDatabase.Execute("ALTER TABLE IncidentData ADD relevateCompetitionId INT(10);");
                }
            }
        }
    }
    #region GameSave
    /// <summary>
    /// Builds the slot file name from the save id, for example id 7 gives "gamesave_7.bytes" and
    /// its backup "gamesave_7_b.bytes"; both are resolved against persistentDataPath by the
    /// callers.
    /// </summary>
    private string GetGameSaveFilename(GameSaveInfo info, bool isBackup = false)
    {
        return string.Format("gamesave_{0}{1}.bytes", info.id, isBackup ? "_b" : string.Empty);
    }
    /// <summary>
    /// Removes the game save DB for the given save file.
    /// </summary>
    /// <param name="info">Info.</param>
    public void RemoveGameSaveDB(GameSaveInfo info)
    {
        // Deletes only the primary slot file; the "_b" backup file written through
        // BackupCurrentSave is not touched here.
        string destPath = Path.Combine(Application.persistentDataPath, GetGameSaveFilename(info));
        if (File.Exists(destPath))
        {
            File.Delete(destPath);
        }
    }
    /// <summary>
    /// Saves the the current game save database and gives it the id of the game save.
    /// </summary>
    /// <param name="info">Info.</param>
    public void SaveGameSaveDB(GameSaveInfo info, bool isBackup = false)
    {
        // Works out the dynamic database's working file: the trimmed workingName when
        // changeWorkingName is set, otherwise the database asset's name plus ".bytes";
        // SelectGameSaveDB builds the same path and both must stay in step.
        string curDBFilename = Path.Combine(Application.persistentDataPath, m_dynamicDatabase.changeWorkingName ? m_dynamicDatabase.workingName.Trim() : m_dynamicDatabase.databaseFile.name + ".bytes");
        
        // Without a working file nothing is copied and no error is raised, so the slot keeps its
        // previous contents.
        if (File.Exists(curDBFilename))
        {
            string destFilename = GetGameSaveFilename(info, isBackup);
            string destPath = Path.Combine(Application.persistentDataPath, destFilename);
            // Overwrite is enabled, so saving into an existing slot replaces the older file.
            File.Copy(curDBFilename, destPath, true);
        }
    }
    /// <summary>
    /// Brackets a risky change to the current save: the PlayerPrefs flag "gamesave_{id}" is set and
    /// a backup copy taken, and GameModificationEnd removes the flag; a flag still present later
    /// means the end call was not reached.
    /// </summary>
    public void GameModificationStart()
    {
        GameSaveInfo info = GetLastLoadedGameSave();
        // With no save marked as last loaded there is nothing to flag or back up, so the call does
        // nothing.
        if (info == null)
        {
            return;
        }
        // The flag is written before the backup copy is made.
        PlayerPrefs.SetInt(string.Format("gamesave_{0}", info.id), 1);
        BackupCurrentSave(info);
    }
    public void GameModificationEnd()
    {
        GameSaveInfo info = GetLastLoadedGameSave();
        if (info == null)
        {
            return;
        }
        // Deleting the key is what makes HasModificationedEnded report true again for this save.
        PlayerPrefs.DeleteKey(string.Format("gamesave_{0}", info.id));
    }
    /// <summary>
    /// Tests only for the absence of the key, so it also returns true for a save that never had a
    /// modification started.
    /// </summary>
    public bool HasModificationedEnded( GameSaveInfo info )
    {
        return !PlayerPrefs.HasKey(string.Format("gamesave_{0}", info.id));
    }
    /// <summary>
    /// Backups the current save.
    /// </summary>
    /// <param name="info">Info.</param>
    private void BackupCurrentSave(GameSaveInfo info)
    {
        // The backup copies the working file as it stands at this moment, so it captures the state
        // from before the modification.
        SaveGameSaveDB(info, true);
    }

    /// <summary>
    /// Loads the current save and copies it to the latest save db.
    /// </summary>
    /// <returns><c>true</c>, if backup save was loaded, <c>false</c> otherwise.</returns>
    public bool LoadBackupSave()
    {
        // info is used directly to build the path, so a last-loaded record must exist before this
        // is called.
        GameSaveInfo info = GetLastLoadedGameSave();
        string srcPath = Path.Combine(Application.persistentDataPath, GetGameSaveFilename(info, true));
        // Returns false when no backup was ever written for this save, leaving the working
        // database untouched.
        if (!File.Exists(srcPath))
        {
            return false;
        }
        // Copying the backup over the working file also re-initializes the dynamic database, marks
        // the save as last loaded and runs SafetyCheck; the backup file itself stays in place.
        SelectGameSaveDB(info, true);
        return true;
    }

    /// <summary>
    /// Selects the game save db by copying the given save slot into the stored save db to be used by the game.
    /// </summary>
    /// <param name="info">Info.</param>
    public void SelectGameSaveDB(GameSaveInfo info, bool isBackup = false)
    {
        // When the slot file does not exist, for example for a save not yet written, the working
        // file is left as it is and still initialized below.
        string srcPath = Path.Combine(Application.persistentDataPath, GetGameSaveFilename(info, isBackup));
        if (File.Exists(srcPath))
        {
            string curDBFilename = Path.Combine(Application.persistentDataPath, m_dynamicDatabase.changeWorkingName ? m_dynamicDatabase.workingName.Trim() : m_dynamicDatabase.databaseFile.name + ".bytes");
            // Overwrites the working file with the slot's contents.
            File.Copy(srcPath, curDBFilename, true);
        }

        // Runs after the copy so the dynamic database is set up again over the replaced file.
        m_dynamicDatabase.Initialize(true);

        // Records the choice in the lifetime database before SafetyCheck touches the dynamic
        // schema.
        MarkGameSaveAsLastLoaded(info);

        // Runs on every selection, so older slots get their schema upgraded when they are opened.
        SafetyCheck();
    }
    /// <summary>
    /// Switchs the game save db from the active database to the given one.
    /// </summary>
    /// <param name="info">Info.</param>
    public void SwitchGameSaveDB(GameSaveInfo from, GameSaveInfo to)
    {
        // The dynamic connection is closed before its working file is copied out, and
        // SelectGameSaveDB initializes it again afterwards.
        m_dynamicDatabase.Close();

        // from is null when no save was active, in which case nothing is written back before
        // switching.
        if (from != null)
        {
            SaveGameSaveDB(from);
        }
        SelectGameSaveDB(to);
    }

    /// <summary>
    /// Adds the game save.
    /// </summary>
    /// <param name="info">Info.</param>
    public void AddGameSave(GameSaveInfo info)
    {
        // Adds the slot record only; the slot's file appears once SaveGameSaveDB copies the
        // working database into it.
        m_lifetimeDatabase.Insert(info);
    }

    public GameSaveInfo GetLastLoadedGameSave()
    {
        bool found;
        // MarkGameSaveAsLastLoaded clears the flag on every row before setting one, so at most one
        // row is expected to match; the first match is returned.
        return m_lifetimeDatabase.QueryFirstRecord<GameSaveInfo>(out found, "SELECT * FROM GameSaveInfo WHERE lastLoaded = 1");
    }
    public void MarkGameSaveAsLastLoaded(GameSaveInfo info)
    {
        // Clears lastLoaded on all rows first, then sets it on this record and writes it back
        // through UpdateGameSave.
        m_lifetimeDatabase.QueryGeneric("UPDATE GameSaveInfo SET lastLoaded = 0");
        info.lastLoaded = true;
        UpdateGameSave(info);
    }

    /// <summary>
    /// Removes the game save file as well as the game save DB.
    /// </summary>
    /// <param name="info">Info.</param>
    public void RemoveGameSave(GameSaveInfo info)
    {
        // The slot file is deleted before the lifetime row, so a failing Delete still leaves the
        // file removed.
        RemoveGameSaveDB(info);
        m_lifetimeDatabase.Delete(info);
    }

    /// <summary>
    /// Updates the game save file.
    /// </summary>
    /// <param name="info">Info.</param>
    public void UpdateGameSave(GameSaveInfo info)
    {
        m_lifetimeDatabase.UpdateTable(info);
    }

    /// <summary>
    /// Gets the all the game saves.
    /// </summary>
    /// <returns>The game saves.</returns>
    public List<GameSaveInfo> GetGameSaves()
    {
        // A failing query is taken to mean the GameSaveInfo table does not exist yet, so the table
        // is created; that path still returns null rather than an empty list, so callers must
        // handle null.
        try
        {
            return m_lifetimeDatabase.Query<GameSaveInfo>("SELECT * FROM GameSaveInfo");
        }
        catch (Exception e1)
        {
            try
            {
                m_lifetimeDatabase.CreateTable<GameSaveInfo>();
            }
            catch (Exception e2)
            {
                // Both exceptions are logged only when creating the table fails as well.
                Debug.LogError("Failed to get game saves! First error: " + e1.ToString());
                Debug.LogError("Second error: " + e2.ToString());
            }
        }
        return null;
    }
    #endregion // GameSave

    #region Static
    /// <summary>
    /// Reflects only the dynamic database, the one BeginTransaction and EndTransaction work on.
    /// </summary>
    public bool IsInTransaction
    {
        get
        {
            return m_dynamicDatabase.IsInTransaction;
        }
    }

    /// <summary>
    /// Private, and called from Destroy; the lifetime database is not closed here.
    /// </summary>
    private void Close()
    {
        m_staticDatabase.Close();
        m_dynamicDatabase.Close();
    }

    /// <summary>
    /// These wrappers all act on the dynamic database, with the table chosen from the object's
    /// runtime type by the SimpleSQL mapping.
    /// </summary>
    public void InsertObject(System.Object dbObject)
    {
        m_dynamicDatabase.Insert(dbObject);
    }

    public void DeleteObject(System.Object dbObject)
    {
        m_dynamicDatabase.Delete(dbObject);
    }
    /// <summary>
    /// Issues one delete per object; unless the caller opened a transaction, each runs as its own
    /// statement.
    /// </summary>
    public void DeleteObjects(IEnumerable dbObjects)
    {
        foreach (System.Object dbObject in dbObjects)
        {
                DeleteObject(dbObject);
        }
    }

    /// <summary>
    /// Removes every row but keeps the table and its schema.
    /// </summary>
    public void DeleteAllObjects(string tableName)
    {
        m_dynamicDatabase.Execute("DELETE FROM " + tableName);
    }
    /// <summary>
    /// Uses the type's name as the table name, the same convention DropIfExists(typeof(X).Name)
    /// relies on elsewhere.
    /// </summary>
    public void DeleteAllObjects(Type objectType)
    {
        this.DeleteAllObjects(objectType.Name);
    }

    public void InsertObjects(IEnumerable dbObjects)
    {
        m_dynamicDatabase.InsertAll(dbObjects);
    }
    
    /// <summary>
    /// Passing "OR REPLACE" turns the insert into INSERT OR REPLACE, so a row with the same primary
    /// key is replaced; SavePlayerPlayers relies on this for dynamic save data.
    /// </summary>
    public void InsertOrReplace(System.Object dbObject)
    {
        m_dynamicDatabase.Insert(dbObject, "OR REPLACE");
    }
    public void UpdateObject(System.Object dbObject)
    {
        m_dynamicDatabase.UpdateTable(dbObject);
    }
    /// <summary>
    /// Updates one row per object, with no transaction of its own.
    /// </summary>
    public void UpdateObjects(IEnumerable dbObjects)
    {
        foreach (System.Object dbObject in dbObjects)
        {
            m_dynamicDatabase.UpdateTable(dbObject);
        }
    }

    #region Countries
    public List<CountryData> GetAllCountries()
    {
        // Sorted by name in SQL, so callers receive countries alphabetically.
        return m_staticDatabase.Query<CountryData>("SELECT * FROM CountryData ORDER BY name");
    }
    public CountryData GetCountry(int countryId)
    {
        bool found = false; 
        // The found ? result : null pattern used throughout returns null whenever no row matched,
        // rather than whatever object QueryFirstRecord hands back.
        CountryData result = m_staticDatabase.QueryFirstRecord<CountryData>(out found, "SELECT * FROM CountryData WHERE id = " + countryId);
        return found ? result : null;
    }
    public List<CompetitionData> GetAllLeaguesOfCountry(int countryId, bool includeShared = false)
    {
        // With includeShared the filter also admits rows with countryId 0, giving "WHERE
        // (countryId = ? OR countryId=0) AND competitionTypeId = ? AND competitionLevelId = ?";
        // the three arguments bind in that order as country, League and National.
        string query = "SELECT * FROM CompetitionData " + (includeShared ? "WHERE (countryId = ? OR countryId=0) " : "WHERE countryId = ? ")
            + "AND competitionTypeId = ? AND competitionLevelId = ? ";
        return m_staticDatabase.Query<CompetitionData>(query,
            countryId, CompetitionDefines.ECompetitionType.League, CompetitionDefines.ECompetitionLevel.National);
    }
    /// <summary>
    /// Gets the amount of money provided for winning the given competition.
    /// </summary>
    /// <returns>The cup win amount.</returns>
    /// <param name="competitionId">Competition identifier.</param>
    public int GetCupWinAmount(int competitionId)
    {
        // Looks up the bonus by bound parameter; a missing row or empty result logs a warning and
        // yields 0 rather than throwing.
        SimpleDataTable table = m_staticDatabase.QueryGeneric("SELECT bonus FROM CupWinBonus WHERE competitionId=?", competitionId);
        if (table == null || table.rows.Count == 0)
        {
            Debug.LogWarning("No cup win amount set for competition: " + competitionId);
            return 0;
        }
        // Convert.ToInt32 accepts whichever numeric type the driver boxed for the first field of
        // the first row.
        return Convert.ToInt32(table.rows[0].fields[0]);
    }
    public DivisionCurrencyEarnings GetDivisionCurrencyEarnings(int currencyEarningsId)
    {
        bool found = false;
        DivisionCurrencyEarnings result = m_staticDatabase.QueryFirstRecord<DivisionCurrencyEarnings>(out found, "SELECT * FROM DivisionCurrencyEarnings WHERE id = " + currencyEarningsId);
        return found ? result : null;
    }
    public DivisionExperienceEarnings GetDivisionExperienceEarnings(int experienceEarningsId)
    {
        bool found = false;
        DivisionExperienceEarnings result = m_staticDatabase.QueryFirstRecord<DivisionExperienceEarnings>(out found, "SELECT * FROM DivisionExperienceEarnings WHERE id = " + experienceEarningsId);
        return found ? result : null;
    }
    public DivisionEnergyUsage GetDivisionEnergyUsage(int energyUsageId)
    {
        bool found = false;
        DivisionEnergyUsage result = m_staticDatabase.QueryFirstRecord<DivisionEnergyUsage>(out found, "SELECT * FROM DivisionEnergyUsage WHERE id = " + energyUsageId);
        return found ? result : null;        
    }
    public StadiumData GetDivisionStadiumData(int stadiumDataId)
    {
        bool found = false;
        StadiumData result = m_staticDatabase.QueryFirstRecord<StadiumData>(out found, "SELECT * FROM StadiumData WHERE id = " + stadiumDataId);
        return found ? result : null;
    }
    /// <summary>
    /// Matched on leagueRankId, so the argument is a league rank and not a row id.
    /// </summary>
    public CompetitionAISettings GetCompetitionAISettings(int leagueRank)
    {
        bool found = false;
        CompetitionAISettings result = m_staticDatabase.QueryFirstRecord<CompetitionAISettings>(out found, "SELECT * FROM CompetitionAISettings WHERE leagueRankId = ?", leagueRank);
        return found ? result : null;
    }

    #endregion
    #region Competitions
    /// <summary>
    /// Builds the filter from the two flags: both set gives " WHERE skipFirstSeason=0 AND
    /// isVisibleToUser=1", only onlyVisibleToUser gives " WHERE isVisibleToUser=1", and neither
    /// flag leaves every competition unfiltered.
    /// </summary>
    public List<CompetitionData> GetAllCompetitions(bool isFirstSeason, bool onlyVisibleToUser = false)
    {
        string query = "SELECT * FROM CompetitionData";
        if (isFirstSeason || onlyVisibleToUser)
        {
            query += " WHERE";
            if (isFirstSeason)
            {
                query += " skipFirstSeason=0";
            }
            if (isFirstSeason && onlyVisibleToUser)
            {
                query += " AND isVisibleToUser=1";
            }
            else if (onlyVisibleToUser)
            {
                query += " isVisibleToUser=1";
            }

        }
        return m_staticDatabase.Query<CompetitionData>(query);
    }
    /// <summary>
    /// This overload always starts with a WHERE on the country (countryId 0 counting as shared), so
    /// each extra flag appends an " AND" clause.
    /// </summary>
    public List<CompetitionData> GetAllCompetitions(bool isFirstSeason, int countryId, bool onlyVisibleToUser = false)
    {
        string query = "SELECT * FROM CompetitionData WHERE (countryId=? OR countryId=0)";
        if (isFirstSeason || onlyVisibleToUser)
        {
            if (isFirstSeason)
            {
                query += " AND skipFirstSeason=0";
            }
            if (onlyVisibleToUser)
            {
                query += " AND isVisibleToUser=1";
            }
        }
        return m_staticDatabase.Query<CompetitionData>(query, countryId);
    }
    public CompetitionData GetCompetition(int competitionId)
    {
        bool found = false;
        CompetitionData result = m_staticDatabase.QueryFirstRecord<CompetitionData>(out found, "SELECT * FROM CompetitionData WHERE id = " + competitionId);
        return found ? result : null;
    }
    public CompetitionData GetCompetition(int countryId, int leagueRank)
    {
        bool found = false;
        // Returns the first competition with this country and league rank.
        CompetitionData result = m_staticDatabase.QueryFirstRecord<CompetitionData>(out found, "SELECT * FROM CompetitionData WHERE countryId=? AND leagueRank=?", countryId, leagueRank);
        return found ? result : null;
    }
    public CompetitionData GetEndCompetition(string competitionName)
    {
        // Keeps the text before the first space, so "Premier League" becomes "Premier" and is
        // matched with LIKE "Premier%Final"; a name without a space makes IndexOf return -1 and
        // Substring throw ArgumentOutOfRangeException.
        competitionName = competitionName.Substring(0, competitionName.IndexOf(" "));
        bool found = false;
        CompetitionData result = m_staticDatabase.QueryFirstRecord<CompetitionData>(out found, "SELECT * FROM CompetitionData WHERE name LIKE ?", competitionName + "%Final");
        return found ? result : null;
    }
    public List<CompetitionData> GetCompetitions(string[] competitionIds)
    {
        // Placeholders creates one "?" per id, so three ids give "IN (?,?,?)" with each id bound
        // as its own parameter.
        return m_staticDatabase.Query<CompetitionData>(string.Format("SELECT * FROM CompetitionData WHERE id IN ({0})", Placeholders(competitionIds.Length)), competitionIds);
    }
    public CompetitionData GetPreseasonCompetition()
    {
        bool found = false;
        // Returns the first Preseason-type competition found.
        CompetitionData result = m_staticDatabase.QueryFirstRecord<CompetitionData>(out found, "SELECT * FROM CompetitionData WHERE competitionTypeId = ?", CompetitionDefines.ECompetitionType.Preseason);
        return found ? result : null;
    }
    public CompetitionData GetLowestCompetition(int countryId)
    {
        bool found = false;
        // The subquery takes the competitionId listed for the country in LowestDivisionMapping,
        // and that competition's row is returned.
        CompetitionData result = m_staticDatabase.QueryFirstRecord<CompetitionData>(out found, "SELECT * FROM CompetitionData WHERE id = (SELECT competitionId FROM LowestDivisionMapping WHERE countryId = ?)", countryId);
        return found ? result : null;
    }
    public HashSet<int> GetOngoingCompetitions()
    {
        // GROUP BY yields one row per competition that still has fixtures, with only competitionId
        // filled in each Fixtures object; the HashSet keeps those ids.
        List<Fixtures> matches = m_dynamicDatabase.Query<Fixtures>("SELECT competitionId FROM Fixtures GROUP BY competitionId");
        HashSet<int> comps = new HashSet<int>();
        foreach (var match in matches)
        {
            comps.Add(match.competitionId);
        }
        return comps;
    }
    #endregion

    #region Competition-Mappings
    public TeamCompetitionMapping GetTeamCompetitionMapping(int teamId)
    {
        bool found = false;
        // A team can have several mappings, for example a league and a continental competition,
        // and this returns the first one found without checking found.
        return m_dynamicDatabase.QueryFirstRecord<TeamCompetitionMapping>(out found, "SELECT * FROM TeamCompetitionMapping WHERE teamId=?", teamId);
    }
    public List<TeamCompetitionMapping> GetTeamCompetitionMappings(List<int> competitionIds)
    {
        // Ids are joined into a literal list, for example [3, 8] gives "IN (3,8)".
        return m_dynamicDatabase.Query<TeamCompetitionMapping>(string.Format("SELECT * FROM TeamCompetitionMapping WHERE competitionId IN ({0})", string.Join(",", competitionIds.ChangeType<int, string>().ToArray())));
    }
    public List<TeamCompetitionMapping> GetTeamsOfOngoingCompetition(int competitionId)
    {
        return m_dynamicDatabase.Query<TeamCompetitionMapping>("SELECT * FROM TeamCompetitionMapping WHERE competitionId = ?", competitionId);
    }
    public List<TeamCompetitionMapping> GetTeamsOfOngoingCompetitionNotInContinentalComp(int competitionId)
    {
        // The correlated NOT EXISTS drops teams that also hold a continental mapping in another
        // competition; for example, team 5 in competition 10 that also sits in continental
        // competition 20 is left out of the result for 10.
        string query = "SELECT * FROM TeamCompetitionMapping T WHERE competitionId = ? AND NOT EXISTS (SELECT teamId FROM TeamCompetitionMapping WHERE teamId = T.teamId AND competitionId <> T.competitionId AND continentalCompetition = 1)";
        return m_dynamicDatabase.Query<TeamCompetitionMapping>(query, competitionId);
    }
    public List<TeamCompetitionMapping> GetTeamsOfOngoingCompetitionInContinentalComp(int competitionId)
    {
        // The exact complement of the previous query: only teams of this competition that also
        // have a continental mapping elsewhere.
        string query = "SELECT * FROM TeamCompetitionMapping T WHERE competitionId = ? AND EXISTS (SELECT teamId FROM TeamCompetitionMapping WHERE teamId = T.teamId AND competitionId <> T.competitionId AND continentalCompetition = 1)";
        return m_dynamicDatabase.Query<TeamCompetitionMapping>(query, competitionId);
    }
    public List<TeamCompetitionMapping> GetAllTeampCompetitionMappings()
    {
        return m_dynamicDatabase.Query<TeamCompetitionMapping>("SELECT * FROM TeamCompetitionMapping");
    }
    public List<CompetitionPromotionMapping> GetAllPromotions()
    {
        return m_staticDatabase.Query<CompetitionPromotionMapping>("SELECT * FROM CompetitionPromotionMapping");
    }
    public List<CompetitionPromotionMapping> GetPromotionsFromCompetition(int competitionId)
    {
        // Finds the mappings whose source competition is the given one.
        return m_staticDatabase.Query<CompetitionPromotionMapping>("SELECT * FROM CompetitionPromotionMapping WHERE promoteFromCompId = " + competitionId);
    }
    public List<CompetitionPromotionMapping> GetPromotionsToCompetition(int competitionId)
    {
        // Finds the mappings whose target competition is the given one.
        return m_staticDatabase.Query<CompetitionPromotionMapping>("SELECT * FROM CompetitionPromotionMapping WHERE promoteToCompId = " + competitionId);
    }
    /// <summary>
    /// Gets the next season promotions for the season and competition that the promotion is in service for.
    /// If checking for promotions for team then the season should be the next season.
    /// </summary>
    /// <returns>The next season promotions.</returns>
    /// <param name="seasonNumber">Season number.</param>
    /// <param name="competitionId">Competition identifier.</param>
    public List<NextSeasonPromotionData> GetNextSeasonPromotions(int seasonNumber, int competitionId)
    {
        // Arguments are passed competition first, season second, matching the order of the
        // placeholders.
        return m_dynamicDatabase.Query<NextSeasonPromotionData>("SELECT * FROM NextSeasonPromotionData WHERE competitionId=? AND seasonNumber=?", competitionId, seasonNumber);
    }
    /// <summary>
    /// Adds the next season promotions.
    /// </summary>
    /// <param name="data">Data.</param>
    public bool AddNextSeasonPromotions(NextSeasonPromotionData data)
    {
        bool found = false;
        // The duplicate check looks at teamId and competitionId only, not seasonNumber, so a team
        // already listed for this competition in any season is not added again and the method
        // returns false.
        m_dynamicDatabase.QueryFirstRecord<NextSeasonPromotionData>(out found, "SELECT * FROM NextSeasonPromotionData WHERE teamId=? AND competitionId=?", data.teamId, data.competitionId);
        if (!found)
        {
            m_dynamicDatabase.Insert(data);
            return true;
        }
        return false;
    }
    /// <summary>
    /// Clears the next season promotion remains(Should be performed after the start of a season)
    /// </summary>
    public void ClearNextSeasonPromotions()
    {
        // Empties the whole table, across all seasons and competitions.
        m_dynamicDatabase.Execute("DELETE FROM NextSeasonPromotionData");
    }
    /// <summary>
    /// Adds a team comp mapping.
    /// </summary>
    /// <param name="teamId">Team identifier.</param>
    /// <param name="competitionId">Competition identifier.</param>
    public void AddTeamCompMapping(int teamId, int competitionId, bool continentalComp)
    {
        // Writes only these three columns, so groupId and any other columns take their defaults.
        string query = "INSERT INTO TeamCompetitionMapping (teamId, competitionId, continentalCompetition) VALUES (?,?,?)";
        m_dynamicDatabase.Execute(query, teamId, competitionId, continentalComp);
    }
    public void AddTeamCompMapping(TeamCompetitionMapping mapping)
    {
        m_dynamicDatabase.Insert(mapping);
    }
    public void UpdateTeamCompMapping(TeamCompetitionMapping mapping)
    {
        // Matched on teamId and competitionId rather than the mapping's own id, and only groupId
        // and continentalCompetition are written.
        m_dynamicDatabase.Execute("UPDATE TeamCompetitionMapping SET groupId=?, continentalCompetition=? WHERE teamId=? AND competitionId=?",
            mapping.groupId, mapping.continentalCompetition, mapping.teamId, mapping.competitionId);
    }
    /// <summary>
    /// Checks if team is in given competitiona.
    /// Mainly used for continental.
    /// </summary>
    /// <returns><c>true</c>, if team in competition, <c>false</c> otherwise.</returns>
    /// <param name="teamId">Team identifier.</param>
    /// <param name="competitionId">Competition identifier.</param>
    public bool IsTeamInCompetition(int teamId, int competitionId)
    {
        bool found = false;
        m_dynamicDatabase.QueryFirstRecord<TeamCompetitionMapping>(out found, "SELECT * FROM TeamCompetitionMapping WHERE teamId = ? AND competitionId = ?", teamId, competitionId);
        // Only the found flag matters here; the returned record is discarded.
        return found;
    }
    public bool IsTeamInContinentalCompetition(int teamId)
    {
        bool found = false;
        // True when the team has any mapping flagged continental.
        m_dynamicDatabase.QueryFirstRecord<TeamCompetitionMapping>(out found, "SELECT * FROM TeamCompetitionMapping WHERE teamId = ? AND continentalCompetition = 1", teamId);
        return found;
    }

    public void UpdateTeamGroup(int mappingId, int group)
    {
        // Matched on the mapping's row id, unlike UpdateTeamCompMapping.
        m_dynamicDatabase.Execute("UPDATE TeamCompetitionMapping SET groupId = ? WHERE id = ? ", group, mappingId);
    }
    public int DeleteTeamCompMappings()
    {
        // Returns the number of rows Execute reports as deleted.
        return m_dynamicDatabase.Execute("DELETE FROM TeamCompetitionMapping");
    }
    /// <summary>
    /// Deletes all team comp mappings for an ongoing competition.
    /// </summary>
    /// <returns>The team comp mappings.</returns>
    /// <param name="competitionId">Competition identifier.</param>
    public int DeleteTeamCompMappings(int competitionId)
    {
        string query = "DELETE FROM TeamCompetitionMapping WHERE competitionId = ?";
        return m_dynamicDatabase.Execute(query, competitionId);
    }
    public void DeleteTeamCompMapping(int teamId, int competitionId)
    {
        string query = "DELETE FROM TeamCompetitionMapping WHERE teamId = ? AND competitionId = ?";
        m_dynamicDatabase.Execute(query, teamId, competitionId);
    }
    /// <summary>
    /// Walks the promotion chain downwards from endCompetitionId, each step finding the league or
    /// grouped competition that promotes into the current one, then reverses the list so it runs
    /// from the lowest stage up to the end competition.
    /// </summary>
    public List<CompetitionData> GetChainedCompetitions(int endCompetitionId, bool includeEndCompetition, CompetitionDefines.EQualificationType type)
    {
        bool found = false;
        int currentId = endCompetitionId;
        List<CompetitionData> list = new List<CompetitionData>();

        // The end competition is loaded even when it is not to be included, because its name is
        // what the chain members are checked against.
        CompetitionData endCompetition = m_staticDatabase.QueryFirstRecord<CompetitionData>(out found, "SELECT * FROM CompetitionData WHERE id=?", endCompetitionId);
        // With includeEndCompetition it is added first, so after the reverse it ends up last; for
        // example [end, A, B] becomes [B, A, end].
        if (includeEndCompetition)
        {
            if (found && endCompetition != null)
            {
                list.Add(endCompetition);
            }
            else
            {
                Debug.LogError("Failed to get CompetitionData for endCompetitionId!");
            }
        }
        while (true)
        {
            CompetitionData data = m_staticDatabase.QueryFirstRecord<CompetitionData>(out found, "SELECT c.* FROM CompetitionData c, CompetitionPromotionMapping cpm " +
                "WHERE (c.competitionTypeId = 1 OR c.groups > 0) " + //Either is a league or has groups
                "AND c.id=cpm.promoteFromCompId AND cpm.promoteToCompId=?", currentId);

            // Stops when no competition promotes into the current one.
            if (!found)
            {
                break;
            }
            //Some competitions may be similar but not related.  As a result comparing things like there name suppost that they are related.
            try
            {
                // Accepts a candidate only if the first word of its name occurs in the end
                // competition's name, for example a candidate named "Premier Group A" needs
                // "Premier" in the end name.
                if (!endCompetition.name.Contains(data.name.Split(' ')[0]))
                {
                    break;
                }
            }
            catch
            {
                // Any exception during the name check, such as a null name, logs and ends the
                // chain with what was gathered so far.
                Debug.LogError("Failed to validate competition name in chain!");
                break;
            }
   
            list.Add(data);
            currentId = data.id;
        }
        // The list was collected from the top down, so it is reversed to start at the first stage.
        list.Reverse();

        return list;
    }
    /// <summary>
    /// Walks the chain upwards from startCompetition, following promoteToCompId; the start
    /// competition itself is not part of the result.
    /// </summary>
    public List<CompetitionData> GetChainedCompetitions(CompetitionData startCompetition)
    {
        int currentId = startCompetition.id;
        List<CompetitionData> list = new List<CompetitionData>();
        while (true)
        {
            bool found;
            CompetitionData data = m_staticDatabase.QueryFirstRecord<CompetitionData>(out found, "SELECT c.* FROM CompetitionData c, CompetitionPromotionMapping cpm " +
                "WHERE (c.competitionTypeId = 1 OR c.groups > 0) " + //Either is a league or has groups
                "AND c.id=cpm.promoteToCompId AND cpm.promoteFromCompId=?", currentId);

            if (!found)
            {
                break;
            }
            //Some competitions may be similar but not related.  As a result comparing things like there name suppost that they are related.
            try
            {
                // Uses the same first-word name check as the downward walk, measured against the
                // start competition's name.
                if (!startCompetition.name.Contains(data.name.Split(' ')[0]))
                {
                    break;
                }
            }
            catch
            {
                Debug.LogError("Failed to validate competition name in chain!");
                break;
            }
            
            // Stops if the chain leads back to the start or to a competition already collected,
            // which prevents an endless loop on circular mappings.
            if (startCompetition.id == data.id || list.Find(d => d.id == data.id) != null)
            {//Break if the chain is circular.
                break;
            }

            list.Add(data);
            currentId = data.id;
        }
        return list;
    }
    /// <summary>
    /// Counts the teams in competitiona.
    /// </summary>
    /// <returns>The teams in competition.</returns>
    /// <param name="competitionId">Competition identifier.</param>
    public int CountTeamsInCompetition(int competitionId)
    {
        // Table<T>().Where builds a TableQuery, and Count() runs it as a count in SQL without
        // loading the rows.
        TableQuery<TeamCompetitionMapping> team = m_dynamicDatabase.Table<TeamCompetitionMapping>().Where(c => c.competitionId == competitionId);
        return team.Count();
    }
    public int CountTeamsInCompNotInContinentalCompetition(int competitionId)
    {
        // Loads the full mapping list and counts it in memory, because the continental filter
        // exists only in raw SQL.
        List<TeamCompetitionMapping> competitionMappings = this.GetTeamsOfOngoingCompetitionNotInContinentalComp(competitionId);
        return competitionMappings.Count;
    }
    public int CountTeamsInCompInContinentalCompetition(int competitionId)
    {
        List<TeamCompetitionMapping> competitionMappings = this.GetTeamsOfOngoingCompetitionInContinentalComp(competitionId);
        return competitionMappings.Count;
    }

    #endregion
    #region Formation-Shapes
    public List<FormationData> GetFormationData()
    {
        return m_staticDatabase.Query<FormationData>("SELECT * FROM FormationData");
    }
    /// <summary>
    /// Gets the formation unlocked for a given level.
    /// Returns null if no formation is unlocked.
    /// </summary>
    /// <returns>The level unlock formation.</returns>
    /// <param name="level">Level.</param>
    public FormationData GetLevelUnlockFormation(int level)
    {
        bool found = false;
        return m_staticDatabase.QueryFirstRecord<FormationData>(out found, "SELECT * FROM FormationData WHERE requiredLevel = ?", level);
    }
    public TeamFormationData GetTeamFormationData(int teamId, EFormationType formationType)
    {
        bool found = false;
        // The enum is cast to int so it binds as the integer value stored in formationType.
        return m_dynamicDatabase.QueryFirstRecord<TeamFormationData>(out found, "SELECT * FROM TeamFormationData WHERE teamId=? AND formationType=?", teamId, (int)formationType);
    }
    #endregion
    #region Team
    /// <summary>
    /// Gets all the static teams(may need filler teams as well).
    /// </summary>
    /// <returns>The all teams.</returns>
    public List<TeamData> GetAllTeams()
    {
        // Reads only four columns, so the other TeamData fields keep their defaults.
        return m_staticDatabase.Query<TeamData>("SELECT id, name, leagueRank, countryId FROM TeamData");
    }
    /// <summary>
    /// Gets the team. Team will be accessed from correct database depending on if its a filler team or not.
    /// Does not include team's player data for performance issues.
    /// </summary>
    /// <returns>The team.</returns>
    /// <param name="teamId">Team identifier.</param>
    public TeamData GetTeam(int teamId)
    {
        // TeamData.IsFillerTeam decides whether the id is looked up in the dynamic FillerTeamData
        // or the static TeamData table.
        return TeamData.IsFillerTeam(teamId)?GetFillerTeam(teamId):GetStaticTeam(teamId);
    }
    public TeamData GetTeam(string teamName)
    {
        bool found = false;
        // Name lookup in the static table only, returning the first match.
        return m_staticDatabase.QueryFirstRecord<TeamData>(out found, "SELECT * FROM TeamData WHERE name = ?", teamName);
    }

    /// <summary>
    /// Splits the ids into filler and static sets, queries each database once, and returns the
    /// filler rows followed by the static rows; the result does not keep the order of teamIds.
    /// </summary>
    public List<TeamData> GetTeams(List<int> teamIds)
    {
        List<string> fillerTeams = new List<string>(), staticTeams = new List<string>();

        foreach (int teamId in teamIds)
        {
            if (TeamData.IsFillerTeam(teamId))
            {
                fillerTeams.Add(teamId.ToString());
            }
            else
            {
                staticTeams.Add(teamId.ToString());
            }
        }
        // The literal "1 as isFillerTeam" column sets the flag from the query; a set with no ids
        // skips its query entirely.
        List<TeamData> fillerTeamData = fillerTeams.Count > 0 ? 
            m_dynamicDatabase.Query<TeamData>("SELECT id,name, leagueRank, countryId, 1 as isFillerTeam FROM FillerTeamData WHERE id IN (" + String.Join(",", fillerTeams.ToArray()) + ")") : null;
        List<TeamData> staticTeamData = staticTeams.Count > 0?
            m_staticDatabase.Query<TeamData>("SELECT id,name, leagueRank, countryId, 0 as isFillerTeam FROM TeamData WHERE id IN (" + String.Join(",", staticTeams.ToArray()) + ")") : null;

        List<TeamData> result = new List<TeamData>();
        if (fillerTeamData != null)
        {
            result.AddRange(fillerTeamData);
        }
        if (staticTeamData != null)
        {
            result.AddRange(staticTeamData);
        }
        return result;
    }
    public TeamData GetStaticTeam(int teamId)
    {
        bool found = false;
        // Selects no countryId here, so that field stays at its default in the returned TeamData.
        TeamData result = m_staticDatabase.QueryFirstRecord<TeamData>(out found, "SELECT id,name,leagueRank, 0 as isFillerTeam FROM TeamData WHERE id = " + teamId);
        return found ? result : null;
    }
    public TeamData GetFillerTeam(int teamId)
    {
        bool found = false;
        TeamData result = m_dynamicDatabase.QueryFirstRecord<TeamData>(out found, "SELECT id,name,leagueRank, 1 as isFillerTeam FROM FillerTeamData WHERE id = " + teamId);
        return found ? result : null;
    }
    public List<TeamData> GetFillerTeams(List<int> teamIds)
    {
        return m_dynamicDatabase.Query<TeamData>("SELECT id,name,leagueRank, 1 as isFillerTeam FROM FillerTeamData WHERE id IN ( " + String.Join(",", teamIds.ChangeType<int,string>().ToArray()) + ")");
    }
    /// <summary>
    /// Gets the team from a competition mapping.
    /// Team will be pulled from the proper database's.
    /// </summary>
    /// <returns>The team.</returns>
    /// <param name="mapping">Mapping.</param>
    public TeamData GetTeam(TeamCompetitionMapping mapping)
    {
        // The mapping's own isFillerTeam flag picks the table; otherwise GetTeam decides again
        // from the id.
        return mapping.isFillerTeam ? GetFillerTeam(mapping.teamId) : GetTeam(mapping.teamId);
    }
    public List<TeamData> GetTeamsOfCountry(int countryId)
    {
        return m_staticDatabase.Query<TeamData>("SELECT id,name, leagueRank, countryId FROM TeamData WHERE countryId = " + countryId);
    }
    /// <summary>
    /// Gets the teams by league rank.
    /// </summary>
    /// <returns>The teams by league rank.</returns>
    /// <param name="countryId">Country identifier.</param>
    /// <param name="leagueRank">League rank.</param>
    /// <param name="ignoreTeamId">Ignore team identifier.</param>
    public List<TeamData> GetTeamsByLeagueRank(int countryId, int leagueRank, int ignoreTeamId = -1, int numTeams = -1, bool randomOrder = false)
    {
        // Only leagueRank is bound as a parameter; the other filters are appended when their
        // argument is above -1, so for (44, 2, 17, 5, true) the query reads "... leagueRank=? AND
        // countryId =44 AND id !=17 ORDER BY RANDOM() LIMIT 5".
        string query = "SELECT * FROM TeamData WHERE leagueRank=?";
        if (countryId > -1)
        {
            query += " AND countryId =" + countryId;
        }
        if (ignoreTeamId > -1)
        {
            query += " AND id !=" + ignoreTeamId;
        }
        if (randomOrder)
        {
            query += " ORDER BY RANDOM()";
        }
        if (numTeams > -1)
        {
            // numTeams of -1 means no LIMIT, so every matching team is returned.
            query += " LIMIT " + numTeams;
        }

        return m_staticDatabase.Query<TeamData>(query, leagueRank);
    }
    /// <summary>
    /// Gets the full team data with players.
    /// </summary>
    /// <returns>The full team data.</returns>
    /// <param name="teamId">Team identifier.</param>
    public FullTeamData GetFullTeamData(int teamId)
    {
        // Filler teams and their players live in the dynamic database, and static teams in the
        // static one.
        if (TeamData.IsFillerTeam(teamId))
        {
            return GetFillerFullTeamData(teamId);
        }
        return GetStaticFullTeamData(teamId);
    }
    public FullTeamData GetStaticFullTeamData(int teamId)
    {
        bool found = false;
        FullTeamData result = m_staticDatabase.QueryFirstRecord<FullTeamData>(out found, "SELECT * FROM TeamData WHERE id = " + teamId);
        if (found)
        {
            // Players are loaded only after the team row was found; the second argument is false
            // here and true in the filler variant.
            result.GetPlayers(false, false);
            return result;
        }
        return null;
    }

    public FullTeamData GetFillerFullTeamData(int teamId)
    {
        bool found = false;
        FullTeamData result = m_dynamicDatabase.QueryFirstRecord<FullTeamData>(out found, "SELECT * FROM FillerTeamData WHERE id = " + teamId);
        if (found)
        {
            result.GetPlayers(false, true);
            return result;
        }
        return null;
    }

    /// <summary>
    /// Picks a random team of the given country and rank; Random.Range with ints excludes the upper
    /// bound, so the index falls in [0, Count), and an empty list makes the indexing throw.
    /// </summary>
    public PlayerTeam GetInitialPlayerTeamData(int countryId, int leagueRank)
    {
        List<TeamData> teams = CareerTeamDataManager.GetTeamsByLeagueRank(countryId, leagueRank);
        int teamId = teams[UnityEngine.Random.Range(0, teams.Count)].id;
        bool found = false;
        PlayerTeam result = m_staticDatabase.QueryFirstRecord<PlayerTeam>(out found, "SELECT * FROM TeamData WHERE id = " + teamId);
        result.homeKit = result.awayKit = "plain";
        return found ? result : null;
    }
    #endregion

    #region Player
    /// <summary>
    /// Gets the initial user players from the static data.
    /// </summary>
    /// <returns>The initial user players.</returns>
    public List<PlayerData> GetInitialUserPlayers()
    {
        // Sorted by startPosition descending, the same order used for team player lists.
        return m_staticDatabase.Query<PlayerData>("SELECT * FROM UserPlayerData ORDER BY startPosition DESC");
    }
    public List<PlayerData> GetBestPlayers(int count)
    {
        // Sums the ten skill columns per player under GROUP BY id and sorts by that total, so
        // count gives the top players by combined skill.
        return m_staticDatabase.Query<PlayerData>("SELECT *, " +
            "sum(speed + strength + technique + stamina + tackling + passing + shooting + heading + mentality + flair) as totalSkills FROM PlayerData GROUP BY id ORDER BY totalSkills DESC LIMIT ?", count);
    }
    /// <summary>
    /// Gets all players in the static database.
    /// </summary>
    /// <returns>The all players.</returns>
    public List<PlayerData> GetAllPlayers()
    {
        return m_staticDatabase.Query<PlayerData>("SELECT * FROM PlayerData");
    }


    /// <summary>
    /// Gets a set of players.
    /// </summary>
    /// <returns>The players.</returns>
    /// <param name="players">Players.</param>
    public List<PlayerData> GetPlayers(List<int> players, List<int> skipPlayers)
    {
        // Returns null, not an empty list, when no ids are given.
        if (players == null || players.Count == 0)
        {
            return null;
        }

        // Builds the id list with a trailing comma and trims it at the last comma, so [3, 8]
        // becomes "3,8".
        string playerList = string.Empty;
        foreach (int playerId in players)
        {
            playerList += playerId + ",";
        }

        string skipList = string.Empty;
        if (skipPlayers != null)
        {
            for (int i = 0; i < skipPlayers.Count; i++)
            {
                skipList += skipPlayers[i].ToString() + ",";
            }
        }

        // Players with both names empty are excluded, and a skip list adds "AND id NOT IN (...)".
        string query = string.Format("SELECT * FROM PlayerData WHERE (length(firstName) > 0 OR length(lastName) > 0) AND id IN ({0}) {1} ORDER BY formationData",
                                      playerList.Substring(0, playerList.LastIndexOf(",")),
                                      skipList.Length > 0 ? string.Format("AND id NOT IN ({0})", skipList.Substring(0, skipList.LastIndexOf(','))) : string.Empty);

          return m_staticDatabase.Query<PlayerData>(query);
    }
    /// <summary>
    /// Gets a set of players with given criteria.
    /// </summary>
    /// <returns>The players.</returns>
    /// <param name="minLevel">Minimum level.</param>
    /// <param name="maxLevel">Max level.</param>
    /// <param name="count">Count.</param>
    /// <param name="offset">Offset.</param>
    /// <param name="skipPlayers">Skip players.</param>
    /// <param name="positions">Positions.</param>
    public List<PlayerData> GetPlayers(int minLevel, int maxLevel, List<int> skipPlayers, int count, int offset, List<int> skipTeams, params string[] positions)
    {
        // One "?" per position, so positions are bound as parameters while ids and levels are
        // written in as literals.
        string posList = string.Empty;
        if (positions != null)
        {
            for (int i = 0; i < positions.Length; i++)
            {
                posList += "?,";
            }
        }
        string skipList = string.Empty;
        if (skipPlayers != null)
        {
            for (int i = 0; i < skipPlayers.Count; i++)
            {
                skipList += skipPlayers[i].ToString() + ",";
            }
        }
        string optionalArgs = string.Empty;

        // Each clause is prefixed with " AND " only when something precedes it; skipTeams [4],
        // positions "GK" and "DF" and levels 2 to 5 give "teamId NOT IN (4) AND  formationData IN
        // (?,?) AND  levelNeeded >= 2 AND levelNeeded <= 5".
        optionalArgs += skipTeams!=null && skipTeams.Count>0 ? string.Format("teamId NOT IN ({0})", string.Join(",", skipTeams.ChangeType<int,string>().ToArray())) : string.Empty;
        optionalArgs += posList.Length > 0   ? string.Format("{0} formationData IN ({1})", optionalArgs.Length > 0 ? " AND " : string.Empty, posList.Substring(0, posList.LastIndexOf(','))) : string.Empty;
        optionalArgs += skipList.Length > 0  ? string.Format("{0} id NOT IN ({1})", optionalArgs.Length > 0 ? " AND " : string.Empty, skipList.Substring(0, skipList.LastIndexOf(','))) : string.Empty;
        // The level range applies only when both bounds are 0 or more; a negative bound drops the
        // level filter altogether.
        optionalArgs += minLevel >= 0 && maxLevel >= 0? string.Format("{0} levelNeeded >= {1} AND levelNeeded <= {2}", optionalArgs.Length > 0 ? " AND " : string.Empty, minLevel,maxLevel) : string.Empty;

        // SQLite reads "LIMIT offset,count", so offset 20 and count 10 return rows 21 to 30 of the
        // sorted result; count 0 or less removes the limit.
        string query = string.Format("SELECT * FROM PlayerData WHERE (length(firstName) > 0 OR length(lastName) > 0) {0} ORDER BY formationData ASC, value ASC {1}",
                                     optionalArgs.Length>0? " AND "+optionalArgs:string.Empty,
                                     count > 0 ? string.Format("LIMIT {0},{1}", offset, count) : string.Empty);
        // A null positions array is replaced by an empty one so no parameters are passed.
        return m_staticDatabase.Query<PlayerData>(query, positions ?? new string[0]);
    }
    /// <summary>
    /// Turns the skip list of PlayerData into ids and forwards with no team filter.
    /// </summary>
    public List<PlayerData> GetPlayers(int minLevel, int maxLevel, List<PlayerData> skipPlayers, int count, int offset, params string[] positions)
    {
        List<int> playerIds = null;
        if (skipPlayers != null)
        {
            playerIds = new List<int>();
            foreach (PlayerData data in skipPlayers)
            {
                playerIds.Add(data.id);
            }
        }
        return GetPlayers(minLevel, maxLevel, playerIds, count, offset, null, positions);
    }
    public List<PlayerShopIndex> GetPlayerShopIndex(List<int> skipTeams, List<int> skipPlayers)
    {
        // Counts named players per formationData after excluding the given teams and players; both
        // lists are joined into literal IN lists.
        return m_staticDatabase.Query<PlayerShopIndex>(string.Format("SELECT formationData, count(*) as numPlayers FROM PlayerData WHERE (length(firstName) > 0 OR length(lastName) > 0) AND teamId NOT IN ({0}) AND id NOT IN ({1})" +
                                                                           " GROUP BY formationData;", string.Join(",", skipTeams.ChangeType<int, string>().ToArray()),
                                                                                                       string.Join(",", skipPlayers.ChangeType<int, string>().ToArray())));

    }
    /// <summary>
    /// Gets the number of affordable players for a given position.
    /// </summary>
    /// <returns>The affordable players.</returns>
    /// <param name="cash">Cash.</param>
    /// <param name="formationData">Formation data.</param>
    /// <param name="skipTeams">Skip teams.</param>
    /// <param name="skipPlayers">Skip players.</param>
    public int GetNumAffordablePlayers(int cash, string formationData, List<int> skipTeams, List<int> skipPlayers)
    {
        // Builds the same optional team and player filters as GetPlayers, with the cash limit
        // written in and formationData bound as the single parameter.
        string skipList = string.Empty;
        if (skipPlayers != null)
        {
            for (int i = 0; i < skipPlayers.Count; i++)
            {
                skipList += skipPlayers[i].ToString() + ",";
            }
        }
        string optionalArgs = string.Empty;

        optionalArgs += skipTeams != null && skipTeams.Count > 0 ? string.Format("teamId NOT IN ({0})", string.Join(",", skipTeams.ChangeType<int, string>().ToArray())) : string.Empty;
        optionalArgs += skipList.Length > 0 ? string.Format("{0} id NOT IN ({1})", optionalArgs.Length > 0 ? " AND " : string.Empty, skipList.Substring(0, skipList.LastIndexOf(','))) : string.Empty;
        // The filters get a leading " AND " here because the query already has a WHERE clause.
        optionalArgs = optionalArgs.Length > 0 ? " AND " + optionalArgs : string.Empty;
        SimpleDataTable table = m_staticDatabase.QueryGeneric(string.Format("SELECT count(*) FROM PlayerData WHERE value <= {0} AND formationData = " +
                                                                     "? {1}", cash, optionalArgs), formationData);
        if (table.rows.Count > 0)
        {
            return Convert.ToInt32(table.rows[0].fields[0]);
        }
        return 0;
    }
    public List<PlayerData> GetYouthPlayers(List<EFormationPosition> positions)
    {
        // Draws as many random youth players as there are positions; a short result logs an error
        // and returns null.
        List<PlayerData> youthPlayers = m_staticDatabase.Query<PlayerData>(string.Format("SELECT * FROM YouthPlayerData ORDER BY RANDOM() LIMIT {0}", positions.Count));
        if (youthPlayers.Count < positions.Count)
        {
            Debug.LogError("FAILED TO GET ENOUGH PLAYERS!");
            return null;
        }

        for (int i = 0; i < positions.Count; i++)
        {
            PlayerData data = youthPlayers[i];
            EFormationPosition pos = positions[i];

            // Each youth player's id is shifted by 5000000 and its last name gets " (Y)" appended.
            data.id = 5000000 + data.id;
            data.lastName += " (Y)";
            data.isYouthPlayer = true;
            // Player i receives positions[i] as its start, current and formation position, so the
            // result lines up one to one with the positions list.
            data.StartPosition = pos;
            data.DynamicInfo.CurrentPosition = pos;
            data.FormationPosition = pos;
        }
        return youthPlayers;
    }
    /// <summary>
    /// Gets the number of players available for given criteria.
    /// </summary>
    /// <returns>The number players.</returns>
    /// <param name="minLevel">Minimum level.</param>
    /// <param name="maxLevel">Max level.</param>
    /// <param name="skipPlayers">Skip players.</param>
    /// <param name="skipTeams">Skip teams.</param>
    /// <param name="positions">Positions.</param>
    public int GetNumPlayers(int minLevel, int maxLevel, List<int> skipPlayers, List<int> skipTeams, params string[] positions)
    {
        // Same filter construction as GetPlayers, but without the name-length condition, and WHERE
        // is added only when at least one filter exists.
        string posList = string.Empty;
        if (positions != null)
        {
            for (int i = 0; i < positions.Length; i++)
            {
                posList += "?,";
            }
        }
        string skipList = string.Empty;
        if (skipPlayers != null)
        {
            for (int i = 0; i < skipPlayers.Count; i++)
            {
                skipList += skipPlayers[i].ToString() + ",";
            }
        }
        string optionalArgs = string.Empty;

        optionalArgs += skipTeams != null && skipTeams.Count > 0 ? string.Format("teamId NOT IN ({0})", string.Join(",", skipTeams.ChangeType<int, string>().ToArray())) : string.Empty;
        optionalArgs += posList.Length > 0 ? string.Format("{0} formationData IN ({1})", optionalArgs.Length > 0 ? " AND " : string.Empty, posList.Substring(0, posList.LastIndexOf(','))) : string.Empty;
        optionalArgs += skipList.Length > 0 ? string.Format("{0} id NOT IN ({1})", optionalArgs.Length > 0 ? " AND " : string.Empty, skipList.Substring(0, skipList.LastIndexOf(','))) : string.Empty;
        optionalArgs += minLevel >= 0 && maxLevel >= 0 ? string.Format("{0} levelNeeded >= {1} AND levelNeeded <= {2}", optionalArgs.Length > 0 ? " AND " : string.Empty, minLevel, maxLevel) : string.Empty;

        string query = string.Format("SELECT count(id) FROM PlayerData {0}", optionalArgs.Length>0? "WHERE "+optionalArgs : string.Empty);
        SimpleDataTable table = m_staticDatabase.QueryGeneric(query, positions ?? new string[0]);
        if (table.rows.Count > 0)
        {
            return Convert.ToInt32(table.rows[0].fields[0]);
        }
        return 0;
    }

    /// <summary>
    /// Gets a list of players in given team.
    /// Table to search in is decided by whether it's a filler team or not.
    /// </summary>
    /// <returns>The players of team.</returns>
    /// <param name="teamId">Team identifier.</param>
    /// <param name="isFillerTeam">If set to <c>true</c> is filler team.</param>
    public List<PlayerData> GetPlayersOfTeam(int teamId, bool isFillerTeam)
    {
        // Static teams read PlayerData in the static database, filler teams read FillerPlayerData
        // in the dynamic one.
        if (!isFillerTeam)
        {
            string query = "SELECT * FROM PlayerData WHERE teamId = " + teamId + " ORDER BY startPosition DESC";
            return m_staticDatabase.Query<PlayerData>(query);
        }
        return m_dynamicDatabase.Query<PlayerData>("SELECT * FROM FillerPlayerData WHERE teamId = " + teamId + " ORDER BY startPosition DESC");
    }
    /// <summary>
    /// Generates random names from random players.
    /// Combines the first and last names of randomly picked players into new names.
    /// </summary>
    /// <returns>The filler player names.</returns>
    /// <param name="numNames">Number names.</param>
    /// <param name="countryId">Country identifier.</param>
    public List<FillerPlayerName> GetFillerPlayerNames(int numNames, int countryId = -1)
    {
        //Only allow players with a first or last name
        List<PlayerData> players = m_staticDatabase.Query<PlayerData>("SELECT firstName, lastName FROM PlayerData WHERE (length(firstName) > 0 OR length(lastName) > 0) " + 
            (countryId > -1?"AND teamId IN (SELECT id FROM TeamData WHERE countryId=" + countryId + ") ":"") +
             "ORDER BY RANDOM() LIMIT " + numNames);
        // Requires at least numNames source players, otherwise logs an error and returns null.
        if (players.Count < numNames)
        {
            Debug.LogError("Failed to get enough players to build names from!");
            return null;
        }
        List<FillerPlayerName> names = new List<FillerPlayerName>();
        
        // Each pair of source players yields two names, so half of numNames, rounded down, pairs
        // are used; for numNames 5 that is 2 pairs giving 4 names, with 1 left to build below.
        int doubleNamesCount = Mathf.FloorToInt(numNames * 0.5f);
        for (int i = 0; i < doubleNamesCount; i++)
        {
            PlayerData first = players[UnityEngine.Random.Range(0, players.Count)];
            PlayerData second = players[UnityEngine.Random.Range(0, players.Count)];
            // The picked players are removed so later pairs draw from players not used yet.
            players.Remove(first);
            players.Remove(second);

            // Random.Range(0, 100) returns 0 to 99, so "> 50" holds for 51 to 99, slightly under
            // half of the draws.
            int firstVar = UnityEngine.Random.Range(0, 100);
            int secondVar = UnityEngine.Random.Range(0, 100);
            // The two names mirror each other: with first "Ann Lee", second "Bob Ray", firstVar 70
            // and secondVar 20, the results are "Ann Ray" and "Lee Bob".
            names.Add( new FillerPlayerName {firstName = firstVar > 50 ? first.firstName : first.lastName, lastName = secondVar > 50 ? second.firstName : second.lastName } );
            names.Add(new FillerPlayerName { firstName = firstVar > 50 ? first.lastName : first.firstName, lastName = secondVar > 50 ? second.lastName : second.firstName } );
        }

        // For an odd numNames the remainder is 1, built from a single player's own names.
        int remainder = numNames - names.Count;
        if (names.Count < numNames && players.Count >= remainder)
        {//Can build more names
            for (int i = 0; i < remainder; i++)
            {
                // Players drawn here are not removed, so the same player can supply more than one
                // remaining name.
                PlayerData player = players[UnityEngine.Random.Range(0, players.Count)];

                names.Add(new FillerPlayerName {firstName = UnityEngine.Random.Range(0, 100) > 50 ? player.firstName : player.lastName,
                                                lastName = UnityEngine.Random.Range(0, 100) > 50 ? player.firstName : player.lastName });
            }    
        }
        // A last check so callers get either numNames names or null.
        if (names.Count < numNames)
        {//Did not get enough names!?
            Debug.LogError("Failed to build enough names!");
            return null;
        }
        return names;
    }

    /// <summary>
    /// Gets a set of players for the 'players interested' part of the game.
    /// </summary>
    /// <returns>The interested players.</returns>
    /// <param name="team">Team.</param>
    /// <param name="minLevel">Minimum level.</param>
    /// <param name="maxLevel">Max level.</param>
    /// <param name="skipPlayers">Skip players.</param>
    public List<PlayerData> GetInterestedPlayers(PlayerTeam team, int minLevel, int maxLevel, List<int> skipPlayers, int countPerCategory, int countPerCategoryNext)
    {
        // A positive countPerCategory is required, since it is the LIMIT for each formation's main
        // query.
        if (countPerCategory <= 0)
        {
            Debug.LogError("CountPerCategory can not be zero or less!");
            return null;
        }
        // A minimum level of 1 is lowered to 0.
        if (minLevel == 1)
        {
            minLevel = 0;
        }

        // The user's team must have a competition mapping, because its league rank drives which
        // teams players are drawn from.
        TeamCompetitionMapping ownMapping = CareerDataManager.GetTeamCompetitionMapping(team.id);
        if (ownMapping == null)
        {
            Debug.LogError("Failed to get interested players since the player is not in a competition!");
            return null;
        }

        int leagueRank = 0;
        // Reads the league rank of the user's own competition.
        SimpleDataTable rankTable = m_staticDatabase.QueryGeneric("SELECT leagueRank FROM CompetitionData WHERE id=?", ownMapping.competitionId);
        if (rankTable.rows.Count  < 1)
        {
            Debug.LogError("Failed to get league rank!");
            return null;
        }
        leagueRank = Convert.ToInt32(rankTable.rows[0].fields[0]);

        // Loads the user's competition plus every competition at the same rank or one rank lower
        // in number, in any country; for rank 3 that is ranks 3 and 2.
        List<CompetitionData> competitions = m_staticDatabase.Query<CompetitionData>(string.Format("SELECT * FROM CompetitionData WHERE id={0} OR leagueRank={1} OR leagueRank={2}",
                                                                              ownMapping.competitionId, leagueRank, leagueRank - 1));
        List<int> competitionIds = new List<int>();

        foreach (var comp in competitions)
        {
            competitionIds.Add(comp.id);
        }

        List<string> mainComp = new List<string>();
        List<string> nextComp = new List<string>();
        
        List<TeamCompetitionMapping> compMappings = CareerDataManager.GetTeamCompetitionMappings(competitionIds);
        // Each mapped team goes to mainComp when its competition has the user's rank and to
        // nextComp otherwise, with the user's own team skipped.
        foreach (TeamCompetitionMapping mapping in compMappings)
        {
            var curMap = mapping;
            CompetitionData data = competitions.Find(c => c.id == curMap.competitionId);
            if (data == null)
            {
                Debug.LogError("Failed to get competition data from data query was based on...");
                return null;
            }
            if(mapping.teamId == team.id)
            {
                continue;
            }
            if (data.leagueRank == leagueRank)
            {
                mainComp.Add(mapping.teamId.ToString());
            }
            else
            {
                nextComp.Add(mapping.teamId.ToString());
            }
            // Competitions that produced a mapping are removed from competitionIds, so whatever
            // remains afterwards has no mappings in this save.
            competitionIds.RemoveAll(id => id == curMap.competitionId);
        }

        //In the case of competitions with no mappings.
        if (competitionIds.Count > 0)
        {
            // For competitions without mappings, the static teams of that country and rank stand
            // in, sorted into main and next the same way.
            for (int i = 0; i < competitionIds.Count; i++)
            {
                CompetitionData data = competitions.Find(c => c.id == competitionIds[i]);
                if (data == null)
                {
                    Debug.LogError("Failed to get competition from id!");
                    continue;
                }
                
                List<TeamData> teams = Instance.GetTeamsByLeagueRank(data.countryId, data.leagueRank, team.id);
                foreach (TeamData iTeam in teams)
                {
                    if (iTeam.id == team.id)
                    {
                        continue;
                    }
                    if (iTeam.leagueRank == leagueRank)
                    {
                        mainComp.Add(iTeam.id.ToString());
                    }
                    else
                    {
                        nextComp.Add(iTeam.id.ToString());
                    }
                }
            }
        }

        List<string> skipIds = new List<string>();
        string skipList = string.Empty;
        // skipPlayers is enumerated directly, so it must not be null; its ids are joined into the
        // NOT IN list.
        foreach (int skipPlayer in skipPlayers)
        {
            skipIds.Add(skipPlayer.ToString());
        }
        skipList = string.Join(",", skipIds.ToArray());

        List<PlayerData> assembledPlayerList = new List<PlayerData>();
        // Every listed formation gets a main pass, and one formation picked at random also gets
        // the secondary pass.
        EDBListedFormations[] formations = (EDBListedFormations[])Enum.GetValues(typeof(EDBListedFormations));
        EDBListedFormations randFormation = formations[UnityEngine.Random.Range(0, formations.Length)];

        foreach (var curFormation in formations)
        {
            // For example, with four formations, countPerCategory 3 and countPerCategoryNext 2, up
            // to 4 * 3 + 2 = 14 players are gathered.
            for (int j = 0; j < 2; j++)    // two passes of our loop to gather lists of player from the primary (main league) and secondary (next league) lists of team ids
            {
                bool isSecondaryList = j > 0;   // secondaryList                    
                if (isSecondaryList && curFormation != randFormation)
                {
                    continue;
                }
                List<string> ids = isSecondaryList ? nextComp : mainComp;
                int compCount = isSecondaryList ? countPerCategoryNext : countPerCategory;
                // The formation enum's name is compared as text with formationData, and rows are
                // drawn at random up to the pass's count.
                string query = string.Format("SELECT * FROM PlayerData WHERE (length(firstName) > 0 OR length(lastName) > 0) AND id NOT IN ({2}) AND teamId IN({3}) AND formationData = '{4}' ORDER BY RANDOM() LIMIT {5}",
                                             minLevel,
                                             maxLevel, skipList, string.Join(",", ids.ToArray()), curFormation.ToString(), compCount);
                List<PlayerData> list = m_staticDatabase.Query<PlayerData>(query);
                // A short result only logs a warning for the main pass; the secondary pass is
                // allowed to come back short.
                if (!isSecondaryList && list.Count != countPerCategory)
                {
                    Debug.LogWarning("Did not get a full set of players!");
                }
                assembledPlayerList.AddRange(list);
            }
        }
        // Sorting by formationData groups the result by position.
        assembledPlayerList.Sort((p1, p2) => { return p1.formationData.CompareTo(p2.formationData); });
        return assembledPlayerList;
    }
    #endregion

    #region PlayerModifications
    /// <summary>
    /// Gets a player modification from static database.
    /// </summary>
    /// <returns>The player modification.</returns>
    /// <param name="modificationId">Modification identifier.</param>
    public PlayerModification GetPlayerModification(int modificationId)
    {
        // Any exception yields null, and the found flag is not checked.
        try
        {
            bool found = false;
            return m_staticDatabase.QueryFirstRecord<PlayerModification>(out found, "SELECT * FROM PlayerModification WHERE id=?", modificationId);
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// THIS SHOULD ONLY BE USED WHEN LOADED SAVED GAME WORK. TRIAL PACK MODS SHOULD BE QUERIED FROM STATIC DATABASE.
    /// </summary>
    /// <param name="playerId">Player identifier.</param>
    public List<PlayerModification> LoadPlayerModifications(int playerId)
    {
        // Reads the saved modifications from the dynamic database; an exception yields null.
        try
        {
            return m_dynamicDatabase.Query<PlayerModification>("SELECT * FROM PlayerModification WHERE playerId=?", playerId);
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Adds the player modification to the player's list.
    /// </summary>
    /// <param name="modification">Modification.</param>
    public void AddPlayerModification(PlayerModification modification)
    {
        // Failures are logged and not rethrown, so callers cannot tell whether the insert
        // happened.
        try
        {
            InsertObject(modification);
        }
        catch
        {
            Debug.LogError("Failed to add player modification!");
        }
    }
    /// <summary>
    /// Saves the list of player modifications to database.
    /// </summary>
    /// <param name="playerId">Player identifier.</param>
    /// <param name="boosts">Boosts.</param>
    public void SavePlayerModifications(int playerId, List<PlayerModification> boosts)
    {
        try
        {
            // Replaces the player's list by deleting all of its rows and then inserting the new
            // ones; no transaction is opened here, so an insert failure after the delete logs an
            // error with the old rows already gone.
            m_dynamicDatabase.QueryGeneric("DELETE FROM PlayerModification WHERE playerId=?", playerId);
            m_dynamicDatabase.InsertAll(boosts);
        }
        catch
        {
            Debug.LogError("Failed to save player modifications!");
        }
    }
    #endregion PlayerModifications

    #region ReplacementPlayers
    public bool CreateReplacementPlayer(ReplacementPlayerData playerData)
    {
        bool found = false;
        // Checks for an existing id first and returns false with an error for a duplicate; an
        // insert exception also logs and returns false.
        m_dynamicDatabase.QueryFirstRecord<ReplacementPlayerData>(out found, "SELECT id FROM ReplacementPlayerData WHERE id=?", playerData.id);
        if (found)
        {
            Debug.LogError("Replacement already exists!");
            return false;
        }
        try
        {
            m_dynamicDatabase.Insert(playerData);
        }
        catch (System.Exception e)
        {
            Debug.LogError("Failed to insert replacement player! Error: " + e.Message);
            return false;
        }
        return true;
    }
    public List<ReplacementPlayerData> GetAllReplacementPlayers()
    {
        return m_dynamicDatabase.Query<ReplacementPlayerData>("SELECT * FROM ReplacementPlayerData");
    }
    public List<ReplacementPlayerData> GetReplacementPlayersForTeam(int teamId)
    {
        return m_dynamicDatabase.Query<ReplacementPlayerData>("SELECT * FROM ReplacementPlayerData WHERE teamId=?", teamId);
    }
    #endregion ReplacementPlayers

    #region Shop
    public IEnumerable<RealShopItem> GetRealShopItems()
    {
        List<RealShopItem> items = new List<RealShopItem>();
        // Collects items from three shop tables into one list in the order coach, cash, energy,
        // keeping only rows with an Android or Apple store identifier.
        items.AddRange(m_staticDatabase.Query<RealShopItem>("SELECT * FROM CoachShopItem WHERE length(androidIdentifier) > 0 OR length(appleIdentifier) > 0"));
        items.AddRange(m_staticDatabase.Query<RealShopItem>("SELECT * FROM CashShopItem WHERE length(androidIdentifier) > 0 OR length(appleIdentifier) > 0"));
        items.AddRange(m_staticDatabase.Query<RealShopItem>("SELECT * FROM EnergyShopItem WHERE length(androidIdentifier) > 0 OR length(appleIdentifier) > 0"));
        return items;
    }
    public IEnumerable<CoachShopItem> GetCoachShopItems()
    {
        return m_staticDatabase.Query<CoachShopItem>("SELECT * FROM CoachShopItem");
    }
    /// <summary>
    /// Gets the energy shop items.
    /// </summary>
    /// <param name="onlyNonImmediateUse">If set to <c>true</c> only finds shop items that can be kept in inventory.</param>
    public List<EnergyShopItem> GetEnergyShopItems(bool onlyNonImmediateUse = false)
    {
        // With onlyNonImmediateUse, rows with ImmediateUse set are filtered out.
        return m_staticDatabase.Query<EnergyShopItem>("SELECT * FROM EnergyShopItem" + (onlyNonImmediateUse ? " WHERE ImmediateUse=0" : string.Empty));
    }
    public EnergyShopItem GetEnergyShopItem(int id)
    {
        bool found = false;
        return m_staticDatabase.QueryFirstRecord<EnergyShopItem>(out found, "SELECT * FROM EnergyShopItem WHERE id=?", id);
    }
    public IEnumerable<CashShopItem> GetCashShopItems()
    {
        return m_staticDatabase.Query<CashShopItem>("SELECT * FROM CashShopItem");
    }
    #endregion // Shop
    #region Analytics
    public List<ColorDataDB> GetColorSettings()
    {
        try
        {
            // Errors are logged and null is returned, so callers must handle null.
            return m_staticDatabase.Query<ColorDataDB>("SELECT * FROM game_colors");
        }
        catch (System.Exception e)
        {
            Debug.LogError("COLORFAI: " + e.ToString());
        }
        return null;
    }
    #endregion // Analytics

    public List<SummaryData> GetAllSummaryData()
    {
        // Only seasons with at least one match, sorted by season and then by isArchived.
        return m_dynamicDatabase.Query<SummaryData>("SELECT * FROM SummaryData WHERE matchesPlayed > 0 ORDER BY seasonNumber ASC, isArchived ASC");
    }
    public int GetTotalMatchesPlayed()
    {
        try
        {
            // On an empty table SQLite's sum gives one row holding NULL; Convert.ToInt32 turns
            // null into 0, and a DBNull throws into the catch, which also returns 0.
            SimpleDataTable table = m_dynamicDatabase.QueryGeneric("SELECT sum(matchesPlayed) FROM SummaryData");
            if (table == null || table.rows.Count == 0)
            {
                return 0;
            }
            return Convert.ToInt32(table.rows[0].fields[0]);
        }
        catch (System.Exception e)
        {
            Debug.LogError("Failed to get matches played! Error: " + e.ToString());
        }
        return 0;
    }
    public SummaryData GetBestUndefeatedRun()
    {
        bool found = false;
        // The computed totalRuns column adds undefeated wins and draws, and the single highest row
        // is returned.
        SummaryData data = m_dynamicDatabase.QueryFirstRecord<SummaryData>(out found, "SELECT *, undefeatedRunWins+undefeatedRunDraws as totalRuns FROM SummaryData ORDER BY totalRuns DESC LIMIT 1");
        return found ? data : null;
    }
    public SummaryData GetBestManagedTeam()
    {
        try
        {
            bool found = false;
            // Any exception yields null.
            SummaryData data = m_dynamicDatabase.QueryFirstRecord<SummaryData>(out found, "SELECT * FROM SummaryData ORDER BY totalSKill DESC LIMIT 1");
            return found ? data : null;
        }
        catch
        {
            return null;
        }
    }
    public List<MatchUp> GetMatchUpResults(int teamId)
    {
        // The team id is used for both placeholders {0}, matching it at home or away.
        return m_dynamicDatabase.Query<MatchUp>(string.Format("SELECT * FROM MatchUp WHERE homeTeamId={0} OR awayTeamId={0}", teamId));
    }
    public List<MatchUp> GetCompeititonMatchUpResults(int competitionId, int teamId)
    {
        return m_dynamicDatabase.Query<MatchUp>(string.Format("SELECT * FROM MatchUp WHERE competitionId={0} AND (homeTeamId={1} OR awayTeamId={1})", competitionId, teamId));
    }
    /// <summary>
    /// // Used to only get matchups within a range. Fixes the "Current week" issue in the stats.
    /// </summary>
    /// <returns>The compeititon match up results.</returns>
    /// <param name="competitionId">Competition identifier.</param>
    /// <param name="teamId">Team identifier.</param>
    /// <param name="upToWeek">Last week number to include.</param>
    public List<MatchUp> GetCompeititonMatchUpResults(int competitionId, int teamId, int upToWeek)
    {
        // upToWeek is inclusive through "weekNum <=".
        return m_dynamicDatabase.Query<MatchUp>(string.Format("SELECT * FROM MatchUp WHERE competitionId={0} AND (homeTeamId={1} OR awayTeamId={1}) AND weekNum <={2}", competitionId, teamId, upToWeek));
    }
    /// <summary>
    /// Takes the team's best or worst home match and best or worst away match by its own score,
    /// then keeps the one with the larger goal margin; the ref values are written only when true is
    /// returned.
    /// </summary>
    public bool GetMatchupResult(bool bestResult, int teamId, ref bool teamIsHome, ref string opponentTeamName, ref int scoreHome, ref int scoreAway)
    {
        List<MatchUp> matchUps = new List<MatchUp>();
        // Rows with a negative home or away team id are left out of both queries.
        matchUps.AddRange(m_dynamicDatabase.Query<MatchUp>(
            string.Format("Select * FROM MatchUp WHERE homeTeamId={0} AND homeTeamId >= 0 AND awayTeamId >= 0 ORDER BY homeTeamScore {1} LIMIT 1", teamId, bestResult ? "DESC" : "ASC")));
        matchUps.AddRange(m_dynamicDatabase.Query<MatchUp>(
            string.Format("Select * FROM MatchUp WHERE awayTeamId={0} AND homeTeamId >= 0 AND awayTeamId >= 0 ORDER BY awayTeamScore {1} LIMIT 1", teamId, bestResult ? "DESC" : "ASC")));
        // should come back with two matches 
        if (matchUps.Count != 2)
        {
            return false;
        }

        MatchUp matchUp1 = matchUps[0];
        MatchUp matchUp2 = matchUps[1];

        // there will be two matches. to determine which one has the best result, calculate which one has the greatest goal difference
        bool match1HasBestGoalDifference = (Mathf.Abs(matchUp1.homeTeamScore - matchUp1.awayTeamScore) > Mathf.Abs(matchUp2.homeTeamScore - matchUp2.awayTeamScore));

        MatchUp bestMatchUp = match1HasBestGoalDifference ? matchUp1 : matchUp2;
        teamIsHome = (bestMatchUp.homeTeamId == teamId);
        scoreHome = bestMatchUp.homeTeamScore;
        scoreAway = bestMatchUp.awayTeamScore;
        // The opponent is whichever side the team was not on.
        opponentTeamName = (teamIsHome) ? bestMatchUp.AwayTeam.name : bestMatchUp.HomeTeam.name;
        return true;
    }

    /// <summary>
    /// Gets the ordered list of the competitions the given country's team has won in the given season.
    /// </summary>
    /// <returns>The competition wins.</returns>
    /// <param name="seasonNumber">Season number.</param>
    public List<CompetitionData> GetCompetitionWins(int seasonNumber, int countryId)
    {
        List<CompetitionData> allCompetition = CareerDataManager.GetAllCompetitions(false, countryId, true);
        //Need leaugs first, if there are any and assume leagues have a single winner
        //They should be first anyhow because of the way the game data works, just havent seen it with diff data(league played last)
        List<CompetitionData> leagueCompetitions = allCompetition.FindAll(c => c.competitionTypeId == CompetitionDefines.ECompetitionType.League);
        //Need cups ordered by start date
        List<CompetitionData> cupCompetitions = allCompetition.FindAll(c => c.competitionTypeId == CompetitionDefines.ECompetitionType.Cup);

        // The list is rebuilt from leagues followed by cups, so competitions of any other type are
        // dropped.
        allCompetition.Clear();
        //Sort leagues by ranking in descending order
        leagueCompetitions.Sort((c1, c2) => c2.leagueRank.CompareTo(c1.leagueRank));
        //Sort cups by start week to see which was played first
        cupCompetitions.Sort((c1, c2) => c1.startWeek.CompareTo(c2.startWeek));

        allCompetition.AddRange(leagueCompetitions);
        allCompetition.AddRange(cupCompetitions);

        List<CompetitionResults> results = CompetitionResults.GetCompetitionResults(seasonNumber, countryId);
        List<CompetitionData> competitionsWon = new List<CompetitionData>();

        foreach (CompetitionData competitionData in allCompetition)
        {
            var c = competitionData;
            CompetitionResults result = results.Find(r => r.competitionId == c.id);
            // A result at position 1 counts as a win; competitions without a result for the season
            // are skipped.
            if (result != null && result.position == 1)
            {
                competitionsWon.Add(c);
            }
        }
        return competitionsWon;
    }
    public PlayerData GetMostExpensiveCareerPlayer()
    {
        bool found = false;
        // Requires a non-empty first name as well as a row with teamId above 0, otherwise null is
        // returned.
        PlayerData data = m_dynamicDatabase.QueryFirstRecord<PlayerData>(out found, "SELECT * FROM PlayerData WHERE teamId > 0 ORDER BY value DESC LIMIT 1");
        return (found && !string.IsNullOrEmpty(data.firstName)) ? data : null;
    }
    public List<PlayerData> GetRandomCareerPlayers(int count)
    {
        // count is bound as the LIMIT.
        return m_dynamicDatabase.Query<PlayerData>("SELECT * FROM PlayerData ORDER BY random() LIMIT ?", count);
    }
    public List<GameSettings.Settings> GetGameSettings()
    {
        return m_staticDatabase.Query<GameSettings.Settings>("SELECT * FROM game_settings");
    }

    public GameSimulationData GetSimulationData(int id)
    {
        bool found;
        // The found flag is not checked, so the return value is whatever QueryFirstRecord gives
        // for a missing id.
        GameSimulationData data = m_staticDatabase.QueryFirstRecord<GameSimulationData>(out found, "SELECT * FROM SimulationData WHERE id=?", id);
        return data;
    }

    #endregion // Static

    #region Player
    /// <summary>
    /// Resets every career table inside one transaction on the dynamic database: player, manager,
    /// team and squad data first, then standings, schedule, competition mappings, filler tables,
    /// replacement players and the record tables, with a single commit at the end.
    /// </summary>
    public void CreateInitialCareerData(CareerPlayerData playerData)
    {
        m_dynamicDatabase.BeginTransaction();
        CreateInitialCareerPlayerDataTransaction(playerData);
        CreateInitialStandingsTransaction();
        CreateInitialScheduleTransaction();
        CreateInitialCompMappingTransaction();
        CreateInitialNextSeasonCompMappingTransaction();
        CreateInitialFillerTeamsTransaction();
        CreateInitialReplacementPlayerTransaction();
        CreateInitialInterestedPlayerTransaction();
        CreateInitialInterestedPlayerRecordData();
        CreateInitialInterestedRecordsData();
        m_dynamicDatabase.Commit();
    }
    private void CreateInitialCompMappingTransaction()
    {
        // Each of these helpers drops its table if present and recreates it from the current class
        // mapping, so any data from an earlier career is removed.
        m_dynamicDatabase.Execute(DropIfExists("TeamCompetitionMapping"));
        m_dynamicDatabase.CreateTable<TeamCompetitionMapping>();
    }
    private void CreateInitialNextSeasonCompMappingTransaction()
    {
        m_dynamicDatabase.Execute(DropIfExists("NextSeasonPromotionData"));
        m_dynamicDatabase.CreateTable<NextSeasonPromotionData>();
    }
    private void CreateInitialStandingsTransaction()
    {
        m_dynamicDatabase.Execute(DropIfExists("StandingsEntry"));
        m_dynamicDatabase.CreateTable<StandingsEntry>();
    }
    private void CreateInitialReplacementPlayerTransaction()
    {
        m_dynamicDatabase.Execute(DropIfExists("ReplacementPlayerData"));
        m_dynamicDatabase.CreateTable<ReplacementPlayerData>();
    }
    private void CreateInitialInterestedPlayerTransaction()
    {
        m_dynamicDatabase.Execute(DropIfExists("InterestedPlayer"));
        m_dynamicDatabase.CreateTable<InterestedPlayer>();
    }
    private void CreateInitialInterestedPlayerRecordData()
    {
        m_dynamicDatabase.Execute(DropIfExists("PlayerRecordData"));
        m_dynamicDatabase.CreateTable<PlayerRecordData>();
    }
    private void CreateInitialInterestedRecordsData()
    {
        m_dynamicDatabase.Execute(DropIfExists("SummaryData"));
        // SummaryData and CompetitionResults are reset together.
        m_dynamicDatabase.Execute(DropIfExists("CompetitionResults"));
        m_dynamicDatabase.CreateTable<SummaryData>();
        m_dynamicDatabase.CreateTable<CompetitionResults>();
    }
    public void CreateInitialLifetimeData()
    {
        // Creates the slot table in the lifetime database, the table GetGameSaves also creates
        // when its query fails.
        m_lifetimeDatabase.CreateTable<GameSaveInfo>();
    }
    public void CreateInitialFillerTeamsTransaction()
    {
        // Opens its own transaction around dropping and recreating the filler team and filler
        // player tables.
        m_dynamicDatabase.BeginTransaction();
        m_dynamicDatabase.Execute(DropIfExists("FillerTeamData"));
        m_dynamicDatabase.CreateTable<FillerTeamData>();
        m_dynamicDatabase.Execute(DropIfExists("FillerPlayerData"));
        m_dynamicDatabase.CreateTable<FillerPlayerData>();
        m_dynamicDatabase.Commit();
    }
    public void CreateInitialCareerPlayerDataTransaction(CareerPlayerData data)
    {
        // The tables are recreated before the player and manager rows are inserted, so those
        // inserts land in empty tables.
        m_dynamicDatabase.Execute(DropIfExists("CareerPlayerData"));
        m_dynamicDatabase.CreateTable<CareerPlayerData>();
        m_dynamicDatabase.Execute(DropIfExists("ManagerData"));
        m_dynamicDatabase.CreateTable<ManagerData>();
        m_dynamicDatabase.Execute(DropIfExists("InventoryItemData"));
        m_dynamicDatabase.CreateTable<InventoryItemData>();
        m_dynamicDatabase.Execute(DropIfExists("Coach"));
        m_dynamicDatabase.CreateTable<Coach>();
        m_dynamicDatabase.Execute(DropIfExists(typeof(InterestedPlayer).Name));
        m_dynamicDatabase.CreateTable<InterestedPlayer>();
        m_dynamicDatabase.Execute(DropIfExists(typeof(TeamFormationData).Name));
        m_dynamicDatabase.CreateTable<TeamFormationData>();
        InsertObject(data);
        InsertObject(data.ManagerData);
        // The user's team and its players are written last, after the tables above exist.
        CreateInitialPlayerTeamTransaction(data.Team);
    }

    private void CreateInitialPlayerTeamTransaction(FullTeamData fullTeamData)
    {
        m_dynamicDatabase.Execute(DropIfExists("PlayerTeam"));
        m_dynamicDatabase.CreateTable<PlayerTeam>();
        // The team row goes in first, then its players into the dynamic PlayerData table that
        // LoadPlayerPlayers reads back.
        m_dynamicDatabase.Insert(fullTeamData);

        m_dynamicDatabase.Execute(DropIfExists("PlayerData"));
        m_dynamicDatabase.CreateTable<PlayerData>();
        m_dynamicDatabase.InsertAll(fullTeamData.Players);

        // Starts empty; SavePlayerPlayers fills it later through INSERT OR REPLACE.
        m_dynamicDatabase.Execute(DropIfExists("PlayerDynamicSaveData"));
        m_dynamicDatabase.CreateTable<PlayerDynamicSaveData>();

        m_dynamicDatabase.Execute(DropIfExists("PlayerStatModifications"));
        m_dynamicDatabase.CreateTable<PlayerDynamicInfo.PlayerStatModifications>();

        m_dynamicDatabase.Execute(DropIfExists(typeof(PlayerModification).Name));
        m_dynamicDatabase.CreateTable<PlayerModification>();
    }
    #region Player - Save

    public CareerPlayerData LoadPlayerData()
    {
        bool found = false;
        // The table holds the one career record, so the first row is taken.
        CareerPlayerData data = m_dynamicDatabase.QueryFirstRecord<CareerPlayerData>(out found, "SELECT * FROM CareerPlayerData");
        return found ? data : null;
    }
    public ManagerData LoadManagerData()
    {
        bool found = false;
        ManagerData data = m_dynamicDatabase.QueryFirstRecord<ManagerData>(out found, "SELECT * FROM ManagerData");
        return found ? data : null;
    }
    /// <summary>
    /// Loads the summary data to current season.
    /// </summary>
    /// <returns>The summary data.</returns>
    public SummaryData LoadSummaryData(int season)
    {
        bool found = false;
        // Only the non-archived summary of the given season is returned.
        SummaryData data = m_dynamicDatabase.QueryFirstRecord<SummaryData>(out found, "SELECT * FROM SummaryData WHERE seasonNumber = ? AND isArchived=0", season);
        return found ? data : null;
    }
    public List<InventoryItemData> LoadInventoryData()
    {
        // The table name comes from the type's name.
        return m_dynamicDatabase.Query<InventoryItemData>("SELECT * FROM " + typeof(InventoryItemData).Name);
    }
    public List<InterestedPlayer> LoadInterestedPlayerData()
    {
        return m_dynamicDatabase.Query<InterestedPlayer>("SELECT * FROM " + typeof(InterestedPlayer).Name);
    }
    public void SavePlayerTeam(PlayerTeam data)
    {
        // The team update and all player writes commit together.
        m_dynamicDatabase.BeginTransaction();
        UpdateObject(data);
        SavePlayerPlayers(data.Players);
        m_dynamicDatabase.Commit();
    }
    private void SavePlayerPlayers(List<PlayerData> players)
    {
        // Updates the player rows, then writes each player's dynamic info as a save record with
        // INSERT OR REPLACE; players without DynamicInfo are skipped.
        UpdateObjects(players);
        foreach (PlayerData player in players)
        {
            if (player.DynamicInfo != null)
            {
                InsertOrReplace(player.DynamicInfo.CreateSaveData());
            }
        }
    }
    #endregion // Player - Save
    #region Player - Load
    /// <summary>
    /// Loads the coach from save data.
    /// </summary>
    /// <returns>The coach.</returns>
    /// <param name="coachId">Coach identifier.</param>
    public Coach LoadCoach(int coachId)
    {
        bool found = false;
        // Matched on the coachId column.
        Coach result = m_dynamicDatabase.QueryFirstRecord<Coach>(out found, "SELECT * FROM Coach WHERE coachId = " + coachId);
        return found ? result : null;
    }
    /// <summary>
    /// Loads the player's team from save.
    /// </summary>
    /// <returns>The player team.</returns>
    public PlayerTeam LoadPlayerTeam()
    {
        bool found = false;
        PlayerTeam result = m_dynamicDatabase.QueryFirstRecord<PlayerTeam>(out found, "SELECT * FROM PlayerTeam");
        return found ? result : null;
    }

    /// <summary>
    /// Loads the players from save.
    /// Does not load their dynamic data as they should be loaded in a seperate request.
    /// </summary>
    /// <returns>The player players.</returns>
    public List<PlayerData> LoadPlayerPlayers()
    {
        // Sorted like GetPlayersOfTeam, by startPosition descending.
        return m_dynamicDatabase.Query<PlayerData>("SELECT * FROM PlayerData ORDER BY startPosition DESC");
    }

    public void RemovePlayerData(int playerId)
    {
        // Removes the player from all four player tables, one statement each and without a
        // transaction here.
        m_dynamicDatabase.Execute("DELETE FROM PlayerData WHERE id = ?", playerId);
        m_dynamicDatabase.Execute("DELETE FROM PlayerDynamicSaveData WHERE id = ?", playerId);
        m_dynamicDatabase.Execute("DELETE FROM PlayerModification WHERE playerId = ?", playerId);
        m_dynamicDatabase.Execute("DELETE FROM ReplacementPlayerData WHERE id = ?", playerId);
    }

    public PlayerDynamicSaveData GetFirstDynamcSaveData()
    {
        bool found = false;
        // Takes the first row with no ordering.
        PlayerDynamicSaveData data = m_dynamicDatabase.QueryFirstRecord<PlayerDynamicSaveData>(out found, "SELECT * FROM PlayerDynamicSaveData ");
        return found ? data : null;
    }

    public PlayerDynamicSaveData LoadPlayerDynamicSaveData(int playerId)
    {
        bool found = false;
        PlayerDynamicSaveData result = m_dynamicDatabase.QueryFirstRecord<PlayerDynamicSaveData>(out found, "SELECT * FROM PlayerDynamicSaveData WHERE id = " + playerId);
        return found ? result : null;
    }
    public List<PlayerDynamicSaveData> GetPlayerDynamicSaveData(int teamId)
    {
        // Returns the dynamic save records of every player with this teamId.
        return m_dynamicDatabase.Query<PlayerDynamicSaveData>("SELECT * FROM PlayerDynamicSaveData WHERE teamId = " + teamId);
    }

    public PlayerDynamicInfo.PlayerStatModifications GetPlayerStatMods(int playerId)
    {
        bool found = false;
        // Returns the first modification row for the player, or null.
        PlayerDynamicInfo.PlayerStatModifications info = m_dynamicDatabase.QueryFirstRecord<PlayerDynamicInfo.PlayerStatModifications>(out found, "SELECT * FROM PlayerStatModifications WHERE playerId = ?", playerId);
        return found ? info : null;
    }
    public void DeletePlayerStatMod(int playerId)
    {
        m_dynamicDatabase.Execute("DELETE FROM PlayerStatModifications WHERE playerId = ?", playerId);
    }
    #endregion // Player - Load
    #endregion // Player

    #region Schedule
    public void CreateInitialScheduleTransaction()
    {
        // Drops the fixture, match-up and incident tables and recreates them from the current
        // mappings, so a new career's IncidentData already has the columns SafetyCheck adds to
        // older saves.
        m_dynamicDatabase.Execute(DropIfExists("Fixtures"));
        m_dynamicDatabase.Execute(DropIfExists("MatchUp"));
        m_dynamicDatabase.Execute(DropIfExists("IncidentData"));
        m_dynamicDatabase.CreateTable<IncidentData>();
        m_dynamicDatabase.CreateTable<Fixtures>();
        m_dynamicDatabase.CreateTable<MatchUp>();
    }
    public void SaveFixtures(List<Fixtures> fixtures, bool insert)
    {
        // Flattens each fixture's MatchUps into one list, then writes all fixtures and then all
        // match-ups in a single transaction, inserting or updating according to insert.
        List<Fixtures> fixturesToSave = new List<Fixtures>();
        List<MatchUp> matchUpToSave = new List<MatchUp>();
        foreach (Fixtures fixture in fixtures)
        {
            fixturesToSave.Add(fixture);
            matchUpToSave.AddRange(fixture.MatchUps);
        }
        m_dynamicDatabase.BeginTransaction();
        if (insert)
        {
            InsertObjects(fixturesToSave);
            InsertObjects(matchUpToSave);
        }
        else
        {
            UpdateObjects(fixturesToSave);
            UpdateObjects(matchUpToSave);
        }
        m_dynamicDatabase.Commit();
    }
    public List<Fixtures> LoadFixtures(int competitionId)
    {
        return m_dynamicDatabase.Query<Fixtures>("SELECT * FROM Fixtures WHERE competitionId = ?", competitionId);
    }
    public List<MatchUp> LoadMatchUps(int weekNum, int competitionId)
    {
        // Both filters are bound, competition first and week second.
        return m_dynamicDatabase.Query<MatchUp>("SELECT * FROM MatchUp WHERE competitionId = ? AND weekNum = ?", competitionId, weekNum);
    }
    public void ClearFixtures(SortedList<int, Fixtures> fixtures)
    {
        m_dynamicDatabase.BeginTransaction();
        // SortedList.Values runs in key order; for each fixture any linked incident is deleted
        // first, then its match-ups, then the fixture itself, all in one transaction.
        foreach (Fixtures fixture in fixtures.Values)
        {
            if (fixture.HasIncident)
            {
                DeleteSavedIncident(fixture.incidentId);
            }
            foreach (MatchUp matchUp in fixture.MatchUps)
            {
                DeleteObject(matchUp);
            }
            DeleteObject(fixture);
        }
        m_dynamicDatabase.Commit();
    }
    #endregion
    #region Incidents
    /// <summary>
    /// Gets an incident from the static database.
    /// </summary>
    /// <returns>The incident.</returns>
    /// <param name="incidentId">Incident identifier.</param>
    public IncidentData GetIncident(int incidentId)
    {
        bool found;
        // Reads from the static incident table, whereas GetSavedIncident reads the dynamic copy.
        IncidentData data = m_staticDatabase.QueryFirstRecord<IncidentData>(out found, "SELECT * FROM IncidentData WHERE id = ?", incidentId);
        return found ? data : null;
    }

    public List<IncidentData> GetIncidentType(IncidentData.EIncidentType type)
    {
        // The enum is passed as the bound value for incidentType.
        return m_staticDatabase.Query<IncidentData>("SELECT * FROM IncidentData WHERE incidentType = ?", type);
    }
    /// <summary>
    /// Gets an incident from the dynamic database.
    /// </summary>
    /// <returns>The incident.</returns>
    /// <param name="incidentId">Incident identifier.</param>
    public IncidentData GetSavedIncident(int incidentId)
    {
        bool found;
        IncidentData data = m_dynamicDatabase.QueryFirstRecord<IncidentData>(out found, "SELECT * FROM IncidentData WHERE id = ?", incidentId);
        return found ? data : null;
    }
    public List<IncidentData> GetRandomIncidentList(int leagueRank, string[] skipIds = null)
    {
        // levelPreReq 0 admits an incident at any rank; the 99 bound limits incidentType to values
        // below it.
        string query = "SELECT * FROM IncidentData WHERE (levelPreReq = 0 OR levelPreReq = ?) AND incidentType < ?";
        List<object> args = new List<object> { leagueRank, 99 };
        if (skipIds != null && skipIds.Length > 0)
        {
            // Skip ids are bound through generated placeholders, for example two ids give "NOT IN
            // (?,?)".
            query += " AND id NOT IN (" + Placeholders(skipIds.Length) + ")";
            foreach (string skipId in skipIds)
            {
                args.Add(skipId);
            }
        }
        return m_staticDatabase.Query<IncidentData>(query, args.ToArray());
    }
    /// <summary>
    /// Gets a random incident of a given type.
    /// </summary>
    /// <returns>The incident.</returns>
    /// <param name="type">Type.</param>
    /// <param name="skipIds">Skip identifiers.</param>
    public IncidentData GetRandomIncident(int leagueRank, IncidentData.EIncidentType type, string[] skipIds = null)
    {
        string query = "SELECT * FROM IncidentData WHERE (levelPreReq = 0 OR levelPreReq = ?) AND incidentType = ?";
        List<object> args = new List<object> { leagueRank, (int)type };
        if (skipIds != null && skipIds.Length > 0)
        {
            query += " AND id NOT IN (" + Placeholders(skipIds.Length) + ")";
            foreach (string skipId in skipIds)
            {
                args.Add(skipId);
            }
        }
        // Random order with LIMIT 1 picks one qualifying incident; found is not checked.
        query += " ORDER BY RANDOM() LIMIT 1";

        bool found;
        return m_staticDatabase.QueryFirstRecord<IncidentData>(out found, query, args.ToArray());
    }
    /// <summary>
    /// Gets the player skill modifier for a given incident.
    /// </summary>
    /// <returns>The skill modifier for incident.</returns>
    /// <param name="incidentId">Incident identifier.</param>
    public List<PlayerSkillModifierData> GetSkillModifierForIncident(int incidentId)
    {
        // Matched on the incidentLink column.
        return m_staticDatabase.Query<PlayerSkillModifierData>("SELECT * FROM PlayerSkillModifierData WHERE incidentLink = ?", incidentId);
    }

    public bool IsIncidentPlayedOut(int incidentId)
    {
        // Counts matching rows in the dynamic incident table, so any saved copy of the incident
        // counts as played out.
        TableQuery<IncidentData> incidents = m_dynamicDatabase.Table<IncidentData>().Where(i => i.id == incidentId);
        return incidents.Count() > 0;
    }
    public IncidentData LoadIncident(int incidentId)
    {
        bool found = false;
        IncidentData result = m_dynamicDatabase.QueryFirstRecord<IncidentData>(out found, "SELECT * FROM IncidentData WHERE id = " + incidentId);
        return found ? result : null;
    }
    /// <summary>
    /// Gets all incidents from the static data.
    /// </summary>
    /// <returns>The all incidents.</returns>
    public List<IncidentData> GetAllIncidents()
    {
        return m_staticDatabase.Query<IncidentData>("SELECT * FROM IncidentData");
    }
    public List<IncidentData> GetActiveIncidents()
    {
        // Incidents whose remaining duration is above 0.
        return this.m_dynamicDatabase.Query<IncidentData>("SELECT * FROM IncidentData WHERE incidentDuration > 0");
    }

    public List<IncidentData> GetUnansweredIncidents()
    {
        // A response value of -1 marks an incident still waiting for an answer.
        return this.m_dynamicDatabase.Query<IncidentData>("SELECT * FROM IncidentData WHERE incidentResponse = -1");
    }
    /// <summary>
    /// Gets all incidents that were triggered by the user.
    /// This includes incidents that have been played out as well as incidents that are still to be played by the user.
    /// </summary>
    /// <returns>The triggered incidents.</returns>
    public IncidentData GetTriggeredIncident(int id)
    {
        bool found = false;
        IncidentData incident = m_dynamicDatabase.QueryFirstRecord<IncidentData>(out found, "SELECT * FROM IncidentData WHERE id = ?", id);
        return found ? incident : null;
    }
    /// <summary>
    /// Deletes an incident from save data. 
    /// </summary>
    /// <param name="incidentId">Incident identifier.</param>
    public void DeleteSavedIncident(int incidentId)
    {
        m_dynamicDatabase.Execute("DELETE FROM IncidentData WHERE id = ?", incidentId);
    }
    #endregion
    #region Standings
    /// <summary>
    /// Saves all standing entries into the standings table.
    /// </summary>
    /// <param name="entries">Entries.</param>
    public void SaveAllStandingEntries(List<StandingsEntry> entries)
    {
        // Inserts the entries without opening a transaction here.
        InsertObjects(entries);

    }
    /// <summary>
    /// Updates the standings entries.
    /// </summary>
    /// <param name="entries">Entries.</param>
    public void UpdateStandingsEntries(List<StandingsEntry> entries)
    {
        m_dynamicDatabase.BeginTransaction();
        foreach (StandingsEntry entry in entries)
        {
            // Each entry supplies its own UPDATE statement through GetUpdateSQL, and all of them
            // commit in one transaction.
            m_dynamicDatabase.Execute(entry.GetUpdateSQL());
        }
        m_dynamicDatabase.Commit();
    }
    public List<StandingsEntry> GetStandingsEntries(int competitionId)
    {
        return m_dynamicDatabase.Query<StandingsEntry>("SELECT * FROM StandingsEntry WHERE competitionId = ? ", competitionId);
    }
    public List<StandingsEntry> GetStandingsEntries(int competitionId, int groupId)
    {
        return m_dynamicDatabase.Query<StandingsEntry>("SELECT * FROM StandingsEntry WHERE competitionId = ? AND groupId = ?", competitionId, groupId);
    }
    public void ClearStandingEntries(int competitionId, int groupId = -1)
    {
        // The default groupId of -1 clears the whole competition rather than one group.
        if (groupId > -1)
        {
            m_dynamicDatabase.Execute("DELETE FROM StandingsEntry WHERE competitionId = ? AND groupId = ?", competitionId, groupId);
        }
        else
        {
            m_dynamicDatabase.Execute("DELETE FROM StandingsEntry WHERE competitionId = ?", competitionId);
        }
    }
    #endregion
    #region FillerTeams
    /// <summary>
    /// Gets the first available filler team id.
    /// </summary>
    /// <returns>The first available filler team identifier.</returns>
    public int GetFirstAvailableFillerTeamId()
    {
        // Returns the smallest filler team id minus one, so a smallest id of -3 gives -4; an empty
        // table gives -1, so ids taken from this run -1, -2, -3 as teams are added.
        SimpleDataTable table = m_dynamicDatabase.QueryGeneric("SELECT id FROM FillerTeamData ORDER BY id ASC LIMIT 1");
        if (table == null || table.rows.Count == 0)
        {
            return -1; //0 is used to filter out error data.
        }
        return Convert.ToInt32(table.rows[0].fields[0]) - 1;
    }
    public int GetFirstAvailableFillerPlayerId()
    {
        SimpleDataTable table = m_dynamicDatabase.QueryGeneric("SELECT id FROM FillerPlayerData ORDER BY id ASC LIMIT 1");
        if (table == null || table.rows.Count == 0)
        {
            return -1; //0 is used to filter out error data.
        }
        // Same rule as for filler teams, applied to FillerPlayerData ids.
        return Convert.ToInt32(table.rows[0].fields[0]) - 1;
    }
    public List<FillerTeamData> GetFillerTeams(int cupType, int count, int competitionId, int countryId = -1)
    {
        // get random team data for team details
        List<FillerTeamData> teamInfoList = this.m_staticDatabase.Query<FillerTeamData>("SELECT * FROM TeamData WHERE cupType=0" + (countryId > -1?" AND countryId=" + countryId:string.Empty) + 
                                                                                 " ORDER BY RANDOM() LIMIT " + count);

        foreach (FillerTeamData data in teamInfoList)
        {
            // Flags each template as a filler team before it is returned.
            data.isFillerTeam = true;
        }

        // get the names of any teams that are currently in this competition so we don't accidentally add a duplicate team
        List<TeamData> existingTeamList = this.m_dynamicDatabase.Query<TeamData>("SELECT t.name FROM FillerTeamData t, TeamCompetitionMapping tm WHERE tm.competitionId = ? AND tm.teamId < 0 AND t.id=tm.teamId", competitionId);
        List<string> existingNameList = new List<string>();
        foreach (var existingTeam in existingTeamList)
        {
            existingNameList.Add(existingTeam.name);
        }

        // get team names
        SimpleDataTable namesTable = this.m_staticDatabase.QueryGeneric("SELECT name FROM TeamNames" + (competitionId > -1 || existingNameList.Count > 0 ? " WHERE " : string.Empty) +
                                                                       (competitionId > -1?" competitionId=" + competitionId:string.Empty) + 
                                                                        ((competitionId > -1 && existingNameList.Count > 0)?" AND ":string.Empty) + 
                                                                        ((existingNameList.Count > 0)?" name NOT IN (" + Placeholders(existingNameList.Count) + ")": string.Empty) + 
                                                                        " ORDER BY RANDOM() LIMIT " + count, existingNameList.ToArray());
        bool hasEnoughRows = namesTable.rows.Count >= teamInfoList.Count;
        if (namesTable == null || !hasEnoughRows)
        {
            Debug.LogWarning("Failed to get the correct amount of name overrides!");
        }
        // Too few names only logs a warning; any team beyond the names drawn is called "Team" plus
        // its 1-based index, for example i = 0 gives "Team1".
        for (int i = 0; i < teamInfoList.Count; i++)
        {
            teamInfoList[i].name = Convert.ToString(i<namesTable.rows.Count?namesTable.rows[i].fields[0]:"Team"+(1+i));
        }
        return teamInfoList;
    }
    /// <summary>
    /// Adds the given filler teams into the dynamic database.
    /// </summary>
    /// <param name="teams">Teams.</param>
    public bool AddFillerTeams(List<FillerTeamData> teams)
    {
        // Every team must have at least one player before anything is inserted; on the first empty
        // team the open transaction is committed with nothing written and false is returned.
        m_dynamicDatabase.BeginTransaction();
        {
            foreach (var team in teams)
            {
                if (team.Players.Count == 0)
                {
                    Debug.LogError("Team: " + team.name + " does not have any player for filling!");
                    m_dynamicDatabase.Commit();
                    return false;
                }
            }
            InsertFillerTeams(teams);
        }
        m_dynamicDatabase.Commit();
        return true;
    }
    private void InsertFillerTeams(List<FillerTeamData> teams)
    {
        // Inserts the teams, then all their players wrapped as FillerPlayerData rows.
        m_dynamicDatabase.InsertAll(teams);
        List <FillerPlayerData> playerData = new List<FillerPlayerData>();
        foreach (FillerTeamData team in teams)
        {
            foreach (var player in team.Players)
            {
                playerData.Add(new FillerPlayerData(player));
            }
        }
        m_dynamicDatabase.InsertAll(playerData);
    }
    public void RemoveFillerTeam(int teamId)
    {
        // Removes the team row and all of its filler players.
        m_dynamicDatabase.Execute("DELETE FROM FillerTeamData WHERE id=" + teamId);
        m_dynamicDatabase.Execute("DELETE FROM FillerPlayerData WHERE teamId=" + teamId);
    }
    public void ClearFillerDataTables()
    {
        // Empties both filler tables but keeps them for further use.
        m_dynamicDatabase.Execute("DELETE FROM FillerTeamData;");
        m_dynamicDatabase.Execute("DELETE FROM FillerPlayerData;");
    }


    #endregion
    #region Performance
    /// <summary>
    /// Opens a transaction on the dynamic database; EndTransaction commits it, so the two calls
    /// must be paired.
    /// </summary>
    public void BeginTransaction()
    {
        m_dynamicDatabase.BeginTransaction();
    }
    public void EndTransaction()
    {
        m_dynamicDatabase.Commit();
    }
    #endregion
    #region Misc
    private string DropIfExists(string tableName)
    {
        // Quotes the table name, so "Fixtures" gives DROP TABLE IF EXISTS "Fixtures".
        return string.Format("DROP TABLE IF EXISTS \"{0}\"", tableName);
    }
    private string Placeholders(int count)
    {
        // Returns one "?" per value joined by commas, for example 3 gives "?,?,?" and 0 gives an
        // empty string.
        string[] marks = new string[count];
        for (int i = 0; i < count; i++)
        {
            marks[i] = "?";
        }
        return string.Join(",", marks);
    }
    #endregion
}
