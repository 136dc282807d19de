// The tutorial (training) on the menu's pitch: its objects, buildable into the menu scene or loaded alone as
// the "Tutorial" scene. The tutorial starts by itself until PlayerPrefs "tutorial_completed" is set, then
// only its free play runs.
using System;
using UnityEngine;

namespace Host
{
    public static partial class SceneBuilders
    {
        public const string TutorialSceneName = "Tutorial";

        // The tutorial alone: camera, persistent services, then the tutorial's objects.
        public static void BuildTutorialScene()
        {
            Debug.Log("Scene " + TutorialSceneName + " started");
            CreateCamera("Main Camera").gameObject.AddComponent<CameraFollowTarget>();
            CreateDatabaseManager();
            BuildMenuServices();
            BuildTutorial();
        }

        // Touch input, the pitch with its ball and two teams (all benched), and the TutorialGameManager with the
        // steps in the order they run: take control, dribble, pass, shoot, tackle, completed, free play.
        public static TutorialGameManager BuildTutorial()
        {
            new GameObject("EasyTouch").AddComponent<EasyTouch>();
            GameObject input = new GameObject("Input");
            input.AddComponent<InputWrapper>();
            input.AddComponent<InputTimer>();
            input.AddComponent<PlayerController>();

            GameObject pitch = new GameObject("Pitch");
            pitch.AddComponent<Pitch>();
            pitch.AddComponent<UIPitch>();
            GameObject ball = new GameObject("Ball");
            ball.AddComponent<Ball>();
            ball.AddComponent<BallOut>();
            new GameObject("CollisionChecker").AddComponent<CollisionChecker>();

            TeamManager teamManager = new GameObject("TeamManager").AddComponent<TeamManager>();
            teamManager.m_team1 = CreateTutorialTeam(teamManager.gameObject, "Team1");
            teamManager.m_team2 = CreateTutorialTeam(teamManager.gameObject, "Team2");

            GameObject root = new GameObject("Tutorial");
            root.SetActive(false);
            root.AddComponent<SequenceOverseer>();
            TutorialGameManager manager = root.AddComponent<TutorialGameManager>();
            manager.m_gameSettings = root.AddComponent<GameSettings>();
            manager.m_teamParent = AddChild(root, "Players").transform;
            manager.m_buttons = new GameObject[0];
            manager.m_tutorialButton = AddChild(root, "TutorialButton");
            manager.m_tutorialButton.SetActive(false);

            LearnDribble dribble = AddStep<LearnDribble>(root, "LearnDribble");
            dribble.m_targetPoint = AddChild(root, "DribbleTarget");
            dribble.m_targetPoint.transform.localPosition = new Vector3(0f, 200f, 0f);
            LearnTackle tackle = AddStep<LearnTackle>(root, "LearnTackle");
            tackle.m_goalTarget = AddChild(root, "TackleTarget").transform;
            tackle.m_goalTarget.localPosition = new Vector3(0f, -300f, 0f);
            manager.m_steps = new TutorialSequenceBase[]
            {
                AddStep<LearnTakeControl>(root, "LearnTakeControl"), dribble, AddStep<LearnPass>(root, "LearnPass"),
                AddStep<LearnShoot>(root, "LearnShoot"), tackle, AddStep<TutorialCompleted>(root, "TutorialCompleted"),
                AddStep<FreePlay>(root, "FreePlay")
            };
            root.SetActive(true);
            return manager;
        }

        // A step with its instruction: a hand animation with its text label, hidden until the step starts.
        private static T AddStep<T>(GameObject root, string name) where T : TutorialSequenceBase
        {
            T step = AddChild(root, name).AddComponent<T>();
            step.m_visualInstruction = AddChild(step.gameObject, "Instruction");
            TutorialHandTapAnimation hand = step.m_visualInstruction.AddComponent<TutorialHandTapAnimation>();
            hand.m_infoLabel = AddChild(step.m_visualInstruction, "Label").AddComponent<UILabel>();
            step.m_visualInstruction.SetActive(false);
            return step;
        }

        // A team whose player prefab holds what a footballer needs to run (no art); the match scene's player
        // prefab, once SceneBuilders.Match.cs has one, should take its place.
        private static Team CreateTutorialTeam(GameObject parent, string name)
        {
            Team team = AddChild(parent, name).AddComponent<Team>();
            team.m_playerParent = AddChild(team.gameObject, "Players");
            GameObject prefab = AddChild(team.gameObject, "PlayerPrefab");
            prefab.SetActive(false);
            prefab.AddComponent<BoxCollider>();
            prefab.AddComponent<MeshRenderer>();
            tk2dSprite sprite = prefab.AddComponent<tk2dSprite>();
            prefab.AddComponent<tk2dSpriteAnimator>();
            prefab.AddComponent<PlayerMovement>();
            prefab.AddComponent<Player>();
            prefab.AddComponent<PlayerAI>();
            prefab.AddComponent<CollisionBehaviour>();
            UIPlayer ui = prefab.AddComponent<UIPlayer>();
            ui.m_mainSprite = sprite;
            ui.m_shadowSprite = AddChild(prefab, "Shadow").AddComponent<tk2dSprite>();
            ui.m_uihair = AddChild(prefab, "Hair").AddComponent<UIHair>();
            team.m_playerPrefab = prefab;
            return team;
        }
    }

    public static partial class Program
    {
        static partial void RegisterTutorialScene()
        {
            Engine.RegisterScene(SceneBuilders.TutorialSceneName, SceneBuilders.BuildTutorialScene);
        }
    }
}
