// The match's playing objects, as Game_XPlatform holds them: the pitch, the ball, the rules, the team manager with its
// two teams and the player template they spawn from. The match scene's builder (and tests) call these.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Host
{
    public static partial class SceneBuilders
    {
        // The kits the static data's teams wear, and the hair.
        public static readonly string[] SpriteKitKeys = { "plain", "hair_plain" };

        // The pitch (Pitch, and UIPitch for the camera). The camera and the sprites work in screen units, ten to the metre
        // with the origin at the pitch's centre, where CameraFollowTarget starts (set by no game code); UIPitch takes the
        // pitch in them.
        public static Pitch CreatePitch()
        {
            GameObject go = new GameObject("Pitch");
            UIPitch ui = go.AddComponent<UIPitch>();
            Pitch pitch = go.AddComponent<Pitch>();
            // Both axes use the same factor, so sprites keep their proportions; the offsets below
            // and the camera's bounds assume this value.
            GameGlobals.ToScreenXFactor = GameGlobals.ToScreenYFactor = 10f;
            GameGlobals.WorldOffset = pitch.CenterPoint;
            // The screen offset is the world centre times the same factor, so the two offsets name
            // the same point. A centre at (3, 5) metres gives (30, 50) screen units.
            GameGlobals.ScreenOffset = pitch.CenterPoint * 10f;
            // Centred on zero because the screen origin is the pitch's centre. A pitch 60 wide and
            // 100 long gives 600 by 1000 screen units, from -300 to 300 and from -500 to 500.
            ui.SetPitchBounds(new Bounds(Vector3.zero, new Vector3(pitch.m_width, pitch.m_length) * 10f));
            return pitch;
        }

        // The camera that follows play, turned a quarter so that the pitch's length (y) runs across the landscape screen,
        // as CameraFollowTarget reads the view's width along y.
        public static CameraFollowTarget CreateCameraFollower()
        {
            // A quarter turn about z puts the pitch's y along the screen's width.
            Camera.main.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
            Camera.main.gameObject.AddComponent<tk2dCamera>();
            return Camera.main.gameObject.AddComponent<CameraFollowTarget>();
        }

        // The ball (slowing by 8 a second each second on the grass) with its out-of-play judge (BallOut sets
        // GameGlobals.BallOut).
        public static Ball CreateBall()
        {
            GameObject go = new GameObject("Ball");
            // While inactive, the added components don't wake. Ball and BallOut first run with
            // both present and the friction already set.
            go.SetActive(false);
            Ball ball = go.AddComponent<Ball>();
            ball.m_friction = -8f;
            go.AddComponent<BallOut>();
            // Waking here runs both components' setup with the friction in place.
            go.SetActive(true);
            return ball;
        }

        // The referee's side: fouls, offside, the collision checker and the user's player controller.
        public static void CreateMatchRules()
        {
            new GameObject("FoulCheck").AddComponent<FoulCheck>();
            new GameObject("OffsideCheck").AddComponent<OffsideCheck>();
            new GameObject("CollisionChecker").AddComponent<CollisionChecker>();
            GameObject controller = new GameObject("PlayerController");
            controller.AddComponent<InputTimer>();
            controller.AddComponent<PlayerController>();
        }

        // The template a team spawns its players from, under an inactive holder as a prefab stays out of play: the sprite
        // with its animator, the shadows, the player, his AI and his collisions.
        public static GameObject CreatePlayerPrefab(GameObject holder, tk2dSpriteAnimation animations)
        {
            GameObject go = AddChild(holder, "PlayerPrefab");
            tk2dSprite sprite = go.AddComponent<tk2dSprite>();
            go.AddComponent<tk2dSpriteAnimator>();
            UIPlayer ui = go.AddComponent<UIPlayer>();
            ui.m_mainSprite = sprite;
            ui.m_shadowSprite = AddChild(go, "Shadow").AddComponent<tk2dSprite>();
            ui.m_hairMainSprite = AddChild(go, "Hair").AddComponent<tk2dSprite>();
            // The hair, attached to the player's sprite, animated as the body is.
            ui.m_hairMainSprite.gameObject.AddComponent<MeshRenderer>();
            // The hair's animator is given the body's library, so the hair and the body name their
            // clips alike.
            ui.m_hairMainSprite.gameObject.AddComponent<UIHairAnimator>().GetComponent<tk2dSpriteAnimator>().Library = animations;
            UIHair hair = ui.m_uihair = AddChild(go, "UIHair").AddComponent<UIHair>();
            hair.m_uiPlayer = ui;
            // The attach point sits on the body's object. The hair's transform is listed so it
            // follows the body sprite's attach point.
            hair.m_hairAttachPoint = go.AddComponent<tk2dSpriteAttachPoint>();
            hair.m_hairAttachPoint.attachPoints.Add(ui.m_hairMainSprite.transform);
            ui.m_diveShadowSprite = AddChild(go, "DiveShadow");
            go.AddComponent<Player>();
            go.AddComponent<PlayerAI>();
            go.AddComponent<CollisionBehaviour>();
            // The template's animations are matched once, as the editor does; its copies relink them.
            go.GetComponent<tk2dSpriteAnimator>().Library = animations;
            // The precache uses the same name-to-identifier function that chose the library's
            // clips. The ids the template caches match the clips it holds.
            ui.PrecacheAnimations(UIPlayer.AnimationNameToIdentifier);
            ui.m_hairMainSprite.GetComponent<UIHairAnimator>().PrecacheAnimations(UIPlayer.AnimationNameToIdentifier);
            return go;
        }

        // The team manager (kept across scenes) with its sprite kits and the two teams (their AIs off), each spawning from the
        // template.
        public static TeamManager CreateTeamManager()
        {
            GameObject go = new GameObject("TeamManager");
            // Kept inactive until the kits, the template and both teams are in place, so the
            // manager wakes with them set.
            go.SetActive(false);
            TeamManager manager = go.AddComponent<TeamManager>();
            SpriteKitManager kits = go.AddComponent<SpriteKitManager>();
            // Shader.Find returns null when the shader is not included in the build, so this
            // shader must ship with it.
            kits.m_kitMaterial = new Material(Shader.Find("tk2d/BlendVertexColor"));
            kits.m_animationLibrary = CreateAnimationLibrary();
            foreach (string key in SpriteKitKeys)
            {
                kits.m_spriteKit.Add(new SpriteKit(key));
            }
            manager.m_spriteKitManager = kits;

            GameObject prefabs = AddChild(go, "Prefabs");
            // The inactive holder keeps the template's Player, AI and collisions from running. The
            // template itself stays active, so a copy placed under an active parent wakes at once.
            prefabs.SetActive(false);
            GameObject prefab = CreatePlayerPrefab(prefabs, kits.m_animationLibrary);
            // Both teams spawn from the one template.
            manager.m_team1 = CreateTeam(go, "Team1", prefab);
            manager.m_team2 = CreateTeam(go, "Team2", prefab);
            // The manager, the kits and the teams wake here. The template stays asleep under its
            // inactive holder.
            go.SetActive(true);
            return manager;
        }

        // The players' animations as the art names them (prefix_group_direction, and the keepers' dive, jump and ball-dive
        // clips), one blank clip for each animation the game plays (the art is absent).
        private static tk2dSpriteAnimation CreateAnimationLibrary()
        {
            string[] directions = { "n", "ne", "e", "se", "s", "sw", "w", "nw" };
            List<string> names = new List<string>();
            foreach (string prefix in new[] { "player", "goalie" })
            {
                foreach (UIPlayer.EAnimationGroup group in Enum.GetValues(typeof(UIPlayer.EAnimationGroup)))
                {
                    string groupName = group.ToString().ToLowerInvariant();
                    foreach (string direction in directions)
                    {
                        // The goal group has idle and run clips in each direction, so each prefix
                        // gets 16 goal names.
                        if (group == UIPlayer.EAnimationGroup.Goal)
                        {
                            names.AddRange(new[] { "idle", "run" }.Select(sub => prefix + "_goal_" + sub + "_" + direction));
                        }
                        else if (group == UIPlayer.EAnimationGroup.Dive)
                        {
                            // Two sides times five states in eight directions gives 80 dive names
                            // per prefix.
                            names.AddRange(new[] { "ls", "rs" }.SelectMany(side => new[] { "catch", "miss", "high", "low", "mid" }.Select(state => prefix + "_dive_" + side + "_" + state + "_" + direction)));
                        }
                        else if (group == UIPlayer.EAnimationGroup.BallDive)
                        {
                            names.AddRange(new[] { "catch", "miss" }.Select(state => prefix + "_balldive_" + state + "_" + direction));
                        }
                        else if (group != UIPlayer.EAnimationGroup.Invalid && group != UIPlayer.EAnimationGroup.Jump)
                        {
                            names.Add(prefix + "_" + groupName + "_" + direction);
                        }
                    }
                }
                // These four jump names have no direction suffix.
                names.AddRange(new[] { "ls", "rs" }.SelectMany(side => new[] { "catch", "miss" }.Select(state => prefix + "_jump_" + side + "_" + state)));
            }

            Dictionary<int, tk2dSpriteAnimationClip> clips = new Dictionary<int, tk2dSpriteAnimationClip>();
            foreach (string name in names)
            {
                int id;
                // A name the identifier function rejects, or maps to -1, gets no clip. Of two
                // names with one id, the first keeps it.
                if (UIPlayer.AnimationNameToIdentifier(name, null, out id) && id != -1 && !clips.ContainsKey(id))
                {
                    // Each clip gets one blank frame, so it has a frame to play.
                    clips[id] = new tk2dSpriteAnimationClip { name = name, frames = new[] { new tk2dSpriteAnimationFrame() } };
                }
            }
            return new tk2dSpriteAnimation { clips = clips.Values.ToArray() };
        }

        private static Team CreateTeam(GameObject parent, string name, GameObject prefab)
        {
            Team team = AddChild(parent, name).AddComponent<Team>();
            // The team's AI waits for the kick-off (TeamManager.ActivateTeamAIs).
            team.gameObject.AddComponent<TeamAI>().enabled = false;
            team.m_playerPrefab = prefab;
            // Players spawn under the team's own object.
            team.m_playerParent = team.gameObject;
            return team;
        }

        // All the above.
        public static void CreateMatchObjects()
        {
            CreatePitch();
            CreateBall();
            CreateMatchRules();
            // The team manager survives scene changes. A later match scene reuses it rather than
            // building a second one.
            if (!TeamManager.HasInstance)
            {
                CreateTeamManager();
            }
        }
    }
}
