// Game_XPlatform, the match scene: the pitch, the ball and the rules, the camera, the HUD and the GameManager with
// its sequences. The teams come from the persistent TeamManager (GameManager.Start hands them the team parent).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    public static partial class SceneBuilders
    {
        // The sequences the SequenceOverseer finds in the GameManager's children, one object each (some move their
        // own transform as the camera's target).
        private static readonly Type[] s_sequences =
        {
            typeof(IntroSequence), typeof(KickOffSequence), typeof(GameSequence), typeof(GoalCelebrationSequence),
            typeof(HalfTimeSequence), typeof(CornerKickSequence), typeof(GoalKickSequence), typeof(ThrowInSequence),
            typeof(FreeKickSequence), typeof(OffsideSequence), typeof(CardSequence), typeof(PenaltyShotSequence),
            typeof(PenaltyShootoutSequence), typeof(GKPossessionSequence), typeof(SubstitutionSequence), typeof(OutroSequence),
        };

        static partial void BuildMatch()
        {
            // Touch input, then the pitch, the ball with BallOut and the rules with the player controller
            // (SceneBuilders.MatchObjects.cs), the stadium and the weather around them (SceneBuilders.Arena.cs).
            new GameObject("EasyTouch").AddComponent<EasyTouch>();
            new GameObject("InputWrapper").AddComponent<InputWrapper>();
            new GameObject("Pause").AddComponent<Pause>();
            Pitch pitch = CreatePitch();
            CreateBall();
            CreateMatchRules();
            // In a match both teams play (the tutorial keeps the AI team's players still), and the team AIs wake with
            // the scene (their Start listens to the ball's possession); the intro then stops them.
            TeamManager.Instance.m_inactivateAITeam = false;
            TeamManager.Instance.ActivateTeamAIs();

            // The game settings (from the static data) and the colour settings, unless the menus loaded them already.
            GameSettings settings = new GameObject("GameSettings").AddComponent<GameSettings>();
            settings.LoadSettings(done => { });
            if (ColorSettings.Current == null)
            {
                settings.gameObject.AddComponent<ColorSettings>().LoadSettings(done => { });
            }
            BuildArena(pitch.GetComponent<UIPitch>(), pitch.GetComponent<UIPitch>().PitchBounds);

            CreateCameraFollower();
            Camera.main.gameObject.AddComponent<SubstitutionCamera>();

            GameObject game = new GameObject("GameManager");
            game.SetActive(false);
            foreach (Type sequence in s_sequences)
            {
                AddChild(game, sequence.Name).AddComponent(sequence);
            }
            game.AddComponent<SequenceOverseer>();
            GameManager manager = game.AddComponent<GameManager>();
            manager.m_gameSettings = settings;
            manager.m_teamParent = AddChild(game, "Teams").transform;
            game.SetActive(true);

            // After the GameManager: its Start hands the teams their players before the HUD's Start lists them.
            CreateMainGUI();
            new GameObject("EnergyManager").AddComponent<EnergyManager>();
        }

        // The hair a benched player shows, attached to the template's sprite (as the tutorial's builder does).
        // MainGUI and the menus the sequences call, built inactive and woken together as the scene's objects are.
        private static void CreateMainGUI()
        {
            GameObject root = new GameObject("MainGUI");
            root.SetActive(false);
            MainGUI gui = root.AddComponent<MainGUI>();

            GameObject intro = AddChild(root, "IntroScreen");
            intro.AddComponent<UIPanel>();
            gui.m_introScreen = intro.AddComponent<IntroScreenMenu>();
            gui.m_introScreen.m_arenaBuilder = UnityEngine.Object.FindObjectOfType<ArenaBuilder>();
            // The kit textures, by kit name, the line-up's player icons are coloured from.
            gui.m_introScreen.m_kitTextures = new List<Texture2D>();
            foreach (Team team in new[] { TeamManager.Instance.HomeTeam, TeamManager.Instance.AwayTeam })
            {
                if (team != null && team.Info != null)   // no teams set up: the scene loaded with no match
                {
                    gui.m_introScreen.m_kitTextures.Add(new Texture2D(1, 1) { name = team.Info.homeKit });
                    gui.m_introScreen.m_kitTextures.Add(new Texture2D(1, 1) { name = team.Info.awayKit });
                }
            }
            intro.SetActive(false);

            GameObject outro = AddChild(root, "OutroScreen");
            outro.AddComponent<UIPanel>();
            outro.AddComponent<OutroScreenMenu>();
            outro.SetActive(false);
            gui.m_outroScreenObject = outro;

            GameObject scoreBoard = AddChild(root, "ScoreBoard");
            scoreBoard.AddComponent<UIPanel>();
            scoreBoard.AddComponent<ScoreBoardMenu>();
            scoreBoard.SetActive(false);
            gui.m_scoreBoardObject = scoreBoard;

            GameObject buttonPrefab = AddChild(root, "SubstitutionButtonPrefab");
            buttonPrefab.AddComponent<BoxCollider>();
            buttonPrefab.AddComponent<SubstitutionButton>();
            buttonPrefab.SetActive(false);
            gui.m_substitutionUIScript = AddChild(root, "SubstitutionUI").AddComponent<SubstitutionUI>();
            gui.m_substitutionUIScript.m_substitutionButtonPrefab = buttonPrefab;

            gui.m_pauseMenu = AddChild(root, "PauseMenu").AddComponent<UIPauseMenu>();
            gui.m_pauseMenu.m_pauseButton = AddChild(root, "PauseButton");
            gui.m_pauseMenu.m_pauseButton.AddComponent<UISprite>();

            gui.m_gameInformationMenuScript = AddChild(root, "GameInformation").AddComponent<GameInformationMenu>();
            gui.m_playerIndicatorScript = AddChild(root, "PlayerIndicators").AddComponent<UIPlayerIndicators>();
            gui.m_substitutionButton = AddChild(root, "RequestSubsButton").AddComponent<UIRequestSubsButton>();
            gui.m_substitutionButton.gameObject.AddComponent<BoxCollider>();

            foreach (MonoBehaviour behaviour in root.GetComponentsInChildren<MonoBehaviour>(true))
            {
                Wire(behaviour, 2);
            }
            // The line-up's labels all take one size (IntroScreenMenu's LateUpdate matches them).
            foreach (UILabel label in intro.GetComponentsInChildren<UILabel>(true))
            {
                label.gameObject.AddComponent<LabelMatchSize>();
            }
            root.SetActive(true);
        }
    }
}
