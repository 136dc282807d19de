using System.Collections.Generic;

/// <summary>
/// Puts the save's replacement players (ReplacementPlayerData) in place of the players they replaced in a team.
/// </summary>
public static class ReplacementPlayerManager
{
    public static void UpdateWithReplacementData(int teamId, List<PlayerData> players)
    {
        // Without a database instance or a list, the players are left as they are.
        if (!DatabaseManager.HasInstance || players == null)
            return;

        List<ReplacementPlayerData> replacements = DatabaseManager.Instance.m_dynamicDatabase.Query<ReplacementPlayerData>("SELECT * FROM ReplacementPlayerData WHERE teamId = ?", teamId);
        foreach (ReplacementPlayerData replacement in replacements)
        {
            // A replacement whose replaced player is not in the list is skipped. A match is
            // swapped in at the same index, so the order is kept.
            int index = players.FindIndex(p => p.id == replacement.replacedPlayerId);
            if (index >= 0)
                players[index] = replacement;
        }
    }
}
