/*
 * Exercises the menu scene's outside services through their static entry points. Each test resets
 * the game, builds the services with SceneBuilders.BuildServices, then advances frames with Engine
 * before checking what came back. The achievement test reports a league win and reads back both
 * the stored clean-sheet counter and the achievements loaded through Social. The post test answers
 * the loading popup's buttons. The ad test checks the answers when no interstitial is loaded.
 */
using Host;
using Prime31;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

namespace Game.Tests
{
    // The menu scene's outside services: achievements, the Twitter post of a result, ads.
    public class ServicesTests
    {
        [Fact]
        public void AWonLeagueMatchWithACleanSheetCountsItAndReportsTheAchievement()
        {
            TestGame.Reset();
            SceneBuilders.BuildServices();
            // Two frames let the services just built start up before the match end is reported.
            Engine.Run(2);

            GameStatistics player = new GameStatistics(true);
            // Only the player's side scores, and the opponent's GameStatistics stays empty, so the
            // win is also a clean sheet.
            player.RegisterGoal("Striker", 10);
            CompetitionData league = new CompetitionData();
            league.competitionTypeId = CompetitionDefines.ECompetitionType.League;
            AchievementHandler.RegisterMatchEnd(true, new LeagueCompetition(league), player, new GameStatistics(false), new SummaryData());

            IAchievement[] reported = null;
            // The asserts below read reported right after this call, so they rely on the callback
            // answering before LoadAchievements returns.
            Social.LoadAchievements(list => reported = list);
            Assert.Equal(1, PlayerPrefs.GetInt("achievement_cleansheet_count", 0));
            Assert.Contains(reported, a => a.id == "YOUR_ACHIEVEMENT_ID_WIN_LEAGUE_GAME" && a.completed);
        }

        [Fact]
        public void PostingTheResultLogsInTrimsTheTweetPostsItAndAnswersTheCallerAlsoWhenCancelled()
        {
            TestGame.Reset();
            SceneBuilders.BuildServices();
            GameObject screen = new GameObject("Screen");

            bool? posted = null;
            // The text is 150 characters long. The post asserted below holds only its first 140,
            // so the handler trims it to 140.
            StaticTwitterHandler.PostStatus(new string('x', 150), ok => posted = ok, screen.transform);
            // The handler first adds its popup under the given screen, and nothing is posted until
            // the popup's OK button is clicked.
            Engine.RunUntil(() => screen.transform.childCount > 0, 10);
            Assert.Empty(TwitterCombo.Posts);
            screen.GetComponentInChildren<UIShopLoadingPopup>().m_okButton.SendMessage("OnClick");
            Engine.RunUntil(() => posted != null, 10);

            Assert.True(posted);
            Assert.Equal(new string('x', 140), Assert.Single(TwitterCombo.Posts));

            // A cancelled tweet answers the caller no, and posts nothing.
            posted = null;
            StaticTwitterHandler.PostStatus("Cancelled", ok => posted = ok, screen.transform);
            Engine.RunUntil(() => screen.GetComponentInChildren<UIShopLoadingPopup>() != null, 10);
            screen.GetComponentInChildren<UIShopLoadingPopup>().m_cancelButton.SendMessage("OnClick");
            Engine.RunUntil(() => posted != null, 10);
            Assert.False(posted);
            // This is still the one post from the first call.
            Assert.Single(TwitterCombo.Posts);
        }

        [Fact]
        public void WithAdsOffNoInterstitialShowsAndTheCallerGoesOn()
        {
            TestGame.Reset();
            SceneBuilders.BuildServices();
            bool? initialized = null;
            StaticAdHandler.Initialize(ok => initialized = ok);
            Engine.RunUntil(() => initialized != null, 10);
            // With ads off, preloading leaves no interstitial loaded, as the assert below checks.
            StaticAdHandler.PreloadInterstitialAd();
            Engine.Run(2);

            bool? shown = null;
            // shown is checked with no frames run, so the false answer must come before
            // ShowInterstitialAd returns.
            StaticAdHandler.ShowInterstitialAd(false, ok => shown = ok);
            Assert.True(initialized);
            Assert.False(StaticAdHandler.IsInterstitialAdLoaded());
            Assert.False(shown);
        }
    }
}
