// The match's playing objects, as Game_XPlatform holds them: the pitch, the ball, the rules, the team manager with its
// two teams and the player template they spawn from. The match scene's builder (and tests) call these.
using UnityEngine;

namespace Host
{
    public static partial class SceneBuilders
    {
        // The kits the static data's teams wear, and the hair.
        public static readonly string[] SpriteKitKeys = { "plain", "hair_plain" };

        // The pitch (Pitch, and UIPitch for the camera).
        public static Pitch CreatePitch()
        {
            GameObject go = new GameObject("Pitch");
            go.AddComponent<UIPitch>();
            return go.AddComponent<Pitch>();
        }

        // The ball (slowing by 8 a second each second on the grass) with its out-of-play judge (BallOut sets
        // GameGlobals.BallOut).
        public static Ball CreateBall()
        {
            GameObject go = new GameObject("Ball");
            go.SetActive(false);
            Ball ball = go.AddComponent<Ball>();
            ball.m_friction = -8f;
            go.AddComponent<BallOut>();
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
        public static GameObject CreatePlayerPrefab(GameObject holder)
        {
            GameObject go = AddChild(holder, "PlayerPrefab");
            tk2dSprite sprite = go.AddComponent<tk2dSprite>();
            go.AddComponent<tk2dSpriteAnimator>();
            UIPlayer ui = go.AddComponent<UIPlayer>();
            ui.m_mainSprite = sprite;
            ui.m_shadowSprite = AddChild(go, "Shadow").AddComponent<tk2dSprite>();
            ui.m_hairMainSprite = AddChild(go, "Hair").AddComponent<tk2dSprite>();
            ui.m_diveShadowSprite = AddChild(go, "DiveShadow");
            go.AddComponent<Player>();
            go.AddComponent<PlayerAI>();
            go.AddComponent<CollisionBehaviour>();
            return go;
        }

        // The team manager (kept across scenes) with its sprite kits and the two teams (their AIs off), each spawning from the
        // template.
        public static TeamManager CreateTeamManager()
        {
            GameObject go = new GameObject("TeamManager");
            go.SetActive(false);
            TeamManager manager = go.AddComponent<TeamManager>();
            SpriteKitManager kits = go.AddComponent<SpriteKitManager>();
            kits.m_kitMaterial = new Material(Shader.Find("tk2d/BlendVertexColor"));
            kits.m_animationLibrary = new tk2dSpriteAnimation();
            foreach (string key in SpriteKitKeys)
            {
                kits.m_spriteKit.Add(new SpriteKit(key));
            }
            manager.m_spriteKitManager = kits;

            GameObject prefabs = AddChild(go, "Prefabs");
            prefabs.SetActive(false);
            GameObject prefab = CreatePlayerPrefab(prefabs);
            manager.m_team1 = CreateTeam(go, "Team1", prefab);
            manager.m_team2 = CreateTeam(go, "Team2", prefab);
            go.SetActive(true);
            return manager;
        }

        private static Team CreateTeam(GameObject parent, string name, GameObject prefab)
        {
            Team team = AddChild(parent, name).AddComponent<Team>();
            // The team's AI waits for the kick-off (TeamManager.ActivateTeamAIs).
            team.gameObject.AddComponent<TeamAI>().enabled = false;
            team.m_playerPrefab = prefab;
            team.m_playerParent = team.gameObject;
            return team;
        }

        // All the above.
        public static void CreateMatchObjects()
        {
            CreatePitch();
            CreateBall();
            CreateMatchRules();
            if (!TeamManager.HasInstance)
            {
                CreateTeamManager();
            }
        }
    }
}
