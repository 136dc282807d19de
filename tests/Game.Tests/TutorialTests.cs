using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Touch control of the player's team and the tutorial, with gestures fed through the EasyTouch stand-in.
    public class TutorialTests
    {
        // The touch's screen pixels for a point of the pitch.
        private static Vector2 Pixels(Vector2 world)
        {
            // The pitch point goes through MathHelper first, then the main camera projects it; the
            // Vector3 to Vector2 conversion drops the depth.
            return Camera.main.WorldToScreenPoint(MathHelper.ConvertWorldPosToScreen(world));
        }

        private static void Tap(Vector2 world)
        {
            TapPixels(Pixels(world));
        }

        private static void TapPixels(Vector2 pixels)
        {
            // A step after the down and after the up puts them on separate frames.
            EasyTouch.FeedTouchDown(0, pixels);
            Engine.Step();
            EasyTouch.FeedTouchUp(0);
            Engine.Step();
        }

        private static void Swipe(Vector2 from, Vector2 to)
        {
            EasyTouch.FeedTouchDown(0, Pixels(from));
            Engine.Step();
            // i / 5f runs 0.2, 0.4 up to 1.0, so the last move lands exactly on the end point;
            // from (0,0) to (0,20) the finger passes 4, 8, 12, 16 and 20.
            for (int i = 1; i <= 5; i++)
            {
                EasyTouch.FeedTouchMove(0, Pixels(from + (to - from) * (i / 5f)));
                Engine.Step();
            }
            EasyTouch.FeedTouchUp(0);
            Engine.Step();
        }

        private static void Hold(Vector2 world, int frames)
        {
            EasyTouch.FeedTouchDown(0, Pixels(world));
            // The finger stays down and still for the given number of frames, a press rather than
            // a tap.
            Engine.Run(frames);
            EasyTouch.FeedTouchUp(0);
            Engine.Step();
        }

        private static TutorialGameManager BootTutorial(bool completedBefore)
        {
            TestGame.Reset();
            // 1 starts as after a finished tutorial and 0 runs its steps; it is written before the
            // scene is built so the scene sees it.
            PlayerPrefs.SetInt(TutorialCompleted.TutorialCompleteKey, completedBefore ? 1 : 0);
            Host.SceneBuilders.BuildTutorialScene();
            // One frame runs before Instance is read.
            Engine.Step();
            return TutorialGameManager.Instance;
        }

        [Fact]
        public void AQuickMatchFromTheMenusHoldsOnlyItsTwoTeamsPlayers()
        {
            TestGame.Reset();
            List<string> logs = new List<string>();
            // Every message from the start on is kept, so the pitch-index failure can be checked
            // once the match has run.
            Application.logMessageReceived += (message, stack, type) => logs.Add(message);
            Host.Program.Start(Application.persistentDataPath);
            // The menus are taken as up once the tutorial runs a sequence, within 600 frames.
            Assert.True(Engine.RunUntil(() => TutorialGameManager.Instance.SequenceOverseer.IsRunningAnySequence, 600));
            List<TeamData> teams = TeamManager.Instance.TeamInfos;

            // Needs at least four teams in TeamInfos.
            GameManager game = Host.Program.StartMatch(teams[2], teams[3]);
            // Up to 3600 frames for one game minute to pass.
            Assert.True(Engine.RunUntil(() => game.GameTimeMinutes >= 1, 3600));
            Team home = TeamManager.Instance.HomeTeam;
            Team away = TeamManager.Instance.AwayTeam;
            // Every Player in the world, the tutorial's included, must belong to one of the two
            // teams; the player's name is the failure message.
            Assert.All(UnityEngine.Object.FindObjectsOfType<Player>(), p => Assert.True(home.IsMemberOfTeam(p) || away.IsMemberOfTeam(p), p.name));
            Assert.DoesNotContain(logs, m => m.StartsWith("Failed to find pitch index"));
        }

        [Fact]
        public void TapPassesSwipeShootsHoldDribblesTapOnTheBallCarrierTacklesAndATapBeforeTheBallArrivesPassesFirstTime()
        {
            TutorialGameManager tutorial = BootTutorial(true);
            // Three field players, so mates below holds the two who are not the carrier.
            Assert.True(Engine.RunUntil(() => tutorial.PlayerTeam.FieldPlayers.Count == 3 && Ball.Instance.PlayerInPossession != null, 3600));
            Player carrier = Ball.Instance.PlayerInPossession;
            List<Player> mates = tutorial.PlayerTeam.FieldPlayers.FindAll(p => p != carrier);
            List<string> kicks = new List<string>();
            Ball.EventBallPassed += (from, to, point) => kicks.Add("pass " + from.name + ">" + (to != null ? to.name : "point"));
            Ball.EventBallShot += (shooter, position, direction, force) => kicks.Add("shot " + force);

            // A finger held on the pitch: the carrier dribbles toward it.
            Vector2 target = carrier.Physics.Position + new Vector2(0f, 8f);
            // Held 90 frames on a point 8 units ahead: the carrier must end within 5 units of it
            // and still have the ball.
            Hold(target, 90);
            Assert.True((carrier.Physics.Position - target).magnitude < 5f);
            Assert.Same(carrier, Ball.Instance.PlayerInPossession);

            // A tap on a teammate passes to him; a tap on the other while the ball is on its way is his first-time pass on.
            Tap(mates[0].Physics.Position);
            Assert.True(Engine.RunUntil(() => kicks.Count > 0, 120));
            Assert.Equal("pass " + carrier.name + ">" + mates[0].name, kicks[0]);
            // Twenty frames let the ball leave, so the next tap lands while it travels to
            // mates[0].
            Engine.Run(20);
            Tap(mates[1].Physics.Position);
            Assert.True(Engine.RunUntil(() => kicks.Count > 1, 600));
            // The second kick comes from mates[0], not from the carrier.
            Assert.Equal("pass " + mates[0].name + ">" + mates[1].name, kicks[1]);

            Assert.True(Engine.RunUntil(() => Ball.Instance.PlayerInPossession == mates[1], 600));
            Vector2 goal = TeamManager.Instance.OpponentControlledTeam.GoalCenterPos;
            Vector2 start = mates[1].Physics.Position;
            // A 20-unit swipe from the new carrier along the line to the opponents' goal center.
            Swipe(start, start + (goal - start).normalized * 20f);
            Assert.True(Engine.RunUntil(() => kicks.Count > 2, 120));
            Assert.StartsWith("shot ", kicks[2]);

            // An opponent gets the ball: a tap near him sends the closest teammate to tackle.
            Player opponent = tutorial.GetNewPlayer(false);
            // The opponent stands one unit beside mates[0]; the tap falls half a unit off him, not
            // on him.
            opponent.Physics.Teleport(mates[0].Physics.Position + new Vector2(1f, 0f));
            Ball.Instance.AssignPlayerInPossession(opponent);
            Tap(opponent.Physics.Position + new Vector2(0.5f, 0f));
            // Checked right after the tap's two frames, before the tackle plays out.
            Assert.Same(opponent, tutorial.PlayerTeam.DefenderPressureTarget);
            Assert.True(Engine.RunUntil(() => Ball.Instance.PlayerInPossession != opponent, 600));
        }

        [Fact]
        public void EachStepWaitsForItsGestureAWrongOneDoesNotCompleteItTheTutorialEndsCompletedAndTheNextRunPlaysFree()
        {
            TutorialGameManager tutorial = BootTutorial(false);
            SequenceOverseer overseer = tutorial.SequenceOverseer;
            Func<TutorialSequenceBase> step = () => overseer.ActiveSequence as TutorialSequenceBase;
            // A step counts as waiting only once its visual instruction is shown, and gestures are
            // sent only then.
            Func<Type, bool> waitingFor = type => Engine.RunUntil(() => step() != null && step().GetType() == type && step().m_visualInstruction.activeSelf, 3600);

            // Take control: a swipe does nothing, a tap on the player who ran in does.
            Assert.True(waitingFor(typeof(LearnTakeControl)));
            Player first = tutorial.PlayerTeam.FieldPlayers[0];
            Swipe(first.Physics.Position + new Vector2(10f, 0f), first.Physics.Position + new Vector2(10f, 20f));
            // Sixty frames after the swipe the step must still be open.
            Engine.Run(60);
            Assert.False(step().IsStepCompleted);
            Tap(first.Physics.Position);
            // The tap alone completes it, within its two frames.
            Assert.True(step().IsStepCompleted);

            // Dribble: a tap away from the target point does nothing, one on it dribbles there.
            Assert.True(waitingFor(typeof(LearnDribble)));
            LearnDribble dribble = (LearnDribble)step();
            Vector3 targetPoint = dribble.m_targetPoint.transform.position;
            // The offset is in scene units, added before the camera projects the point.
            TapPixels(Camera.main.WorldToScreenPoint(targetPoint + new Vector3(0f, 100f, 0f)));
            Assert.False(dribble.IsStepCompleted);
            Engine.Run(30);
            TapPixels(Camera.main.WorldToScreenPoint(targetPoint));

            // Pass: a tap on the teammate who ran in.
            Assert.True(waitingFor(typeof(LearnPass)));
            Player second = tutorial.PlayerTeam.FieldPlayers.Find(p => p != Ball.Instance.PlayerInPossession);
            Tap(second.Physics.Position);

            // Shoot: a swipe toward the goal scores.
            Assert.True(waitingFor(typeof(LearnShoot)));
            Assert.True(Engine.RunUntil(() => Ball.Instance.PlayerInPossession != null, 600));
            Vector2 from = Ball.Instance.PlayerInPossession.Physics.Position;
            Vector2 goal = TeamManager.Instance.OpponentControlledTeam.GoalCenterPos;
            Swipe(from, from + (goal - from).normalized * 25f);

            // Tackle: a tap on the dribbling opponent.
            Assert.True(waitingFor(typeof(LearnTackle)));
            Player opponent = TeamManager.Instance.OpponentControlledTeam.FieldPlayers[0];
            Tap(opponent.Physics.Position);

            // Completion shows as TutorialCompleted being the last sequence deactivated; the saved
            // flag and FreePlay follow.
            Assert.True(Engine.RunUntil(() => overseer.LastDeactivatedSequence is TutorialCompleted, 3600));
            Assert.Equal(1, PlayerPrefs.GetInt(TutorialCompleted.TutorialCompleteKey));
            Assert.IsType<FreePlay>(overseer.ActiveSequence);

            // The run ends as Host's does; the next start, and the tutorial's scene loaded after it, go straight to free play.
            string data = Application.persistentDataPath;
            // Main with zero seconds ends a run on the same data folder the next start reads.
            Host.Program.Main(new[] { "--seconds", "0", "--data", data });
            TestGame.Reset();
            List<LogType> logs = new List<LogType>();
            Application.logMessageReceived += (message, stack, type) => logs.Add(type);
            // Used twice: after Start, and again after the tutorial scene is loaded anew.
            Func<bool> playsFree = () => Engine.RunUntil(() => TutorialGameManager.Instance.SequenceOverseer.IsRunningAnySequence, 600)
                && TutorialGameManager.Instance.SequenceOverseer.ActiveSequence is FreePlay;
            Host.Program.Start(data);
            Assert.True(playsFree());
            Engine.LoadScene(Host.SceneBuilders.TutorialSceneName);
            Assert.True(playsFree());
            // Neither start may log an exception.
            Assert.DoesNotContain(LogType.Exception, logs);
        }
    }
}
