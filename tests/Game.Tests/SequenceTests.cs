/*
 * Starts a match through Host.Program, then steps the engine until match states or sequences are
 * reached, bounding every wait by a frame count so a stalled match fails instead of hanging. Raise
 * calls GameManager's non-public handlers by reflection, so goals, restarts and fouls can be set
 * off directly and the resulting sequence read from the SequenceOverseer. The match test and the
 * extra-time test both wait on Program.MatchFrames, and the weather test puts ForceWeatherOn back
 * afterwards so it does not leak into other tests.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The match run by GameManager's sequences in the Host's match scene, both teams under AI control.
    public class SequenceTests
    {
        /// <summary>
        /// The first two TeamInfos are used as the two sides; penaltyTest is stored on TeamManager
        /// before the match starts.
        /// </summary>
        internal static GameManager StartMatch(bool penaltyTest = false)
        {
            TestGame.Reset();
            Host.Program.Start(Application.persistentDataPath);
            // A TeamManager is built by hand when starting the program left none.
            if (!TeamManager.HasInstance)
            {
                Host.SceneBuilders.CreateTeamManager();
            }
            TeamManager teams = TeamManager.Instance;
            Engine.RunUntil(() => teams.TeamInfos != null, 60);
            // The flag must be set before StartMatch so the new match can see it.
            teams.m_penaltyTest = penaltyTest;
            return Host.Program.StartMatch(teams.TeamInfos[0], teams.TeamInfos[1]);
        }

        /// <summary>
        /// Open play means the match is neither in a transition state nor ended and no sequence is
        /// running.
        /// </summary>
        internal static void RunToOpenPlay(GameManager game)
        {
            Assert.True(Engine.RunUntil(() => !game.IsInTransitionStateOrEnded && !game.GetSequenceOverseer.IsRunningAnySequence, 20000));
        }

        // Calls GameManager's handler of a match event as the event would.
        internal static void Raise(GameManager game, string handler, params object[] args)
        {
            // The handler is found by name among non-public instance methods; args must match its
            // parameters in order and type.
            typeof(GameManager).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(game, args);
        }

        /// <summary>
        /// A restart counts as taken once no sequence is running.
        /// </summary>
        private static bool RunUntilTaken(SequenceOverseer overseer)
        {
            return Engine.RunUntil(() => !overseer.IsRunningAnySequence, 20000);
        }

        [Fact]
        public void AWholeMatchHasHalfTimeWithSidesSwitchedAndEndsAfterTheGameMinutes()
        {
            GameManager game = StartMatch();
            int goalsSeen = 0;
            // Goals are counted from the event so that total can be checked against the two teams'
            // statistics.
            GameGlobals.BallOut.EventGoalMade += (team, player) => goalsSeen++;
            bool homeLeft = TeamManager.Instance.HomeTeam.IsLeftSide;

            Assert.True(Engine.RunUntil(() => game.State == GameManager.EGameState.SecondPeriodStarted, Host.Program.MatchFrames));
            // By the start of the second period the home team must have changed ends.
            Assert.NotEqual(homeLeft, TeamManager.Instance.HomeTeam.IsLeftSide);
            Assert.True(Engine.RunUntil(() => game.State == GameManager.EGameState.GameOver && !game.GetSequenceOverseer.IsRunningAnySequence, Host.Program.MatchFrames));

            GameStatistics pc = game.PlayerControlledTeamStatistics;
            GameStatistics ai = game.OpponentControlledTeamStatistics;
            Assert.True(game.GameTimeMinutes >= game.TotalGameMinutes);
            Assert.Equal(goalsSeen, pc.Goals + ai.Goals);
            Assert.True(pc.Attempts + ai.Attempts > 0);
            // The two possession values must add up to exactly 100.
            Assert.Equal(100, pc.Possession + ai.Possession);
        }

        [Fact]
        public void RestartsAreTakenByTheRightTeamAndARedCardSendsOff()
        {
            GameManager game = StartMatch();
            RunToOpenPlay(game);
            SequenceOverseer overseer = game.GetSequenceOverseer;
            Team home = TeamManager.Instance.HomeTeam;
            Team away = TeamManager.Instance.AwayTeam;

            // A home goal gives a celebration, then a kick-off that the away team takes.
            Raise(game, "OnGoalMade", home, home.FieldPlayers[home.FieldPlayers.Count - 1]);
            Assert.IsType<GoalCelebrationSequence>(overseer.ActiveSequence);
            Assert.True(Engine.RunUntil(() => overseer.ActiveSequence is KickOffSequence, 20000));
            Assert.True(RunUntilTaken(overseer));
            Assert.Equal(away, Ball.Instance.LastPlayerToTouch.Team);

            // The corner spot is the pitch corner at xMax, yMin; the ball is moved to within 2
            // units of it.
            Vector2 corner = new Vector2(GameGlobals.Pitch.Bounds.xMax, GameGlobals.Pitch.Bounds.yMin);
            Raise(game, "OnCornerKick", away, corner);
            Assert.IsType<CornerKickSequence>(overseer.ActiveSequence);
            Assert.True((corner - Ball.Instance.Position).magnitude < 2.0f);
            Assert.True(RunUntilTaken(overseer));
            Assert.Equal(away, Ball.Instance.LastPlayerToTouch.Team);

            // The throw-in is on the yMin touchline at the halfway x.
            Vector2 touchline = new Vector2(GameGlobals.Pitch.CenterPoint.x, GameGlobals.Pitch.Bounds.yMin);
            Raise(game, "OnThrowIn", home, touchline);
            Assert.IsType<ThrowInSequence>(overseer.ActiveSequence);
            Assert.True(RunUntilTaken(overseer));
            Assert.Equal(home, Ball.Instance.LastPlayerToTouch.Team);

            Player offside = home.FieldPlayers[home.FieldPlayers.Count - 1];
            // An offside by home's last field player leads to a free kick that the away team
            // takes.
            Raise(game, "OnOffsideOffense", offside, offside.Physics.Position);
            Assert.IsType<OffsideSequence>(overseer.ActiveSequence);
            Assert.True(Engine.RunUntil(() => overseer.ActiveSequence is FreeKickSequence, 20000));
            Assert.True(RunUntilTaken(overseer));
            Assert.Equal(away, Ball.Instance.LastPlayerToTouch.Team);

            Player fouler = away.FieldPlayers[1];
            // The red card removes the away fouler from the field list and bans him before the
            // home free kick is taken.
            Raise(game, "OnFoulOccurred", fouler, home.FieldPlayers[1], FoulCheck.EFoulType.FreeKick, FoulCheck.ECardType.RedCard, GameGlobals.Pitch.CenterPoint);
            Assert.IsType<CardSequence>(overseer.ActiveSequence);
            Assert.True(Engine.RunUntil(() => overseer.ActiveSequence is FreeKickSequence, 20000));
            Assert.DoesNotContain(fouler, away.FieldPlayers);
            Assert.True(fouler.DynamicInfo.IsBanned);
            Assert.True(RunUntilTaken(overseer));
            Assert.Equal(home, Ball.Instance.LastPlayerToTouch.Team);
        }

        [Fact]
        public void ALevelCupMatchGoesToExtraTimeThenPenaltiesUntilOneSideCannotCatchUp()
        {
            GameManager game = StartMatch(true);
            int breaks = 0;
            // Every OnHalfTime raise is counted; a match level after extra time is expected to
            // raise it three times.
            game.OnHalfTime += (a, b) => breaks++;

            // The shootout's kicks counted from its start: with five or more each taken alike, a lead has won.
            int[] start = null;
            int[] taken = { 0, 0 };
            bool kickedAfterTheWin = false;
            Assert.True(Engine.RunUntil(() =>
            {
                GameStatistics player = game.PlayerControlledTeamStatistics, opponent = game.OpponentControlledTeamStatistics;
                // The attempt counts are noted on the first frame the shootout sequence is active,
                // so earlier attempts aren't counted.
                if (start == null && game.GetSequenceOverseer.ActiveSequence is PenaltyShootoutSequence)
                {
                    start = new[] { player.Attempts, opponent.Attempts };
                }
                // When either side's count changes, the state before it is checked: if both had
                // taken the same number, five or more, and penalty goals differed, the new kick
                // came after the result was settled; for example, at 4-3 after five each.
                if (start != null && (player.Attempts - start[0] != taken[0] || opponent.Attempts - start[1] != taken[1]))
                {
                    kickedAfterTheWin |= taken[0] == taken[1] && taken[0] >= 5 && player.PenaltyGoals != opponent.PenaltyGoals;
                    taken = new[] { player.Attempts - start[0], opponent.Attempts - start[1] };
                }
                return game.State == GameManager.EGameState.GameOver && !game.GetSequenceOverseer.IsRunningAnySequence;
            }, Host.Program.MatchFrames));
            Assert.False(kickedAfterTheWin);

            GameStatistics pc = game.PlayerControlledTeamStatistics;
            GameStatistics ai = game.OpponentControlledTeamStatistics;
            // Regular goals must be level, and penalty goals must differ.
            Assert.Equal(pc.Goals, ai.Goals);
            Assert.Equal(3, breaks);
            Assert.Equal(GameManager.EPeriod.End, game.CurrentPeriod);
            Assert.NotEqual(pc.PenaltyGoals, ai.PenaltyGoals);
        }

        [Fact]
        public void PlayersTireKeepersAtHalfRateAndTheWeatherSetsBounceAndFriction()
        {
            // ForceWeatherOn is set before the match starts and put back in the finally, even when
            // an assert fails.
            WeatherManager.ForceWeatherOn = true;
            try
            {
                GameManager game = StartMatch();
                RunToOpenPlay(game);
                // The expected weather is the Weather row with the lowest id.
                WeatherManager.Weather weather = DatabaseManager.Instance.m_staticDatabase.Query<WeatherManager.Weather>("SELECT * FROM Weather ORDER BY id LIMIT 1")[0];
                Assert.Equal(weather.ballBounceFactor, WeatherManager.BallBounceFactor);
                Assert.Equal(weather.frictionFactor, WeatherManager.FrictionFactor);

                Team team = TeamManager.Instance.HomeTeam;
                Player keeper = team.GoalKeeper;
                Player field = team.FieldPlayers[5];
                float keeperStart = keeper.Info.DynamicInfo.TrueEnergy;
                float fieldStart = field.Info.DynamicInfo.TrueEnergy;
                float minute = game.GameTimeMinutes;
                Assert.True(Engine.RunUntil(() => game.GameTimeMinutes >= minute + 10, 20000));

                // Each loss is divided by the player's GameEnergyLossScale, so the keeper's scaled
                // loss must be half the field player's to three places; a field loss of 0.2
                // expects 0.1.
                float keeperLoss = (keeperStart - keeper.Info.DynamicInfo.TrueEnergy) / keeper.GameEnergyLossScale;
                float fieldLoss = (fieldStart - field.Info.DynamicInfo.TrueEnergy) / field.GameEnergyLossScale;
                Assert.True(fieldLoss > 0f);
                Assert.Equal(fieldLoss * 0.5f, keeperLoss, 3);
            }
            finally
            {
                WeatherManager.ForceWeatherOn = false;
            }
        }
    }
}
