/*
 * One row per player, keyed by playerId, in the dynamic database. LoadOrCreate reads the row and,
 * when asked, inserts a zeroed one for a player who has none. The Increment methods change only
 * the in-memory counts, which reach the database when SaveRecords writes them.
 */
using System.Collections.Generic;
using SimpleSQL;

/// <summary>
/// A career player's records: matches played, goals and assists.
/// </summary>
public class PlayerRecordData
{
    [PrimaryKey]
    public int playerId { get; set; }
    public int matchesPlayed { get; set; }
    public int goalsScored { get; set; }
    public int assists { get; set; }

    /// <summary>
    /// With createIfMissing false, no row is inserted for a missing player and the query's own
    /// result is returned as it stands.
    /// </summary>
    public static PlayerRecordData LoadOrCreate(int playerId, bool createIfMissing)
    {
        bool found;
        PlayerRecordData data = DatabaseManager.Instance.m_dynamicDatabase.QueryFirstRecord<PlayerRecordData>(out found, "SELECT * FROM PlayerRecordData WHERE playerId = ?", playerId);
        if (!found && createIfMissing)
        {
            // A new record starts with all three counts at zero and is inserted at once, so a
            // later SaveRecords updates an existing row.
            data = new PlayerRecordData { playerId = playerId };
            DatabaseManager.Instance.InsertObject(data);
        }
        return data;
    }

    /// <summary>
    /// All the records are written inside one transaction begun and ended by the DatabaseManager.
    /// </summary>
    public static void SaveRecords(List<PlayerRecordData> records)
    {
        DatabaseManager.Instance.BeginTransaction();
        DatabaseManager.Instance.UpdateObjects(records);
        DatabaseManager.Instance.EndTransaction();
    }

    public void IncrementMatchesPlayed()
    {
        ++matchesPlayed;
    }

    public void IncrementGoalsScored()
    {
        ++goalsScored;
    }

    public void IncrementAssists()
    {
        ++assists;
    }
}
