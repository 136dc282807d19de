// The tutorial (training) on the menu's pitch: its objects, buildable into the menu scene or loaded alone as
// the "Tutorial" scene. The tutorial starts by itself until PlayerPrefs "tutorial_completed" is set, then
// only its free play runs.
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
            // Before BuildTutorial, which asks Camera.main for its follower. Camera.main finds a
            // camera only by its MainCamera tag, and with no camera that check throws.
            CreateCamera("Main Camera");
            CreateDatabaseManager();
            BuildMenuServices();
            BuildTutorial();
        }

        // Touch input, the match's playing objects (SceneBuilders.MatchObjects.cs: pitch, ball, rules with the player
        // controller, the team manager), the camera's follower, and the TutorialGameManager with the steps in the order
        // they run: take control, dribble, pass, shoot, tackle, completed, free play.
        public static TutorialGameManager BuildTutorial()
        {
            new GameObject("EasyTouch").AddComponent<EasyTouch>();
            new GameObject("InputWrapper").AddComponent<InputWrapper>();
            CreateMatchObjects();
            // Needs TeamManager.Instance, so this comes after CreateMatchObjects. This is the
            // prefab itself, so the collider below reaches every player spawned from it.
            UIPlayer prefab = TeamManager.Instance.m_team1.m_playerPrefab.GetComponent<UIPlayer>();
            // The steps take the tapped player from the touch's picked object: a collider the size of the sprite.
            if (prefab.GetComponent<BoxCollider>() == null)
            {
                prefab.gameObject.AddComponent<BoxCollider>().size = new Vector3(10f, 16f, 1f);
            }

            GameObject root = new GameObject("Tutorial");
            // Inactive while it is filled. Components added under it wait for root.SetActive(true)
            // below before their Awake and OnEnable run, so they first run with every field set.
            root.SetActive(false);
            root.AddComponent<SequenceOverseer>();
            TutorialGameManager manager = root.AddComponent<TutorialGameManager>();
            manager.m_gameSettings = root.AddComponent<GameSettings>();
            // Only when none is current; the load's callback ignores the result.
            if (ColorSettings.Current == null)
            {
                root.AddComponent<ColorSettings>().LoadSettings(done => { });
            }
            manager.m_teamParent = AddChild(root, "Players").transform;
            manager.m_buttons = new GameObject[0];
            manager.m_tutorialButton = AddChild(root, "TutorialButton");
            manager.m_tutorialButton.SetActive(false);

            // The dribble's target and the tackle's goal, in screen units.
            LearnDribble dribble = AddStep<LearnDribble>(root, "LearnDribble");
            dribble.m_targetPoint = AddChild(root, "DribbleTarget");
            dribble.m_targetPoint.transform.localPosition = MathHelper.ConvertWorldPosToScreen(new Vector2(30f, 40f));
            LearnTackle tackle = AddStep<LearnTackle>(root, "LearnTackle");
            tackle.m_goalTarget = AddChild(root, "TackleTarget").transform;
            tackle.m_goalTarget.localPosition = MathHelper.ConvertWorldPosToScreen(new Vector2(32.5f, 5f));
            // The array sets the running order, not the order of creation. Dribble and tackle are
            // made above only to set their targets.
            manager.m_steps = new TutorialSequenceBase[]
            {
                AddStep<LearnTakeControl>(root, "LearnTakeControl"), dribble, AddStep<LearnPass>(root, "LearnPass"),
                AddStep<LearnShoot>(root, "LearnShoot"), tackle, AddStep<TutorialCompleted>(root, "TutorialCompleted"),
                AddStep<FreePlay>(root, "FreePlay")
            };
            root.SetActive(true);
            // After activation, so GameSettings has had its Awake before it loads.
            manager.m_gameSettings.LoadSettings(done => { });
            // A scene that already has a follower gets no second one.
            if (Camera.main.GetComponent<CameraFollowTarget>() == null)
            {
                CreateCameraFollower();
            }
            return manager;
        }

        // A step with its instruction: a hand animation with its text label, hidden until the step starts.
        private static T AddStep<T>(GameObject root, string name) where T : TutorialSequenceBase
        {
            T step = AddChild(root, name).AddComponent<T>();
            step.m_visualInstruction = AddChild(step.gameObject, "Instruction");
            TutorialHandTapAnimation hand = step.m_visualInstruction.AddComponent<TutorialHandTapAnimation>();
            hand.m_infoLabel = AddChild(step.m_visualInstruction, "Label").AddComponent<UILabel>();
            // Only the instruction is hidden; the step's own object stays active.
            step.m_visualInstruction.SetActive(false);
            return step;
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
