/*
 * Turns game events into platform achievement reports through Unity's Social API. Awake creates
 * one persistent instance. Once the local user is authenticated, that instance caches the user's
 * achievements. Static Register methods and the in-match event handlers check the cache with
 * HasCompleted and call ReportAchievement for each threshold reached. StartGameTracking hooks the
 * goal, foul and sequence events for a match and StopGameTracking unhooks them, so the two calls
 * must be paired. Counters that must outlive a session are kept in PlayerPrefs: lifetime goals,
 * clean sheets, cash earned, and which shop items were bought.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Static entry points forward to the single object stored in instance. With no instance, every
/// completion check answers true and every report is dropped.
/// </summary>
public class AchievementHandler : MonoBehaviour
{
    /// <summary>
    /// Enum names also serve as cache keys: HasCompleted looks up cached achievements by the enum
    /// name, ignoring case.
    /// </summary>
    public enum EAchievement
    {
        TrainingScore,
        TrainingOneTwo,
        TrainingThroughBall,
        TrainingWatchAdvanced,
        TrainingComplete,
        ScoreGoal,
        Score5Goals,
        Score10Goals,
        ScoreHatrick,
        ScoreExtraTime,
        ScorePenalty,
        ScoreFreeKick,
        ScoreCornerKick,
        Score100GoalsInSeason,
        AttemptsOnGoal10,
        AttemptsOnGoal20,
        ReceiveRedCard,
        WinGame3InRow,
        WinGame10InRow,
        WinGameAllInSeason,
        WinLeagueGame,
        WinCupGame,
        WinCup,
        WinLeague,
        GetPromotion,
        GetIntoTopLeague,
        GetIntoChamps,
        GetIntoEuropa,
        CleanSheet,
        CleanSheet5,
        CleanSheet10,
        CompletePreseason,
        CompleteSeason,
        CompleteSeason5,
        ManagerLevelUp,
        ManagerLevel5,
        ManagerLevel15,
        ManagerLevel25,
        BuyCoach,
        BuyCoachIAP,
        BuyCoachEachType,
        BuyEnergy,
        BuyEnergyIAP,
        BuyEnergyEachType,
        UseEnergyHalfTime,
        BuyPlayer,
        BuyPlayer1M,
        BuyPlayer10M,
        BuyPlayer20M,
        Earn500K,
        Earn1M,
        Earn10M,
    }

    private static AchievementHandler instance = null;

    /// <summary>
    /// Only types listed here can be sent. ReportAchievement looks the type up here and returns
    /// without reporting when it has no entry, so a new enum value needs an entry before it has any
    /// effect.
    /// </summary>
    private static Dictionary<EAchievement, string> androidAchievementMappings = new Dictionary<EAchievement, string>() {
        {EAchievement.TrainingScore, "YOUR_ACHIEVEMENT_ID_TRAINING_SCORE"},
        {EAchievement.TrainingOneTwo, "YOUR_ACHIEVEMENT_ID_TRAINING_ONE_TWO"},
        {EAchievement.TrainingThroughBall, "YOUR_ACHIEVEMENT_ID_TRAINING_THROUGH_BALL"},
        {EAchievement.TrainingWatchAdvanced, "YOUR_ACHIEVEMENT_ID_TRAINING_WATCH_ADVANCED"},
        {EAchievement.TrainingComplete, "YOUR_ACHIEVEMENT_ID_TRAINING_COMPLETE"},
        {EAchievement.ScoreGoal, "YOUR_ACHIEVEMENT_ID_SCORE_GOAL"},
        {EAchievement.ScoreHatrick, "YOUR_ACHIEVEMENT_ID_SCORE_HATRICK"},
        {EAchievement.WinLeagueGame, "YOUR_ACHIEVEMENT_ID_WIN_LEAGUE_GAME"},
        {EAchievement.WinLeague, "YOUR_ACHIEVEMENT_ID_WIN_LEAGUE"},
        {EAchievement.ManagerLevel25, "YOUR_ACHIEVEMENT_ID_MANAGER_LEVEL_25"},
        }; 

    void Awake()
    {
        // The first instance survives scene loads. Any later copy destroys its own GameObject, so
        // the static instance and its cache stay unique.
        if (instance != null) {
            Destroy(gameObject);
        }
        else {
            instance = this;
            DontDestroyOnLoad(instance);
        }
    }

    /// <summary>
    /// Runs as a coroutine that polls once per frame until the local user is authenticated, then
    /// asks the platform for the user's achievements. A null result logs an error and leaves the
    /// cache empty; otherwise every returned entry is appended to achievements.
    /// </summary>
    IEnumerator Start()
    {
        while (!Social.localUser.authenticated) {
            yield return new WaitForEndOfFrame();
        }

        Social.LoadAchievements((IAchievement [] dataList) => {
            if (dataList == null) {
                Debug.LogError ("Failed to get achievements!");
                return;
            }

            Debug.LogError ("AH: Count: " + dataList.Length);
            foreach (IAchievement a in dataList) {
                Debug.LogError("AH: " + a.id);
            }

            achievements.AddRange (dataList);
        });
    }

    public static bool HasCompleted(EAchievement type)
    {
        // With no instance this returns true, which makes every Register method skip reporting.
        if (instance == null) {
            Debug.LogError ("No AchievementHandler! HasCompleted failed! Type: " + type.ToString());
            return true;
        }
        
        // Without an authenticated user the answer is also true, so nothing is reported before
        // sign-in.
        if (Social.localUser == null || !Social.localUser.authenticated) {
            return true;
        }

        string id = type.ToString();
        // Ids are compared without case, so TrainingScore matches a cached entry whose id is
        // "trainingscore".
        IAchievement result = instance.achievements.Find(a => (string.Compare(a.id, id, true) == 0));
        // A type that was never loaded or reported counts as not completed.
        if (result == null) {
            return false;
        }

        return result.completed;
    }

    /// <summary>
    /// progress is the percentage sent to the platform, 100 by default. Each call asks for
    /// authentication first and does all its work in the callback, whatever the authentication
    /// result.
    /// </summary>
    public static void ReportAchievement(EAchievement type, int progress = 100)
    {
        if (instance == null) {
            Debug.LogError ("No AchievementHandler! ReportAchievement failed! Type: " + type);
            return;
        }

        Social.localUser.Authenticate(authed => {
            string achievementId = string.Empty;
            try {
                // The dictionary indexer throws for a type with no mapped id. The catch turns that
                // into a silent return, so neither the platform nor the cache sees the report.
                achievementId = androidAchievementMappings[type];
            }
            catch {
                return;
            }

            // The report is asynchronous and its result is only logged; the cache update below
            // runs without waiting for it.
            Social.ReportProgress (achievementId, progress, success => {
                if (!success) {
                    Debug.LogError ("Failed to report achievement progress for type: " + achievementId);
                }
                else {
                    Debug.LogError ("AH: SUCCESS: " + achievementId);
                }
            });

            if (instance == null || instance.achievements == null) {
                Debug.LogError ("Failed to store reported achievement!");
                return;
            }
            // store reported achievement locally
            if (instance.achievements.Find(a => a.id == achievementId) == null) {
                IAchievement achievement = Social.CreateAchievement ();
                achievement.id = type.ToString();
                achievement.percentCompleted = progress;
                instance.achievements.Add (achievement);
            }
        });
    }

    public static void RegisterTrainingScore()
    {
        // Every Register method follows this pattern: report only when HasCompleted says the
        // achievement is not done yet.
        if (!HasCompleted(EAchievement.TrainingScore)) {
            ReportAchievement(EAchievement.TrainingScore);
        }
    }

    public static void RegisterTrainingThroughBall()
    {
        if (!HasCompleted(EAchievement.TrainingThroughBall)) {
            ReportAchievement(EAchievement.TrainingThroughBall);
        }
    }

    public static void RegisterTrainingOneTwo()
    {
        if (!HasCompleted(EAchievement.TrainingOneTwo)) {
            ReportAchievement(EAchievement.TrainingOneTwo);
        }
    }

    public static void RegisterTrainingAdvancedMoves()
    {
        if (!HasCompleted(EAchievement.TrainingWatchAdvanced)) {
            ReportAchievement(EAchievement.TrainingWatchAdvanced);
        }
    }

    public static void RegisterTrainingComplete()
    {
        if (!HasCompleted(EAchievement.TrainingComplete)) {
            ReportAchievement(EAchievement.TrainingComplete);
        }
    }

    // ----------------------
    // GAMEPLAY EVENT TRACKER
    // ----------------------

    private int goalsMade = 0;
    /// <summary>
    /// Per-match state. StartGameTracking resets goalsMade. lastSequence holds the most recent set
    /// piece or kick-off. goalPlayers counts goals per scoring player and is not cleared when
    /// tracking starts.
    /// </summary>
    private ESequenceType lastSequence = ESequenceType.KickOff;
    private Dictionary<Player, int> goalPlayers = new Dictionary<Player, int>();
    /// <summary>
    /// Cache read by HasCompleted; Start fills it from the platform and ReportAchievement extends
    /// it.
    /// </summary>
    private List<IAchievement> achievements = new List<IAchievement>();

    /// <summary>
    /// Subscribes the instance's handlers to whichever event sources exist and zeroes the match
    /// goal count. Calling it twice without StopGameTracking subscribes each handler twice, so each
    /// event is then handled twice.
    /// </summary>
    public static void StartGameTracking()
    {
        if (instance == null) {
            return;
        }

        if (GameGlobals.BallOut != null) {
            GameGlobals.BallOut.EventGoalMade += instance.OnGoalMade;
        }

        if (GameGlobals.FoulCheck != null) {
            GameGlobals.FoulCheck.EventFoulOccurred += instance.OnPlayerFouled;
        }

        if (GameManager.Instance != null && GameManager.Instance.GetSequenceOverseer != null) {
            GameManager.Instance.GetSequenceOverseer.OnSequenceActivated += instance.OnSequenceActivated;
        }

        instance.goalsMade = 0;
    }

    /// <summary>
    /// Removes the same handlers; counters are left unchanged.
    /// </summary>
    public static void StopGameTracking()
    {
        if (instance == null) {
            return;
        }

        if (GameGlobals.BallOut != null) {
            GameGlobals.BallOut.EventGoalMade -= instance.OnGoalMade;
        }

        if (GameGlobals.FoulCheck != null) {
            GameGlobals.FoulCheck.EventFoulOccurred -= instance.OnPlayerFouled;
        }

        if (GameManager.Instance != null && GameManager.Instance.GetSequenceOverseer != null) {
            GameManager.Instance.GetSequenceOverseer.OnSequenceActivated -= instance.OnSequenceActivated;
        }
    }

    void OnSequenceActivated(ESequenceType type)
    {
        // Other sequence types leave lastSequence as it is. Recording a kick-off replaces the
        // previous set piece, so a later goal is not credited to that set piece.
        if (type == ESequenceType.CornerKick || type == ESequenceType.FreeKick || type == ESequenceType.PenaltyShot
            || type == ESequenceType.KickOff)
        {
            lastSequence = type;
        }
    }

    void OnGoalMade(Team team, Player player)
    {
        // Only goals by the user's side (IsPCPlayer) count, and a null scorer is ignored.
        if (player == null || !player.IsPCPlayer) {
            return;
        }

        goalsMade++;
        if (goalPlayers.ContainsKey(player)) {
            goalPlayers[player]++;
        }
        else {
            goalPlayers.Add (player, 1);
        }

        // The lifetime goal total lives in PlayerPrefs, so it spans matches and sessions. The
        // tiers use equality and else-if: the 5th goal reports Score5Goals, the 6th reports
        // nothing, and each milestone is tried only on the exact goal that reaches it.
        int achievement_goals = PlayerPrefs.GetInt("achievement_goals", 0) + 1;
        PlayerPrefs.SetInt("achievement_goals", achievement_goals);
        if (achievement_goals == 1 && !HasCompleted(EAchievement.ScoreGoal)) {
            ReportAchievement(EAchievement.ScoreGoal);
        }
        else if (achievement_goals == 5 && !HasCompleted(EAchievement.Score5Goals)) {
            ReportAchievement(EAchievement.Score5Goals);
        }
        else if (achievement_goals == 10 && !HasCompleted(EAchievement.Score10Goals)) {
            ReportAchievement(EAchievement.Score10Goals);
        }

        // Fires on the goal that brings this scorer's count in goalPlayers to exactly 3, so a
        // fourth goal by the same player does not fire it again.
        if (goalsMade >= 3 && goalPlayers[player] == 3 && !HasCompleted(EAchievement.ScoreHatrick)) {
            ReportAchievement(EAchievement.ScoreHatrick);
        }

        // These checks use lastSequence from OnSequenceActivated. At most one of them can match,
        // because lastSequence holds a single value.
        if (lastSequence == ESequenceType.PenaltyShot && !HasCompleted(EAchievement.ScorePenalty)) {
            ReportAchievement(EAchievement.ScorePenalty);
        }
        if (lastSequence == ESequenceType.CornerKick && !HasCompleted(EAchievement.ScoreCornerKick)) {
            ReportAchievement(EAchievement.ScoreCornerKick);
        }
        if (lastSequence == ESequenceType.FreeKick && !HasCompleted(EAchievement.ScoreFreeKick)) {
            ReportAchievement(EAchievement.ScoreFreeKick);
        }
    
        // A goal in either overtime period also earns ScoreExtraTime. The check is skipped when
        // there is no GameManager.
        GameManager gm = GameManager.Instance;
        if (gm != null) {
            if (gm.CurrentPeriod == GameManager.EPeriod.FirstOvertime || 
                gm.CurrentPeriod == GameManager.EPeriod.SecondOvertime) {
                if (!HasCompleted(EAchievement.ScoreExtraTime)) {
                    ReportAchievement(EAchievement.ScoreExtraTime);
                }
            }
        }
    }

    void OnPlayerFouled(Player penalizedPlayer, Player victim, FoulCheck.EFoulType foulType, FoulCheck.ECardType cardType, Vector2 foulPosition)
    {
        // Only a red card against the user's player counts; other cards and opponent fouls are
        // ignored.
        if (penalizedPlayer.IsPCPlayer && 
            cardType == FoulCheck.ECardType.RedCard && 
            !HasCompleted(EAchievement.ReceiveRedCard)) {
            ReportAchievement(EAchievement.ReceiveRedCard);
        }
    }

    public static void RegisterAttemptOnTarget(int totalAttempts)
    {
        // totalAttempts is the caller's running count, and only the exact values 10 and 20
        // trigger. A count that jumps past either value triggers nothing.
        if (totalAttempts == 10 && !HasCompleted(EAchievement.AttemptsOnGoal10)) {
            ReportAchievement(EAchievement.AttemptsOnGoal10);
        }
        if (totalAttempts == 20 && !HasCompleted(EAchievement.AttemptsOnGoal20)) {
            ReportAchievement(EAchievement.AttemptsOnGoal20);
        }
    }

    // ----------------
    // GAME OUTCOME EVENT TRACKER
    // ----------------

    public static void RegisterMatchEnd(bool won, Competition competition, GameStatistics stats, GameStatistics opponentStats, SummaryData summary)
    {
        // Every outcome achievement below needs a win, so other results return at once.
        if (!won) {
            return;
        }

        if (instance != null) {
            instance.RegisterMatchEnd(competition, stats, opponentStats, summary);
        }
    }
    
    private void RegisterMatchEnd(Competition competition, GameStatistics stats, GameStatistics opponentStats, SummaryData summary)
    {
        // Every competition type other than League counts as a cup game here.
        bool isLeague = competition.CompetitionType == CompetitionDefines.ECompetitionType.League;
        if (isLeague && !HasCompleted(EAchievement.WinLeagueGame)) {
            ReportAchievement(EAchievement.WinLeagueGame);
        }
        else if (!isLeague && !HasCompleted(EAchievement.WinCupGame)) {
            ReportAchievement(EAchievement.WinCupGame);
        }

        // The undefeated-run count from summary must equal 3 or 10 exactly at this win.
        if (summary.currentUndefeatedRunWins == 3 && !HasCompleted(EAchievement.WinGame3InRow)) {
            ReportAchievement(EAchievement.WinGame3InRow);
        }
        if (summary.currentUndefeatedRunWins == 10 && !HasCompleted(EAchievement.WinGame10InRow)) {
            ReportAchievement(EAchievement.WinGame10InRow);
        }

        // A win with no opponent goals is a clean sheet. The persistent counter grows only on such
        // wins; for example, the fifth one reports CleanSheet5.
        if (opponentStats.Goals == 0) {
            if (!HasCompleted(EAchievement.CleanSheet)) {
                ReportAchievement(EAchievement.CleanSheet);
            }
            int cleanSheetCount = PlayerPrefs.GetInt("achievement_cleansheet_count", 0) + 1;
            PlayerPrefs.SetInt("achievement_cleansheet_count", cleanSheetCount);
            if (cleanSheetCount == 5 && !HasCompleted(EAchievement.CleanSheet5)) {
                ReportAchievement(EAchievement.CleanSheet5);
            }
            if (cleanSheetCount == 10 && !HasCompleted(EAchievement.CleanSheet10)) {
                ReportAchievement(EAchievement.CleanSheet10);
            }
        }

    }

    public static void RegisterTotalGoalsInSeason(int totalGoals)
    {
        // Triggers only when the season total is exactly 100 on this call.
        if (totalGoals == 100 && !HasCompleted(EAchievement.Score100GoalsInSeason)) {
            ReportAchievement(EAchievement.Score100GoalsInSeason);
        }
    }

    public static void RegisterCompetitionWin(Competition competition)
    {
        // Only a first-level league counts for WinLeague, and lower leagues report nothing. If
        // WinLeague is already done for a first-level league, control falls to the cup check,
        // which a league fails.
        if (competition.CompetitionType == CompetitionDefines.ECompetitionType.League 
            && competition.CompetitionLevel == CompetitionDefines.ECompetitionLevel.First 
            && !HasCompleted(EAchievement.WinLeague))
        {
            ReportAchievement(EAchievement.WinLeague);
        }
        else if (competition.CompetitionType == CompetitionDefines.ECompetitionType.Cup && !HasCompleted(EAchievement.WinCup)) {
            ReportAchievement(EAchievement.WinCup);
        }
    }

    public static void RegisterGetPromotion(CompetitionData intoCompetition)
    {
        // Branches are tried in order and at most one achievement is reported per call: top
        // league, then the listed competition ids, then any other move as GetPromotion. Once a
        // branch's achievement is completed its condition fails, so a later move into the top
        // league can report GetPromotion instead.
        if (intoCompetition.competitionTypeId == CompetitionDefines.ECompetitionType.League && 
            intoCompetition.leagueRank == 1 && 
            !HasCompleted(EAchievement.GetIntoTopLeague))
        {
            ReportAchievement(EAchievement.GetIntoTopLeague);
        }
        else if (!HasCompleted(EAchievement.GetIntoChamps) && new List<int> { 39, 40, 41, 42, 43 }.Contains(intoCompetition.id)) {
            ReportAchievement(EAchievement.GetIntoChamps);
        }
        else if (!HasCompleted(EAchievement.GetIntoEuropa) && new List<int> { 70, 71, 72, 73 }.Contains(intoCompetition.id)) {
            ReportAchievement(EAchievement.GetIntoEuropa);
        }
        else if (!HasCompleted(EAchievement.GetPromotion)) {
            ReportAchievement(EAchievement.GetPromotion);
        }
    }

    public static void RegisterPreseasonEnd()
    {
        if (!HasCompleted(EAchievement.CompletePreseason)) {
            ReportAchievement(EAchievement.CompletePreseason);
        }
    }

    public static void RegisterSeasonEnd(int year, SummaryData summary)
    {
        // A season with no matches played also passes, since 0 equals 0.
        if (summary.matchesWon == summary.matchesPlayed && !HasCompleted(EAchievement.WinGameAllInSeason)) {
            ReportAchievement(EAchievement.WinGameAllInSeason);
        }

        // CompleteSeason5 is only considered once CompleteSeason is done, and only when year is
        // exactly 5.
        if (!HasCompleted(EAchievement.CompleteSeason)) {
            ReportAchievement(EAchievement.CompleteSeason);
        }
        else if (year == 5 && !HasCompleted(EAchievement.CompleteSeason5)) {
            ReportAchievement(EAchievement.CompleteSeason5);
        }
    }

    public static void RegisterCashEarned(int amount)
    {
        // Adds amount to the persisted int total, which wraps negative past int.MaxValue. The
        // highest tier is tried first and at most one is reported per call. For example, 900,000
        // stored plus 200,000 gives 1,100,000, which misses 10M and reports Earn1M; if Earn1M is
        // already done, Earn500K is tried.
        int current = PlayerPrefs.GetInt("acheivement_cash_earned", 0) + amount;
        if (current >= 10 * 1000 * 1000 && !HasCompleted(EAchievement.Earn10M)) {
            ReportAchievement(EAchievement.Earn10M);
        }
        else if (current >= 1 * 1000 * 1000 && !HasCompleted(EAchievement.Earn1M)) {
            ReportAchievement(EAchievement.Earn1M);
        }
        else if (current >= 500 * 1000 && !HasCompleted(EAchievement.Earn500K)) {
            ReportAchievement(EAchievement.Earn500K);
        }

        // The total is saved after the checks, so the next call builds on it even when nothing was
        // reported.
        PlayerPrefs.SetInt("acheivement_cash_earned", current);
    }

    public static void RegisterManagerLevelUp(int level)
    {
        // The first level-up reports ManagerLevelUp. Level milestones are checked only on later
        // calls, so a first call at level 5 reports ManagerLevelUp alone.
        if (!HasCompleted(EAchievement.ManagerLevelUp)) {
            ReportAchievement(EAchievement.ManagerLevelUp);
        }
        else if (level == 5 && !HasCompleted(EAchievement.ManagerLevel5)) {
            ReportAchievement(EAchievement.ManagerLevel5);
        }
        else if (level == 15 && !HasCompleted(EAchievement.ManagerLevel15)) {
            ReportAchievement(EAchievement.ManagerLevel15);
        }
        else if (level == 25 && !HasCompleted(EAchievement.ManagerLevel25)) {
            ReportAchievement(EAchievement.ManagerLevel25);
        }
    }

    public static void RegisterCoachPurchase(CoachShopItem item)
    {
        // The cast name of item.coachType forms the PlayerPrefs key.
        Coach.ECoachType coachType = (Coach.ECoachType)item.coachType;

        // The flag is written before the loop, so this purchase counts toward owning every type.
        PlayerPrefs.SetInt("acheivement_coach_" + coachType.ToString(), 1);

        bool boughtAllCoachTypes = true;
        // Checks the coach types with values 0 and 1. Only whether each key exists matters, not
        // its value.
        for (int i = 0; i < 2; ++i) {
            if (!PlayerPrefs.HasKey("acheivement_coach_" + ((Coach.ECoachType)i).ToString())) {
                boughtAllCoachTypes = false;
                break;
            }
        }

        // A purchase with an identifier reports BuyCoachIAP. Otherwise, or once that is done,
        // BuyCoach is tried.
        if (item.HasIndetifier && !HasCompleted(EAchievement.BuyCoachIAP)) {
            ReportAchievement(EAchievement.BuyCoachIAP);
        }
        else if (!HasCompleted(EAchievement.BuyCoach)) {
            ReportAchievement(EAchievement.BuyCoach);
        }

        if (boughtAllCoachTypes && !HasCompleted(EAchievement.BuyCoachEachType)) {
            ReportAchievement(EAchievement.BuyCoachEachType);
        }
    }

    public static void RegisterEnergyPurchase(EnergyShopItem item)
    {
        // Flags are keyed by shop item id, and the loop then requires ids 1 through 6 to be
        // flagged.
        PlayerPrefs.SetInt("acheivement_energy_" + item.id.ToString(), 1);
        
        bool boughtAllEnergy = true;
        for (int i = 1; i <= 6; ++i) {
            if (!PlayerPrefs.HasKey("acheivement_energy_" + i.ToString())) {
                boughtAllEnergy = false;
                break;
            }
        }
        
        // Uses the same identifier-first rule as coach purchases.
        if (item.HasIndetifier && !HasCompleted(EAchievement.BuyEnergyIAP)) {
            ReportAchievement(EAchievement.BuyEnergyIAP);
        }
        else if (!HasCompleted(EAchievement.BuyEnergy)) {
            ReportAchievement(EAchievement.BuyEnergy);
        }
        
        if (boughtAllEnergy && !HasCompleted(EAchievement.BuyEnergyEachType)) {
            ReportAchievement(EAchievement.BuyEnergyEachType);
        }
    }

    public static void RegisterUseEnergy(bool isHalfTime)
    {
        if (isHalfTime && !HasCompleted(EAchievement.UseEnergyHalfTime)) {
            ReportAchievement(EAchievement.UseEnergyHalfTime);
        }
    }

    public static void RegisterPlayerPurchase(int cost)
    {
        // The most expensive tier is tried first and at most one is reported per call. A
        // 12,000,000 purchase reports BuyPlayer10M, or BuyPlayer1M if that is done. Anything under
        // 1,000,000 falls to BuyPlayer.
        if (cost >= 20 * 1000 * 1000 && !HasCompleted(EAchievement.BuyPlayer20M)) {
            ReportAchievement(EAchievement.BuyPlayer20M);
        }
        else if (cost >= 10 * 1000 * 1000 && !HasCompleted(EAchievement.BuyPlayer10M)) {
            ReportAchievement(EAchievement.BuyPlayer10M);
        }
        else if (cost >= 1 * 1000 * 1000 && !HasCompleted(EAchievement.BuyPlayer1M)) {
            ReportAchievement(EAchievement.BuyPlayer1M);
        }
        else if (!HasCompleted(EAchievement.BuyPlayer)) {
            ReportAchievement(EAchievement.BuyPlayer);
        }
    }
}
