using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds our team data
/// </summary>
public class PlayerTeam : FullTeamData
{
   /// <summary>
   /// Creates the team data
   /// </summary>
   public PlayerTeam() : base() { }

   /// <summary>
   /// Whether this is the player's team or not
   /// </summary>
   public override bool IsPlayerTeam { get { return true; } }

   /// <summary>
   /// Saves our team to the database
   /// </summary>
   public void SavePlayerTeam()
   {
      // Saving is silently skipped when no database instance exists, so edits stay in memory only.
      if (!DatabaseManager.HasInstance)
         return;

      DatabaseManager.Instance.SavePlayerTeam(this);
   }

   public override FullTeamData GetFullTeamData()
   {
      // A PlayerTeam already carries the full data, so no separate object is built.
      return this;
   }

   /// <summary>
   /// Gets the best player in the team by skill sum
   /// </summary>
   public PlayerData GetBestPlayer(EFormationPosition? inPosition = null)
   {
      List<PlayerData> validPlayers = new List<PlayerData>();
      foreach (var p in Players)
      {
         if (!inPosition.HasValue || p.BestPosition == inPosition.Value)
            validPlayers.Add(p);
      }

      // Sorted descending by skill sum. List.Sort is unstable, so which of two equal players comes
      // first is not fixed. Returns null when no player matches the position.
      validPlayers.Sort((PlayerData p1, PlayerData p2) => { return p2.GetSkillSum().CompareTo(p1.GetSkillSum()); });

      return validPlayers.Count > 0 ? validPlayers[0] : null;
   }

   /// <summary>
   /// Adds a new youth player to the team based on param data and saves it to the team instance list
   /// </summary>
   public void AddNewTeamPlayer(PlayerData playerData, int valueChange = -1)
   {
      if (playerData != null)
      {
         // The team works on a copy, so the caller's object never joins it. The id is one above
         // the highest in this team.
         PlayerData newPlayer = new PlayerData(playerData);
         newPlayer.id = GetNewID();
         newPlayer.teamId = id;
         // -1 keeps the copied value; any value of 0 or more replaces it.
         if (valueChange > -1)
            newPlayer.value = valueChange;

         // reset the starting position so we don't have duplicate symmetry position issues in game (for now)
         newPlayer.startPosition = string.Empty;
         newPlayer.ParseStartPosition();
         Players.Add(newPlayer);
         newPlayer.SetFormations();

         // use our current formations on the newly fetched data
         newPlayer.LoadOrCreateDynamicInfo(true);

         // Inserted into the database only after id, team, position and dynamic info are set.
         DatabaseManager.Instance.InsertObject(newPlayer);
      }
      else
         Debug.LogError("Cannot add a player that's null!");
   }

   /// <summary>
   /// Removes a player from the team and database
   /// </summary>
   public void RemoveTeamPlayer(PlayerData playerData)
   {
      // The start position is read before removal so the vacated slot can be refilled. Substitutes
      // leave no slot, so nothing is refilled for them.
      string startPosition = playerData.startPosition;
      EFormationPosition position = playerData.StartPosition;

      DatabaseManager.Instance.RemovePlayerData(playerData.id);
      Players.Remove(playerData);

      if (position != EFormationPosition.Substitute)
      {
         if (position == EFormationPosition.GK)
            FillRemovedGKSlot(startPosition);
         else
            FillRemovedPlayerSlot(startPosition);
      }
   }

   /// <summary>
   /// Searches the team's players for starters who are valid GKs starters which can fill the param position
   /// </summary>
   private void FillRemovedGKSlot(string position)
   {
      // get the first valid potential starter (outfield player can play GK)
      PlayerData potential = null;
      // A natural GK among eligible substitutes ends the search at once. Otherwise the first
      // eligible outfield substitute is used. If nobody is eligible, the slot stays empty.
      foreach (PlayerData player in Players)
      {
         // get earliest player available but not suspended/ injured
         if (player.StartPosition == EFormationPosition.Substitute && player.DynamicInfo.Card == FoulCheck.ECardType.None && !player.DynamicInfo.IsInjured)
         {
            // best option if a valid GK (outfield player who can play GK is second best)
            if (player.BestPosition == EFormationPosition.GK)
            {
               player.startPosition = position;
               player.ParseStartPosition();
               return;
            }
            else if (potential == null)
               potential = player;
         }
      }

      // we found someone suitable for the role
      if (potential != null)
      {
         potential.startPosition = position;
         potential.ParseStartPosition();
         return;
      }
   }

   /// <summary>
   /// Searches the team's players for starters who are valid
   /// </summary>
   private void FillRemovedPlayerSlot(string position)
   {
      // get the first valid potential starter (outfield player can play GK)
      PlayerData potential = null;
      // A non-GK substitute ends the search at once. potential is overwritten on every eligible
      // GK, so the fallback is the last such GK in list order, not the first.
      foreach (PlayerData player in Players)
      {
         // get earliest player available but not suspended/ injured
         if (player.StartPosition == EFormationPosition.Substitute && player.DynamicInfo.Card == FoulCheck.ECardType.None && !player.DynamicInfo.IsInjured)
         {
            // best option if not a GK
            if (player.BestPosition != EFormationPosition.GK)
            {
               player.startPosition = position;
               player.ParseStartPosition();
               return;
            }
            // fine if a GK
            else
               potential = player;
         }
      }

      // we found someone suitable for the role
      if (potential != null)
      {
         potential.startPosition = position;
         potential.ParseStartPosition();
         return;
      }
   }

   /// <summary>
   /// Gets a new ID to provide a new player
   /// </summary>
   private int GetNewID()
   {
      // Highest id in this team plus one; an empty team yields 1. Ids are only unique within
      // Players.
      int newID = 0;
      foreach (PlayerData p in Players)
      {
         if (p.id > newID)
            newID = p.id;
      }

      return newID + 1;
   }

   /// <summary>
   /// Increments and applies stats changes (based on min-max for each player) - usually run once per season
   /// </summary>
   public void ApplyAgeing()
   {
      GameSettings.Settings settings = GameSettings.Current;
      List<PlayerData> retiredPlayers = new List<PlayerData>();
      List<PlayerData> increasePlayers = new List<PlayerData>();
      List<PlayerData> reducedPlayers = new List<PlayerData>();

      // work out who's retiring => min age is when the risk of retiring begins
      // max age is when any player as this age is going for sure into retirement
      foreach (PlayerData player in Players)
      {
         // VV IMPORTANT VV //
         ++player.age;

         // Age is raised before any check, so all thresholds apply to the new age. Losing stats
         // takes precedence over gaining, and a player can both lose stats and retire.
         if (player.age >= settings.ageingStartLoseStats)
         {
            ReduceStats(player);
            reducedPlayers.Add(player);
         }
         else if (player.age >= settings.ageingStartGainStats && player.age < settings.ageingEndGainStats)
         {
            // only improve players who played with us enough (incl. bench)
            if (player.DynamicInfo != null && player.DynamicInfo.Records != null && player.DynamicInfo.Records.matchesPlayed >= settings.ageingGainMinGames)
               increasePlayers.Add(player);
         }

         // Past ageingRetireMax retirement is certain. From ageingRetireMin it happens with
         // probability ageingRetireRisk, e.g. 0.2 retires about one in five eligible players.
         if (player.age > settings.ageingRetireMax ||
            (player.age >= settings.ageingRetireMin && UnityEngine.Random.Range(0f, 1f) <= settings.ageingRetireRisk))
         {
            retiredPlayers.Add(player);
         }
      }

      // may have retired too many players, remove some from the list and keep them as active as we have too many final
      while (retiredPlayers.Count > settings.ageingRetireMaxPlayers)
      {
         // Players dropped from the list at random stay in the team, even those past
         // ageingRetireMax.
         retiredPlayers.Remove(retiredPlayers.RandomElement());
      }

      // remove players going for retirement from the reduced list, also
      reducedPlayers.RemoveAll(p => retiredPlayers.Contains(p));

      // retire players => remove & add all to the one incident
      List<string> infoBody = new List<string>();
      // Retiring players were removed from reducedPlayers above, so the stats message lists only
      // players who stay. RemoveTeamPlayer also refills each retiree's starting slot from the
      // bench.
      for (int i = 0; i < retiredPlayers.Count; ++i)
      {
         PlayerData p = retiredPlayers[i];

         RemoveTeamPlayer(p);
         infoBody.Add(string.Format("{0} ({1})", p.GetFullName(), p.age));
      }

      if (infoBody.Count > 0)
      {
         string header = LanguageManager.Instance.GetTextValue("Ageing.IncidentHeader");
         // The single and multi formats differ only by key, and entries are joined one per line.
         string body = string.Format(LanguageManager.Instance.GetTextValue(infoBody.Count > 1 ? "Ageing.IncidentBodyFormatMulti" : "Ageing.IncidentBodyFormatSingle"), string.Join("\r\n", infoBody.ToArray()));
         CareerManager.AddInfoIncident(Incident.CreateIncident(IncidentData.EIncidentType.Ageing, IncidentData.EVisualStyle.GenericAppInfo, header, body));
      }

      // show increase/ decrease stats
      if (increasePlayers.Count > 0 || reducedPlayers.Count > 0)
      {
         string increase = String.Empty;
         if (increasePlayers.Count > 0)
         {
            // infoBody is reused across sections, so it is cleared before each.
            infoBody.Clear();
            string increasedStats = String.Empty;
            for (int i = 0; i < increasePlayers.Count; ++i)
            {
               PlayerData p = increasePlayers[i];

               // Raises one random stat and returns its localized name for the message.
               increasedStats = IncreaseStats(p);
               infoBody.Add(string.Format("{0} (+1 {1})", p.GetFullName(), increasedStats));
            }
            increase = string.Format(LanguageManager.Instance.GetTextValue("Ageing.StatsChange.Increase"), string.Join("\r\n", infoBody.ToArray()));
         }

         string decrease = String.Empty;
         if (reducedPlayers.Count > 0)
         {
            infoBody.Clear();

            for (int i = 0; i < reducedPlayers.Count; ++i)
            {
               PlayerData p = reducedPlayers[i];

               infoBody.Add(p.GetFullName());
            }
            decrease = string.Format(LanguageManager.Instance.GetTextValue("Ageing.StatsChange.Decrease"), string.Join("\r\n", infoBody.ToArray()));
         }

         // display message
         string header = LanguageManager.Instance.GetTextValue("Ageing.StatsChange.Header");
         string body = string.Format(LanguageManager.Instance.GetTextValue("Ageing.StatsChange.Body"), increase, decrease);
         CareerManager.AddInfoIncident(Incident.CreateIncident(IncidentData.EIncidentType.PlayerStatsChange, IncidentData.EVisualStyle.GenericAppInfo, header, body));
      }
   }

   /// <summary>
   /// Adds an incident to the career centre for the player to see and optionally sell players
   /// </summary>
   public void AddSellPlayersIncident()
   {
      CareerManager.AddInfoIncident(Incident.CreateIncident(new IncidentData()
      {
         incidentType = IncidentData.EIncidentType.SellPlayers,
         visualStyle = IncidentData.EVisualStyle.InternalTeamEmail,
         headerText = LanguageManager.Instance.GetTextValue("Incident.SellPlayer.Header"),
         description = LanguageManager.Instance.GetTextValue("Incident.SellPlayer.Body"),
         yesNoPrompt = true
      }, -1));
   }

   /// <summary>
   /// Reduces all of the player's stats by 1
   /// </summary>
   private void ReduceStats(PlayerData playerData)
   {
      // Every stat has a floor of 1.
      playerData.speed = Mathf.Max(1, playerData.speed - 1);
      playerData.strength = Mathf.Max(1, playerData.strength - 1);
      playerData.stamina = Mathf.Max(1, playerData.stamina - 1);
      playerData.tackling = Mathf.Max(1, playerData.tackling - 1);
      playerData.technique = Mathf.Max(1, playerData.technique - 1);
      playerData.passing = Mathf.Max(1, playerData.passing - 1);
      playerData.shooting = Mathf.Max(1, playerData.shooting - 1);
      playerData.heading = Mathf.Max(1, playerData.heading - 1);
      playerData.mentality = Mathf.Max(1, playerData.mentality - 1);
      playerData.flair = Mathf.Max(1, playerData.flair - 1);
   }

   /// <summary>
   /// Increases a single player's stat by 1 and returns the stat that was increased
   /// </summary>
   private string IncreaseStats(PlayerData playerData)
   {
      string stat = string.Empty;

      // chose random stat to improve
      switch (UnityEngine.Random.Range(0, 9))
      {
         case 0:
            playerData.speed = Mathf.Max(1, playerData.speed + 1);
            stat = "PlayerStats.Speed";
            break;
         case 1:
            playerData.strength = Mathf.Max(1, playerData.strength + 1);
            stat = "PlayerStats.Strength";
            break;
         case 2:
            playerData.stamina = Mathf.Max(1, playerData.stamina + 1);
            stat = "PlayerStats.Stamina";
            break;
         case 3:
            playerData.tackling = Mathf.Max(1, playerData.tackling + 1);
            stat = "PlayerStats.Tackling";
            break;
         case 4:
            playerData.technique = Mathf.Max(1, playerData.technique + 1);
            stat = "PlayerStats.Technique";
            break;
         case 5:
            playerData.passing = Mathf.Max(1, playerData.passing + 1);
            stat = "PlayerStats.Passing";
            break;
         case 6:
            playerData.shooting = Mathf.Max(1, playerData.shooting + 1);
            stat = "PlayerStats.Shooting";
            break;
         case 7:
            playerData.heading = Mathf.Max(1, playerData.heading + 1);
            stat = "PlayerStats.Heading";
            break;
         case 8:
            playerData.mentality = Mathf.Max(1, playerData.mentality + 1);
            stat = "PlayerStats.Mentality";
            break;
      }

      // correct the language strings format to work in this context
      stat = LanguageManager.Instance.GetTextValue(stat).ToLower();
      // Lowercase, then capitalise the first letter, e.g. "SHOOTING" becomes "Shooting".
      return char.ToUpper(stat[0]) + stat.Substring(1);
   }

   /// <summary>
   /// Increases the team's player's energy values
   /// </summary>
   public void IncreaseTeamEnergy(float energyModFactor)
   {
      // The sign of the factor is dropped; the method alone decides the direction.
      energyModFactor = Mathf.Abs(energyModFactor);

      foreach (PlayerData player in Players)
      {
         player.DynamicInfo.IncreaseEnergy(energyModFactor);
      }
   }

   /// <summary>
   /// Decreases the team's player's energy values
   /// </summary>
   public void DecreaseTeamEnergy(float energyModFactor)
   {
      energyModFactor = Mathf.Abs(energyModFactor);

      foreach (PlayerData player in Players)
      {
         player.DynamicInfo.DecreaseEnergy(energyModFactor);
      }
   }

   /// <summary>
   /// Sets a new team name and optionally saves it
   /// </summary>
   public void SetTeamName(string newName, bool save = false)
   {
      // Kept in memory only unless save is set.
      name = newName;
      if (save)
         SavePlayerTeam();
   }

   /// <summary>
   /// Sets a home kit shirt color and optionally saves it
   /// </summary>
   public void SetTeamHomeColor(string newColor, bool save = false)
   {
      homeKitShirt = newColor;
      if (save)
         SavePlayerTeam();
   }

   /// <summary>
   /// Adds as many youth players to fill empty formation slots
   /// </summary>
   public void FixInvalidSlotsWithYouthPlayers(List<EFormationPosition> positions)
   {
      // load the youth players
      List<PlayerData> youthPlayers = DatabaseManager.Instance.GetYouthPlayers(positions);

      // give them consecutive shirt numbers
      int shirtNumber = 12 - positions.Count;
      // Numbers count up from 12 minus the number of positions, e.g. 3 positions give 9, 10, 11.
      // Any youths beyond the number of positions go past 11.
      foreach (PlayerData youth in youthPlayers)
      {
         youth.shirtNumber = shirtNumber++;
      }

      // add to the list of players
      Players.AddRange(youthPlayers);
   }

   /// <summary>
   /// Gets rid of any youth players which have been added previously
   /// </summary>
   public void RevertYouthPlayersFix()
   {
      try
      {
         // Removal relies on the isYouthPlayer flag, not on the list added by
         // FixInvalidSlotsWithYouthPlayers.
         Players.RemoveAll(p => p.isYouthPlayer);
         if (ReplacedPlayers != null)
         {
            // reset player roles
            foreach (var replaced in ReplacedPlayers)
            {
               // Each replaced player gets back the start position stored with them. The map is
               // then dropped, so a repeat call only removes youth players.
               replaced.Key.StartPosition = replaced.Value;
            }

            ReplacedPlayers.Clear();
            ReplacedPlayers = null;
         }
      }
      catch (Exception e)
      {
         // Failures are logged and swallowed, and changes made before the exception stay.
         Debug.LogError("Failed to run RevertYouthPlayersFix! Error: " + e);
      }
   }
}
