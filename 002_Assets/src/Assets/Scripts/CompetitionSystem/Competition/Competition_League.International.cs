using System.Collections.Generic;

/// <summary>
/// The international half of LeagueCompetition: leagues between nations
/// </summary>
public partial class LeagueCompetition
{
   /// <summary>
   /// Nations' teams come in by the promotion mappings only (next season's promotions)
   /// </summary>
   private void GetInternationalTeams()
   {
      List<TeamData> teams = new List<TeamData>();
      AddNextSeasonPromotions(ref teams);
      // Teams are dealt out in turn: with 2 groups, teams 0, 2 and 4 go to the first group.
      for (int i = 0; i < teams.Count; ++i)
         m_competitionTeamPools[i % NumOfGroups].AddTeam(teams[i]);
   }
}
