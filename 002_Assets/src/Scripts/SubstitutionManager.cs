using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The SubstitutionManager is responsible for keeping track of substitutions during a game.
/// </summary>
public static class SubstitutionManager
{
    /// <summary>
    /// Per-team limit. Counts rise when a substitution becomes pending, not when it is carried out,
    /// so HomeTeamSubsLeft already excludes queued ones.
    /// </summary>
    const int c_substitutionLimit = 3;

    static Player m_pendingFieldPlayer = null;
    static Player m_pendingBenchedPlayer = null;
    static int m_homeTeamSubstitutions = 0;
    static int m_awayTeamSubstitutions = 0;
    /// <summary>
    /// Null outside a started substitution. GetSubstitution, DoSubstitution and player registration
    /// dereference it, so StartSubstitution must run first.
    /// </summary>
    static Dictionary<Player, Player> m_pendingSubstitutions = null;
    /// <summary>
    /// Created on the first start and kept across substitutions until ResetSubstitutionManager.
    /// HasPlayerBeenSubstituted needs it to exist.
    /// </summary>
    static List<Player> m_substitutedPlayers = null;
    static bool m_silience = false;

    /// <summary>
    /// Event that that's run when a substitution is started.
    /// </summary>
    public static event Action<Team> EventSubstitutionStart;

    /// <summary>
    /// Event that's run when a substitution has been readied.
    /// </summary>
    public static event Action<Player> EventSubstitutionReady;

    /// <summary>
    /// Event that's run when a substitution is finished.
    /// </summary>
    public static event Action<Team> EventSubstitutionDone;

    /// <summary>
    /// Wether a substitution has been requested, to start on stoppage
    /// </summary>
    public static bool IsSubstitutionRequested { get; private set; }

    /// <summary>
    /// Wether there's a substitution started
    /// </summary>
    public static bool IsSubstitutionStarted { get; private set; }

    /// <summary>
    /// If at least one player has been selected
    /// </summary>
    public static bool HasPlayersSelected
    {
        get { return m_pendingFieldPlayer != null || m_pendingBenchedPlayer != null; }
    }

    /// <summary>
    /// If both a field and a bench player is selected
    /// </summary>
    public static bool HasSelectedBothPlayers
    {
        get { return m_pendingFieldPlayer != null && m_pendingBenchedPlayer != null; }
    }

    /// <summary>
    /// Number of substitutions left for each team
    /// </summary>
    public static int HomeTeamSubsLeft { get { return c_substitutionLimit - m_homeTeamSubstitutions; } }
    public static int AwayTeamSubsLeft { get { return c_substitutionLimit - m_awayTeamSubstitutions; } }

    /// <summary>
    /// Relies on Player converting to bool: true while a player is selected.
    /// </summary>
    public static bool SelectedFieldPlayer { get { return m_pendingFieldPlayer; } }
    public static bool SelectedBenchedPlayer { get { return m_pendingBenchedPlayer; } }

    // Getters exposed for substitution window to do visual update when showing the window upon game re-entry.
    public static Dictionary<Player, Player> PendingSubstitutions { get { return m_pendingSubstitutions; } }

    /// <summary>
    /// Request a substitution to be made on next stoppage.
    /// </summary>
    public static bool RequestSubstitution()
    {
        // Without a GameManager the request is refused and any earlier request is cleared.
        if (!GameManager.HasInstance)
            return IsSubstitutionRequested = false;

        SequenceOverseer seqOverseer = GameManager.Instance.GetSequenceOverseer;

        // If the game is running and we're in a regular time period the request is queued instead
        bool queue = seqOverseer.IsRunningAnySequence && seqOverseer.ActiveSequence.IsRegularSequence;
        // Only queued while a regular sequence is running; otherwise just the flag is set.
        if (queue)       
            GameManager.Instance.GetSequenceOverseer.QueueSequence(ESequenceType.Substitution, GenerateSubstitutionParams());

        IsSubstitutionRequested = true;
        return IsSubstitutionRequested;
    }

    public static void CancelRequest()
    {
        IsSubstitutionRequested = false;
    }

    /// <summary>
    /// Start a substitution. Broadcast use allower to
    /// select players.
    /// </summary>
    /// <param name="silence">won't broadcast events if silence</param>
    public static void StartSubstitution(bool silence=false)
    {
        Team playerTeam = TeamManager.Instance.PlayerControlledTeam;

        // Each start begins with an empty pending map, dropping anything left over.
        m_pendingSubstitutions = new Dictionary<Player, Player>();
        if(m_substitutedPlayers == null)
        {
            m_substitutedPlayers = new List<Player>();
        }

        IsSubstitutionStarted = true;

        // Silence also reaches SubstitutionDone and the SubstitutePlayer call.
        // EventSubstitutionReady is raised regardless.
        m_silience = silence;
        if (!m_silience)
        {
            if(EventSubstitutionStart != null)
            {
                EventSubstitutionStart(playerTeam);
            }
        }
    }

    /// <summary>
    /// Ends the substitution and broadcasts that it's done.
    /// </summary>
    public static void SubstitutionDone()
    {
        Team playerTeam = TeamManager.Instance.PlayerControlledTeam;

        IsSubstitutionStarted = false;
        IsSubstitutionRequested = false;

        if (m_silience == false)
        {
            if (EventSubstitutionDone != null)
            {
                EventSubstitutionDone(playerTeam);
            }
        }

        // Selections and the pending map are cleared. Used counts and substituted players persist.
        ClearPending();

        m_pendingSubstitutions = null;
    }

    /// <summary>
    /// Generates substitution params for sequence manager queue, based on player controlled team.
    /// </summary>
    public static TeamAndPositionParams GenerateSubstitutionParams()
    {
        Vector2 benchPosition = (TeamManager.Instance.HomeTeam == TeamManager.Instance.PlayerControlledTeam) ? GameGlobals.Pitch.HomeTeamBenchPosition : GameGlobals.Pitch.AwayTeamBenchPosition;
        return new TeamAndPositionParams(TeamManager.Instance.PlayerControlledTeam, benchPosition);
    }

    /// <summary>
    /// Registe a field player for selection.
    /// </summary>
    public static void RegisterFieldPlayer(Player fieldPlayer)
    {
        // Only pending pairs are checked. A new valid selection replaces the previous one.
        if (IsPlayerAlreadyQueued(fieldPlayer, true))
        {
            Debug.LogError("Field player already queued for substitution");
        }
        else
        {
            m_pendingFieldPlayer = fieldPlayer;
        }
    }

    /// <summary>
    /// Register a benched player for selection.
    /// </summary>
    public static void RegisterBenchedPlayer(Player benchedPlayer)
    {
        if (IsPlayerAlreadyQueued(benchedPlayer, false))
        {
            Debug.LogError("Benched player already queued for substitution");
        }
        else
        {
            m_pendingBenchedPlayer = benchedPlayer;
        }
    }

    /// <summary>
    /// Registers a substitution as pending
    /// </summary>
    static void AddSubstitution(Player fieldPlayer, Player benchedPlayer)
    {
        // Add throws if this field player already has a pending entry; the registration checks
        // guard against that.
        m_pendingSubstitutions.Add(fieldPlayer, benchedPlayer);
        if (fieldPlayer.Team == TeamManager.Instance.HomeTeam)
            m_homeTeamSubstitutions++;
        else
            m_awayTeamSubstitutions++;
    }

    /// <summary>
    /// Gets the pending substitute for a specific field player.
    /// </summary>
    public static bool GetSubstitution(Player fieldPlayer, out Player benchedPlayer)
    {
        benchedPlayer = null;
        return m_pendingSubstitutions.TryGetValue(fieldPlayer, out benchedPlayer);
    }

    /// <summary>
    /// Registers a substitution as done
    /// </summary>
    public static Player DoSubstitution(Player fieldPlayer)
    {
        Player benchPlayer = null;
        if (m_pendingSubstitutions.TryGetValue(fieldPlayer, out benchPlayer))
        {
            Team team = fieldPlayer.Team;

            // Perform actual substitution in game.
            team.SubstitutePlayer(fieldPlayer, benchPlayer, m_silience);
            m_substitutedPlayers.Add(fieldPlayer);

            RemoveSubstitution(fieldPlayer);

            // The count includes pairs still pending. This only finishes on its own when the team
            // has used all 3 and none remain pending. Below the limit, the caller must call
            // SubstitutionDone.
            int subsCount = (team == TeamManager.Instance.HomeTeam) ? m_homeTeamSubstitutions : m_awayTeamSubstitutions; 

            if (subsCount >= c_substitutionLimit && m_pendingSubstitutions.Count == 0)
            {
                SubstitutionDone();
            }
        }

        // Null when the field player had no pending substitute.
        return benchPlayer;
    }

    /// <summary>
    /// Remove a pending substitution.
    /// </summary>
    static void RemoveSubstitution(Player fieldPlayer)
    {
        m_pendingSubstitutions.Remove(fieldPlayer);
    }

    /// <summary>
    /// Checks if all players for a substitution has been registered.
    /// </summary>
    static bool IsSubstitutionPrepared()
    {
        return m_pendingFieldPlayer != null && m_pendingBenchedPlayer != null;
    }

    /// <summary>
    /// Verifies that a player is not registered in the pending substitutions map, as key for field players or as value for benched players
    /// </summary>
    static bool IsPlayerAlreadyQueued(Player player, bool isFieldPlayer)
    {
        foreach (KeyValuePair<Player, Player> kvp in m_pendingSubstitutions)
        {
            if (isFieldPlayer && kvp.Key == player)
                return true;
            else if (!isFieldPlayer && kvp.Value == player)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Checks if a player has been substituted
    /// </summary>
    public static bool HasPlayerBeenSubstituted(Player player)
    {
        return m_substitutedPlayers.Contains(player);
    }

    /// <summary>
    /// Returns true if a team has substitutions left.
    /// </summary>
    public static bool TeamHasSubstitutionLeft(bool homeTeam)
    {
        return homeTeam ? m_homeTeamSubstitutions < c_substitutionLimit : m_awayTeamSubstitutions < c_substitutionLimit;
    }

    /// <summary>
    /// Check wether we have what we need for a substitution to begin
    /// </summary>
    public static bool CheckForSubstitutionReady()
    {
        // Returns true whenever both are selected, even if the team was at its limit and nothing
        // was added. In that case the selections are kept.
        if (IsSubstitutionPrepared())
        {
            OnBothPlayersSelected();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Called when both players are selected
    /// </summary>
    static Player OnBothPlayersSelected()
    {
        // The limit is checked for the field player's team.
        int teamSubValue = (m_pendingFieldPlayer.Team == TeamManager.Instance.HomeTeam) ? m_homeTeamSubstitutions : m_awayTeamSubstitutions;

        if (teamSubValue >= c_substitutionLimit)
        {
            return null;
        }

        Player fieldPlayer = m_pendingFieldPlayer;

        AddSubstitution(m_pendingFieldPlayer, m_pendingBenchedPlayer);

        // Notify listeners that the substitution is on
        if (EventSubstitutionReady != null)
        {
            // Raised even when silenced. The selections are still set while listeners run.
            EventSubstitutionReady(m_pendingFieldPlayer);
        }

        ClearPending();

        return fieldPlayer;
    }

    public static void ClearPending()
    {
        m_pendingFieldPlayer = null;
        m_pendingBenchedPlayer = null;
    }

    /// <summary>
    /// Cleans up all fields and delegates
    /// </summary>
    public static void ResetSubstitutionManager()
    {
        // Also drops all event subscribers, so listeners must subscribe again. The pending map
        // stays null until the next start.
        m_homeTeamSubstitutions = 0;
        m_awayTeamSubstitutions = 0;

        m_pendingFieldPlayer = null;
        m_pendingBenchedPlayer = null;
        m_pendingSubstitutions = null;
        m_substitutedPlayers = null;

        IsSubstitutionRequested = false;
        IsSubstitutionStarted = false;

        EventSubstitutionStart = null;
        EventSubstitutionReady = null;
        EventSubstitutionDone = null;
    }
}
