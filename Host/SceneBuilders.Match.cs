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
            // The load's completion is not waited for; the callbacks are empty.
            settings.LoadSettings(done => { });
            // The colour settings go on the same object as the game settings, and only when the
            // menus have not loaded them.
            if (ColorSettings.Current == null)
            {
                settings.gameObject.AddComponent<ColorSettings>().LoadSettings(done => { });
            }
            // The arena needs ColorSettings.Current, so it comes after the lines above.
            BuildArena(pitch.GetComponent<UIPitch>(), pitch.GetComponent<UIPitch>().PitchBounds);

            CreateCameraFollower();
            // Camera.main must find a camera by now, or this throws.
            Camera.main.gameObject.AddComponent<SubstitutionCamera>();

            GameObject game = new GameObject("GameManager");
            // Inactive while the sequences and the manager's fields are set. The SetActive(true)
            // below wakes them all together, with m_gameSettings and m_teamParent already in
            // place.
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
            // This finds the arena BuildArena made, so BuildMatch must build the arena before
            // calling this.
            gui.m_introScreen.m_arenaBuilder = UnityEngine.Object.FindObjectOfType<ArenaBuilder>();
            // The kit textures, by kit name, the line-up's player icons are coloured from.
            gui.m_introScreen.m_kitTextures = new List<Texture2D>();
            // Home then away, each with its home and away kit: four textures in a match, none when
            // no teams are set up.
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
            // In a career the outro's next shows the match's earnings in its place.
            GameObject postCareer = AddChild(root, "PostCareerMatch");
            postCareer.AddComponent<UIPanel>();
            postCareer.AddComponent<UIPostCareerMatch>();
            postCareer.SetActive(false);
            outro.AddComponent<OutroScreenMenu>().m_postCareerPopup = postCareer;
            outro.SetActive(false);
            gui.m_outroScreenObject = outro;

            GameObject scoreBoard = AddChild(root, "ScoreBoard");
            scoreBoard.AddComponent<UIPanel>();
            ScoreBoardMenu board = scoreBoard.AddComponent<ScoreBoardMenu>();
            // The header's text at each break (Language.en.resx's Ingame.Period.*).
            board.m_periodKeyMapping = new List<ScoreBoardMenu.PeriodKeyMapping>();
            // Every period from Second to End inclusive, keyed by the period's enum name.
            for (GameManager.EPeriod period = GameManager.EPeriod.Second; period <= GameManager.EPeriod.End; period++)
            {
                board.m_periodKeyMapping.Add(new ScoreBoardMenu.PeriodKeyMapping { period = period, key = "Ingame.Period." + period });
            }
            // The scoreboard and MainGUI share this one object, and the tactics screen takes it
            // too.
            gui.m_tacticsButton = board.m_tacticsButton = AddChild(scoreBoard, "TacticsButton");
            scoreBoard.SetActive(false);
            gui.m_scoreBoardObject = scoreBoard;

            GameObject buttonPrefab = AddChild(root, "SubstitutionButtonPrefab");
            buttonPrefab.AddComponent<BoxCollider>();
            buttonPrefab.AddComponent<SubstitutionButton>();
            // An inactive template, so only its copies appear as buttons.
            buttonPrefab.SetActive(false);
            SubstitutionUI subs = gui.m_substitutionUIScript = AddChild(root, "SubstitutionUI").AddComponent<SubstitutionUI>();
            subs.m_substitutionButtonPrefab = buttonPrefab;
            subs.m_swapButton = AddChild(subs.gameObject, "SwapButton");
            subs.m_swapButton.AddComponent<UIFormationSwapButton>();
            subs.m_swapButton.AddComponent<SubstitutionSwapButton>().m_substitutionUI = subs;
            subs.m_backButton = AddChild(subs.gameObject, "DoneButton");
            subs.m_backButton.AddComponent<SubstitutionDoneButton>();

            // The request button: its tap scaling (UIButtonScaleOnClick) gives way to bouncing (UIPingPongTweener) while
            // its request waits.
            gui.m_substitutionButton = AddChild(root, "RequestSubsButton").AddComponent<UIRequestSubsButton>();
            gui.m_substitutionButton.gameObject.AddComponent<BoxCollider>();
            gui.m_substitutionButton.gameObject.AddComponent<UIButtonScaleOnClick>();
            gui.m_substitutionButton.gameObject.AddComponent<UIPingPongTweener>();

            // A tap on the pause button toggles the pause menu (its NGUI button's click delegate).
            UIPauseMenu pause = gui.m_pauseMenu = AddChild(root, "PauseMenu").AddComponent<UIPauseMenu>();
            pause.m_pauseButton = AddChild(root, "PauseButton");
            pause.m_pauseButton.AddComponent<UISprite>();
            EventDelegate.Add(pause.m_pauseButton.AddComponent<UIButton>().onClick, pause.TogglePause);
            pause.m_subsButton = gui.m_substitutionButton.gameObject;

            // The score panel GameInformationMenu shows is the ScoreView (which hides itself until shown).
            GameInformationMenu information = gui.m_gameInformationMenuScript = AddChild(root, "GameInformation").AddComponent<GameInformationMenu>();
            information.m_currentScorePanel = AddChild(information.gameObject, "ScorePanel").AddComponent<UIPanel>();
            information.m_scoreView = information.m_currentScorePanel.gameObject.AddComponent<ScoreView>();
            // The collider goes on the pause button, not on the information panel.
            information.m_pauseButtonCollider = pause.m_pauseButton.AddComponent<BoxCollider>();
            gui.m_playerIndicatorScript = AddChild(root, "PlayerIndicators").AddComponent<UIPlayerIndicators>();
            CreateTacticsScreen(root, board, subs);

            // Passing true includes the inactive screens' behaviours, which is all of them while
            // the root is off.
            foreach (MonoBehaviour behaviour in root.GetComponentsInChildren<MonoBehaviour>(true))
            {
                Wire(behaviour, 2);
            }
            // The line-up's labels all take one size (IntroScreenMenu's LateUpdate matches them).
            foreach (UILabel label in intro.GetComponentsInChildren<UILabel>(true))
            {
                label.gameObject.AddComponent<LabelMatchSize>();
            }
            // The root is the last object activated, so every menu under it wakes with its
            // references set.
            root.SetActive(true);
        }

        // The tactics screen the scoreboard's tactics button opens at a break (and its done button closes): the
        // player's line-up on the pitch, the formations, the energy items and, on its second page, the substitutions.
        private static void CreateTacticsScreen(GameObject root, ScoreBoardMenu board, SubstitutionUI subs)
        {
            GameObject go = AddChild(root, "TacticsScreen");
            // Hidden until the tactics button opens it.
            go.SetActive(false);
            TacticsScreenMenu tactics = go.AddComponent<TacticsScreenMenu>();
            tactics.m_tacticsButton = board.m_tacticsButton;
            tactics.m_pitchPositions = AddChild(go, "PitchPositions").AddComponent<UIPitchPositions>();
            tactics.m_pitchPositions.m_cardPrefab = AddChild(go, "PlayerCardPrefab").AddComponent<UIPlayerCard>();
            tactics.m_pitchPositions.m_cardPrefab.gameObject.SetActive(false);
            tactics.m_formationSelect = AddChild(go, "FormationSelection").AddComponent<FormationSelection>();
            tactics.m_formationSelect.m_firstButton = AddChild(tactics.m_formationSelect.gameObject, "FormationButton").AddComponent<FormationButton>();
            tactics.m_subsUI = subs;
            tactics.m_swapButton = subs.m_swapButton;
            // The tactics button and the done button share one handler, so either of them toggles
            // the screen.
            EventDelegate.Add(board.m_tacticsButton.AddComponent<UIButton>().onClick, tactics.OnTacticsButtonPressed);
            EventDelegate.Add(AddChild(go, "DoneButton").AddComponent<UIButton>().onClick, tactics.OnTacticsButtonPressed);
        }
    }
}
