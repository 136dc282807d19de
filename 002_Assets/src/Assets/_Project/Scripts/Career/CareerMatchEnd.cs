/*
 * Settles the career side of a just-finished match and leaves the breakdown in static fields for
 * later reads. Update decides win, draw or loss from goals and then penalty goals, records the
 * game in the summary, builds the cash award in stages from the current competition's earnings,
 * credits it, and then awards experience. Every field is overwritten on each call, so a later call
 * replaces the previous match's figures.
 */
using UnityEngine;

public static class CareerMatchEnd
{
    public static bool didWin;
    public static bool didDraw = false;
    public static int playMatchCash;
    public static int winMatchCash;
    public static int drawMatchCash;
    public static int managerLevelCash;
    public static int totalSponsorCash;
    public static int accountantBonus;
    public static int totalCash;
    public static int playMatchExp;
    public static int cleanSheetExp;
    public static int singleGoalBonus;
    public static int previousExperience;
    public static bool levelChanged;

    /// <summary>
    /// Either team's statistics can be passed in to replace the live GameManager statistics for
    /// that side.
    /// </summary>
    public static void Update(GameStatistics playerTeamStatsOverride = null, GameStatistics opponentTeamStatsOverride = null)
    {
        GameStatistics statsPlayer = (playerTeamStatsOverride == null) ? GameManager.Instance.PlayerControlledTeamStatistics : playerTeamStatsOverride;
        GameStatistics statsAI = (opponentTeamStatsOverride == null) ? GameManager.Instance.OpponentControlledTeamStatistics : opponentTeamStatsOverride;

        var playerData = CareerManager.PlayerData;
        var currentComp = CareerManager.GetCompetition(playerData.currentCompetitionId);
        var managerData = playerData.ManagerData;

        // These flags are static and survive between matches, so they are cleared first; a loss is
        // the case where both stay false.
        didDraw = false;
        didWin = false;

        if (statsPlayer.Goals > statsAI.Goals)
        {
            didWin = true;
        }
        else if (statsPlayer.Goals == statsAI.Goals)
        {
            // Level on goals falls to penalty goals; fewer penalty goals leaves both flags false,
            // counting as a loss.
            if (statsPlayer.PenaltyGoals > statsAI.PenaltyGoals)
            {
                didWin = true;
            }
            else if (statsPlayer.PenaltyGoals == statsAI.PenaltyGoals)
            {
                didDraw = true;
            }
        }

        playerData.SummaryData.UpdateWithGamePlayed(statsPlayer, statsAI);

        playMatchCash = currentComp.CurrencyEarnings.matchEarnings;
        winMatchCash = currentComp.CurrencyEarnings.winBonus;
        drawMatchCash = currentComp.CurrencyEarnings.drawBonus;
        managerLevelCash = 0;
        totalSponsorCash = 0;

        var boost = CareerManager.PlayerData.Accountant != null ? CareerManager.PlayerData.Accountant.MatchEarningsBoost : 0;
        // Sponsor cash is the accountant boost applied to the summed match, win and draw cash, and
        // the manager-level cut is one percent per level of that sum plus sponsor cash. Example:
        // match 100 plus win 50 is 150; boost 0.2 gives 30, total 180; at level 5 that adds 9, so
        // the total is 189.
        var totalMatchCashEarning = playMatchCash + (didWin ? winMatchCash : 0) + (didDraw ? drawMatchCash : 0);
        totalSponsorCash = Mathf.RoundToInt(totalMatchCashEarning * boost);

        totalCash = totalMatchCashEarning + totalSponsorCash;
        managerLevelCash = Mathf.RoundToInt(totalCash * managerData.level * 0.01f);
        totalCash += managerLevelCash;
        // The boost is stored as a whole percent, so 0.2 becomes 20.
        accountantBonus = Mathf.RoundToInt(boost * 100f);

        CareerManager.PlayerData.LastMatchMoneyEarn = totalCash;

        if (managerData != null)
        {
            managerData.IncreaseMoney(totalCash);
            AchievementHandler.RegisterCashEarned(totalCash);
        }

        if (managerData != null)
        {
            var expForNextLevel = ManagerData.GetExperienceForLevel(managerData.level + 1);
            var expForCurrentLevel = ManagerData.GetExperienceForLevel(managerData.level);

            playMatchExp = Mathf.RoundToInt(currentComp.ExperienceEarnings.matchExp);
            // The clean-sheet bonus is paid only when the opponent scored no goals.
            cleanSheetExp = Mathf.RoundToInt(statsAI.Goals > 0 ? 0 : currentComp.ExperienceEarnings.cleanSheetBonusExp);
            singleGoalBonus = Mathf.RoundToInt(currentComp.ExperienceEarnings.goalBonusExp);

            // Holds the experience from before this match's award.
            previousExperience = managerData.experience;

            // The goal bonus is paid once per goal the player's team scored, so 3 goals at 10 each
            // adds 30.
            if (managerData.IncreaseExperience(playMatchExp + cleanSheetExp + singleGoalBonus * statsPlayer.Goals, out levelChanged))
            {
                expForCurrentLevel = expForNextLevel;
                expForNextLevel = ManagerData.GetExperienceForLevel(managerData.level + 1);
            }
        }
    }
}
