using System.Collections.Generic;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MatchTests
    {
        /// <summary>
        /// Order matters: index 0 is GK, 4 RB, 6 LCM and 9 LCF, which the tests pick by index.
        /// </summary>
        private static readonly string[] s_positions = { "GK", "LB", "LCB", "RCB", "RB", "LM", "LCM", "RCM", "RM", "LCF", "RCF" };

        // After the menu scene's services and the game's settings, two AI teams of eleven in 4-4-2 on the pitch with the
        // ball, as the match scene holds them, lined up for the kick-off; their AIs off.
        private static TeamManager StartMatch()
        {
            TestGame.Reset();
            SceneBuilders.BuildMenus();
            GameSettings gameSettings = Object.FindObjectOfType<GameSettings>() ?? new GameObject("GameSettings").AddComponent<GameSettings>();
            gameSettings.LoadSettings(done => { });
            ColorSettings colors = Object.FindObjectOfType<ColorSettings>() ?? new GameObject("ColorSettings").AddComponent<ColorSettings>();
            colors.LoadSettings(done => { });
            // One frame starts the menu services before the match objects are made.
            Engine.Step();
            SceneBuilders.CreateMatchObjects();
            TeamManager manager = TeamManager.Instance;
            // The user's side is also under AI control, so no input is awaited.
            manager.PlayerTeamUnderAIControl = true;
            manager.Setup(CreateTeam(1), CreateTeam(2));
            FormationDataHandler.UpdateTeamPlayers(manager.m_team1, EFormationType.T442);
            FormationDataHandler.UpdateTeamPlayers(manager.m_team2, EFormationType.T442);
            manager.PrepareForGame(EFormationType.T442);
            manager.StartGame(null);
            Engine.Step();
            // Each man to his place in the shape for the ball on the centre spot, the keepers on their lines.
            manager.ActivateTeamAIs(true);
            foreach (Team team in new[] { manager.m_team1, manager.m_team2 })
            {
                foreach (Player player in team.FieldPlayers) player.Physics.Teleport(player.Physics.CurrentDesiredPosition);
                team.GoalKeeper.Physics.Teleport(team.GoalCenterPos + GameGlobals.Pitch.GetGoalLineCenter(!team.IsLeftSide).normalized);
            }
            manager.DeactivateTeamAIs();
            Engine.Step();
            return manager;
        }

        private static FullTeamData CreateTeam(int id)
        {
            // Player ids are id * 100 + i: team 1 has 100 to 110 and team 2 200 to 210, with no
            // overlap.
            FullTeamData team = new FullTeamData { id = id, name = "Team " + id, aiZoneRadius = 8f, aiZoneMaxDefenders = 2 };
            // Every property with "Kit" in its name is set: those ending in "Kit" to "plain", the
            // others to "black".
            foreach (System.Reflection.PropertyInfo kit in typeof(FullTeamData).GetProperties())
            {
                if (kit.Name.Contains("Kit"))
                {
                    kit.SetValue(team, kit.Name.EndsWith("Kit") ? "plain" : "black");
                }
            }
            for (int i = 0; i < s_positions.Length; ++i)
            {
                team.Players.Add(new PlayerData { id = id * 100 + i, teamId = id, firstName = "P", lastName = "N" + id + i, shirtNumber = i + 1,
                    speed = 5, strength = 5, stamina = 5, tackling = 5, technique = 5, passing = 5, shooting = 5, heading = 5, mentality = 5, flair = 5,
                    formationData = s_positions[i], startPosition = s_positions[i], skinColor = "light", hairColor = "bald", bootsColor = "black" });
            }
            return team;
        }

        private static void Freeze(TeamManager manager)
        {
            manager.DeactivateTeamAIs();
            foreach (Player player in manager.m_team1.AllFieldPlayers) player.Stop(true);
            foreach (Player player in manager.m_team2.AllFieldPlayers) player.Stop(true);
        }

        // The players stand still: their AIs off.
        private static void StopPlayers(TeamManager manager)
        {
            foreach (Player player in manager.m_team1.AllFieldPlayers) player.PlayerAI.enabled = false;
            foreach (Player player in manager.m_team2.AllFieldPlayers) player.PlayerAI.enabled = false;
        }

        // The ball played from a point by the given player, in flight with the given velocity; BallOut watching again.
        private static void Play(Player toucher, Vector2 from, Vector3 velocity)
        {
            Ball ball = Ball.Instance;
            GameGlobals.BallOut.TurnChecksOnOff(true, false);
            ball.SetPosition(from);
            // Possession given and taken at once leaves the ball loose yet counted as played by
            // the toucher; who touched it last decides goal kick or corner.
            ball.AssignPlayerInPossession(toucher);
            ball.AssignPlayerInPossession(null);
            ball.SetVelocity3D(velocity);
        }

        // A shot travels, rises and falls and slows, and bounces off a post; a ball over the goal line between
        // the posts is a goal for the attackers, wide of them a goal kick or a corner by who touched it last, over a
        // touch line a throw-in for the other side.
        [Fact]
        public void BallFlightAndBallOut()
        {
            TeamManager manager = StartMatch();
            Object.FindObjectOfType<CollisionChecker>().enabled = false;
            Ball ball = Ball.Instance;
            Team left = manager.m_team1, right = manager.m_team2;
            Player attacker = left.FieldPlayers[9], defender = right.FieldPlayers[0];
            string last = null;
            GameGlobals.BallOut.EventGoalMade += (team, player) => last = "goal " + team.name;
            GameGlobals.BallOut.EventCornerKick += (team, pos) => last = "corner " + team.name;
            GameGlobals.BallOut.EventGoalKick += (team, pos, area) => last = "goal kick " + team.name;
            GameGlobals.BallOut.EventThrowIn += (team, pos) => last = "throw-in " + team.name;
            GameGlobals.BallOut.EventHitPost += direction => last = "post";

            // The ball leaves y 50 at 20 up the pitch and 8 upward; it must rise above 1, land
            // beyond y 55 and have slowed.
            Play(attacker, new Vector2(32.5f, 50f), new Vector3(0f, 20f, 8f));
            float maxHeight = 0f;
            // Stops when the ball is back on the ground after rising, or after 300 frames.
            Engine.RunUntil(() => { maxHeight = Mathf.Max(maxHeight, ball.Height); return ball.Height == 0f && maxHeight > 0f; }, 300);
            Assert.True(maxHeight > 1f && ball.Position.y > 55f && ball.Velocity.y < 20f);

            string[] expected = { "post", "goal " + left.name, "goal kick " + right.name, "corner " + left.name, "throw-in " + right.name };
            // Near the far goal line: x 36 must hit a post, 32.5 scores, 20 goes wide, as a goal
            // kick after the attacker and a corner after the defender (case 3); the last crosses a
            // touch line at x 10 per second.
            Vector2[] from = { new Vector2(36f, 97f), new Vector2(32.5f, 97f), new Vector2(20f, 97f), new Vector2(20f, 97f), new Vector2(62f, 50f) };
            Vector3[] velocity = { new Vector3(0f, 15f), new Vector3(0f, 15f), new Vector3(0f, 15f), new Vector3(0f, 15f), new Vector3(10f, 0f) };
            for (int i = 0; i < expected.Length; ++i)
            {
                last = null;
                Play(i == 3 ? defender : attacker, from[i], velocity[i]);
                Engine.RunUntil(() => last != null, 600);
                Assert.Equal(expected[i], last);
                // Only the post case checks that the bounce turned the ball back.
                Assert.True(i > 0 || ball.Velocity.y < 0f);
            }
        }
    
        // A player reaching a loose ball takes it; a tackle takes it off the man on the ball; a slide into a man
        // from behind is a foul: EventFoulOccurred with its card and a free kick (a penalty inside the area).
        [Fact]
        public void PossessionTacklesAndFouls()
        {
            TeamManager manager = StartMatch();
            StopPlayers(manager);
            Ball ball = Ball.Instance;
            Player a = manager.m_team1.FieldPlayers[4], b = manager.m_team2.FieldPlayers[4];
            List<string> fouls = new List<string>();
            GameGlobals.FoulCheck.EventFoulOccurred += (fouler, victim, type, card, position) => fouls.Add(fouler.PlayerName + " " + victim.PlayerName + " " + type + " " + card);

            a.Physics.Teleport(new Vector2(3f, 50f));
            // The ball is played at 8 per second toward a, standing 3 ahead of it; a must take it.
            Play(b, new Vector2(3f, 47f), new Vector3(0f, 8f));
            Engine.RunUntil(() => ball.PlayerInPossession != null, 120);
            Assert.Equal(a, ball.PlayerInPossession);

            // Set 0.3 beside the ball, b must win it back with no foul.
            b.Physics.Teleport(ball.Position + new Vector2(0.3f, 0f));
            Engine.RunUntil(() => ball.PlayerInPossession == b, 600);
            Assert.Equal(b, ball.PlayerInPossession);
            Assert.Empty(fouls);

            b.Stop(true);
            // b faces down the pitch with the ball half a metre ahead; a slides in at 12 per
            // second from 2.5 behind, so the contact is from behind, outside the area.
            b.Physics.UpdateFacingDirection(b.Physics.Position - new Vector2(0f, 5f));
            ball.SetPosition(b.Physics.Position - new Vector2(0f, 0.5f));
            a.Physics.Teleport(b.Physics.Position + new Vector2(0f, 2.5f));
            a.SetSliding(true);
            a.Physics.SetVelocity(new Vector2(0f, -12f));
            Engine.RunUntil(() => fouls.Count > 0, 60);
            Assert.Equal(new[] { a.PlayerName + " " + b.PlayerName + " FreeKick RedCard" }, fouls);
            Assert.True(b.FellOver);
        }
    
        // Without the ball the team's shape follows the ball's cell through the formation roles; with it, a
        // forward before the goal shoots at it; the goalkeeper dives for a shot on target.
        [Fact]
        public void AIDecisions()
        {
            TeamManager manager = StartMatch();
            Ball ball = Ball.Instance;
            Team left = manager.m_team1;
            manager.ActivateTeamAIs(true);

            float[] shape = new float[2];
            // Ball near x 5, then near x 60; the summed desired x must grow by more than 3 per
            // field player.
            for (int side = 0; side < 2; ++side)
            {
                ball.SetPosition(new Vector2(side == 0 ? 5f : 60f, 50f));
                Engine.Step();
                foreach (Player player in left.FieldPlayers) shape[side] += player.Physics.CurrentDesiredPosition.x;
            }
            Assert.True(shape[1] - shape[0] > 3f * left.FieldPlayers.Count);

            Player forward = left.FieldPlayers[9];
            Vector2 target = Vector2.zero;
            Ball.EventBallShot += (shooter, position, direction, force) => target = TestGame.Field<Vector2>(shooter, "m_shotTarget");
            forward.Physics.Teleport(new Vector2(32.5f, 80f));
            ball.SetPosition(new Vector2(32.5f, 80.5f));
            Engine.RunUntil(() => target != Vector2.zero, 300);
            // The left team attacks the right goal, so the shot aims at its goal line.
            Assert.Equal(GameGlobals.Pitch.RightGoal.GoalLineCenterPoint.y, target.y);

            Player keeper = manager.m_team2.GoalKeeper;
            // A lifted shot from in front of the right goal; its keeper must dive within 120
            // frames.
            Play(forward, new Vector2(29f, 88f), new Vector3(2f, 20f, 2f));
            Engine.RunUntil(() => keeper.IsDiving, 120);
            Assert.True(keeper.IsDiving);
        }
    
        // A (ground) pass to a teammate beyond the second-last defender in the opponents' half is offside once he
        // has the ball.
        [Fact]
        public void OffsideOnPass()
        {
            TeamManager manager = StartMatch();
            StopPlayers(manager);
            Ball ball = Ball.Instance;
            Player passer = manager.m_team1.FieldPlayers[6], receiver = manager.m_team1.FieldPlayers[9];
            Player offside = null;
            GameGlobals.OffsideCheck.EventOffsideOffense += (player, position) => offside = player;

            passer.Physics.Teleport(new Vector2(32.5f, 73f));
            receiver.Physics.Teleport(new Vector2(32.5f, 90f));
            // The receiver is held at y 90, beyond the defenders of the kick-off shape.
            receiver.Physics.SetDesiredPosition(new Vector2(32.5f, 90f), true);
            ball.SetPosition(new Vector2(32.5f, 73.5f));
            Engine.Step();
            ball.AssignPlayerInPossession(passer);
            passer.RequestPass(receiver);
            passer.UpdateCollisionStates(true);
            Engine.RunUntil(() => offside != null, 300);
            Assert.Equal(receiver, offside);
            Assert.Equal(receiver, ball.PlayerInPossession);
        }

        // Under the user's control the kick-off waits for his tap on a teammate: a tap at the teammate's point on the
        // screen passes to him.
        [Fact]
        public void TheUsersKickOffWaitsForATapOnATeammateAndPassesToHim()
        {
            TestGame.Reset();
            // The full program loads the team list over frames, hence the wait for TeamInfos.
            Host.Program.Start(Application.persistentDataPath);
            TeamManager teams = TeamManager.Instance;
            Engine.RunUntil(() => teams.TeamInfos != null, 60);
            GameManager game = Host.Program.StartMatch(teams.TeamInfos[0], teams.TeamInfos[1], false);
            Ball ball = Ball.Instance;
            Assert.True(Engine.RunUntil(() => game.GetSequenceOverseer.ActiveSequence is KickOffSequence && ball.PlayerInPossession != null &&
                TestGame.Field<object>(game.GetSequenceOverseer.ActiveSequence, "m_state").ToString() == "WaitForPlayer", 20000));
            Player kicker = ball.PlayerInPossession;
            Assert.Same(teams.PlayerControlledTeam, kicker.Team);
            // 300 frames without a tap: the kicker must still hold the ball.
            Engine.Run(300);
            Assert.Same(kicker, ball.PlayerInPossession);

            Player mate = kicker.Team.FindClosestTeamMate(kicker);
            // The mate's pitch position is turned into scene space, then into pixels, which must
            // lie on screen for the tap to land.
            Vector3 pixels = Camera.main.WorldToScreenPoint(MathHelper.ConvertWorldPosToScreen(mate.Physics.Position));
            Assert.True(pixels.x > 0f && pixels.x < Screen.width && pixels.y > 0f && pixels.y < Screen.height);
            Player receiver = null;
            Ball.EventBallPassed += (from, to, point) => receiver = to;
            EasyTouch.FeedTouchDown(0, pixels);
            // The touch is held for one frame before release.
            Engine.Step();
            EasyTouch.FeedTouchUp(0);
            Assert.True(Engine.RunUntil(() => receiver != null, 120));
            Assert.Same(mate, receiver);
        }

        // A .TAC file (name, a junk byte, 35 ball cells for each of ten players, trailing bytes) read into its
        // formation: one player cell per ball cell, high nibble x, low nibble y.
        [Fact]
        public void TacticFileIntoFormation()
        {
            TestGame.Reset();
            // The name "4-4-2(D)" is expected to give T442D.
            List<byte> data = new List<byte>(System.Text.Encoding.ASCII.GetBytes("4-4-2(D)"));
            data.Add(0);
            for (int player = 0; player < 10; ++player)
            {
                // Each byte is player << 4 | cell % 16: player 9 at cell 33 gives 0x91, read back
                // as Cell(9, 1).
                for (int cell = 0; cell < 35; ++cell) data.Add((byte)((player << 4) | (cell % 16)));
            }
            // Trailing bytes must not add cells: the mapping stays at 35.
            data.AddRange(new byte[] { 7, 7 });
            string path = Path.Combine(Application.persistentDataPath, "test.TAC");
            File.WriteAllBytes(path, data.ToArray());

            Formation formation = TACParser.LoadTacticFile(path);
            Assert.Equal(EFormationType.T442D, formation.Type);
            Assert.Equal(35, formation.CellMapping.Count);
            Assert.Equal(new Cell(9, 33 % 16), formation.CellMapping[33][9]);
            // The same bytes through a TextAsset give the same mapping: player 2 at cell 4 is
            // Cell(2, 4).
            Assert.Equal(new Cell(2, 4), TACParser.LoadTacticAsset(new TextAsset(data.ToArray())).CellMapping[4][2]);
        }
    }
}
