/*
 * Runs one football match: it keeps the match clock, moves through the periods (two halves,
 * optional two overtime halves, a penalty shootout, game over), keeps both teams' statistics and
 * turns pitch events into sequences run by the SequenceOverseer. Awake registers the single
 * instance and sets up the overseer before OnEnable subscribes to ball-out, ball, foul, offside
 * and sequence events. Each event handler updates statistics and usually calls StartSequence,
 * which decides whether a sequence starts now or is queued. Update only flags that a period's
 * minutes are used up; the period ends in EndHalf, reached from a HalfOver ball-out or from the
 * end of certain sequences, and the next period starts when a KickOff sequence ends. EndGame tears
 * the match down inside a scene-loading callback.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(SequenceOverseer))]
public class GameManager : MonoBehaviour {
    #region Inner structs
    /// <summary>
    /// Each period has a NotStarted state, held until a KickOff sequence ends, and a Started state
    /// in which the clock counts toward the period's limit; OnSequenceDeactivated moves NotStarted
    /// to Started and EndHalf moves Started to the next NotStarted state.
    /// </summary>
    public enum EGameState
    {
        FirstPeriodNotStarted = 0,
        FirstPeriodStarted = 1,
        SecondPeriodNotStarted = 2,
        SecondPeriodStarted = 3,
        FirstOvertimePeriodNotStarted = 4,
        FirstOvertimePeriodStarted = 5,
        SecondOvertimePeriodNotStarted = 6,
        SecondOvertimePeriodStarted = 7,

        GameOver = 8,

        PenaltyShootout = 9,
    }

    /// <summary>
    /// Advanced in EndHalf and GameOver alongside m_state; while it is Penalties the goal getters
    /// report shootout goals instead of match goals.
    /// </summary>
    public enum EPeriod
    {
        First = 0,
        Second = 1,
        FirstOvertime = 2,
        SecondOvertime = 3,
        Penalties = 4,
        End = 5,
    }
    #endregion

    #region Public variables
    public int m_maxIncidentTranslations = 1;
    #endregion

    #region Private variables
    /// <summary>
    /// Set once in Awake; a second GameManager throws there instead of replacing this one.
    /// </summary>
    private static GameManager s_instance = null;

    private EGameState       m_state;
    private EPeriod          m_currentPeriod;

    private GameStatistics   m_playerControlledTeamStats   = new GameStatistics(true);
    private GameStatistics   m_opponentControlledTeamStats = new GameStatistics(false);

    /// <summary>
    /// Game seconds added per real second; at 25 one game minute takes 2.4 real seconds. Start
    /// overwrites it from the current GameSettings.
    /// </summary>
    private float            m_gameTimeScale = 25.0f;
    /// <summary>
    /// Period limits derive from these two values: half time at 45, full time at 90, overtime half
    /// at 90 + 15 = 105 and the end of overtime at 120.
    /// </summary>
    private int              m_totalGameMinutes = 90;
    private int              m_overtimeTotalMinutes = 30;
    /// <summary>
    /// Starts paused; OnBallOut pauses it for any ball-out other than HalfOver, and other code
    /// resumes it through GameTimePaused.
    /// </summary>
    private bool             m_gameTimePaused = true;
    public GameSettings m_gameSettings;

    public Transform m_teamParent;

    private SequenceOverseer m_sequenceOverseer;

    /// <summary>
    /// Possession is counted in game seconds per team; m_ballPossessionTimer holds the value of
    /// m_gameTimeTotalSecondCounter when the current team gained the ball.
    /// </summary>
    private float            m_playerTeamBallPossession;
    private float            m_opponentTeamBallPossession;
    private float            m_ballPossessionTimer;
    private bool             m_possessionIsInPlayerControl;
    private bool             m_possessionCountStarted;

    /// <summary>
    /// Minutes and seconds form the visible clock; seconds wrap at 60, while the total counter
    /// never wraps and is only used to time possession.
    /// </summary>
    private int              m_gameTimeMinutes;
    private float            m_gameTimeSeconds;
    private float            m_gameTimeTotalSecondCounter;

    /// <summary>
    /// Set by Update when a period reaches its minute limit, which stops the clock; cleared by
    /// EndHalf and when a kick-off starts the next period.
    /// </summary>
    private bool             m_waitingOnBallOut = false;
    /// <summary>
    /// True from a foul penalty shot until the PenaltyShot sequence ends, so PenaltyShootout also
    /// reports true during in-game penalties.
    /// </summary>
    private bool             m_penaltyShotActive = false;
    /// <summary>
    /// Makes EndGame run its teardown only once, however many times it is called.
    /// </summary>
    private bool             isEndingGame = false;
    #endregion

    #region Events and Delegates
    /// <summary>
    /// Both events pass the regular Goals of the player-controlled team, then of the opponent;
    /// shootout goals are not included.
    /// </summary>
    public event Action<int, int> OnGameOver;
    public event Action<int, int> OnHalfTime;
    #endregion

    #region Getters/Setters
    public static GameManager Instance
    {
        get
        {
            // Throws rather than returning null, so callers that may run without a match should
            // test HasInstance first.
            if (s_instance == null)
                throw new UnityEngine.UnityException("GameManager: Missing instance!");

            return s_instance;
        }
    }

    public static bool HasInstance
    {
        get
        {
            return (s_instance != null);
        }
    }

    public float GameTimeScale
    {
        get { return m_gameTimeScale; }
        // Logs a warning on every assignment; Start also overwrites the value from GameSettings.
        set 
        { 
            Debug.LogWarning("ONLY USE FOR DEV PURPOSE!");
            m_gameTimeScale = value; 
        }
    }

    public float GameTimeMinutes
    {
        get { return m_gameTimeMinutes; }
    }

    public float GameTimeSeconds
    {
        get { return m_gameTimeSeconds; }
    }

    public float TotalGameMinutes
    {
        get { return m_totalGameMinutes; }
    }

    public int PlayerControlledTeamGoals
    {
        // During the shootout only the shootout tally is shown, not the match score.
        get { return (m_currentPeriod == EPeriod.Penalties) ? m_playerControlledTeamStats.PenaltyGoals : m_playerControlledTeamStats.Goals; }
    }

    public int OpponentControlledTeamGoals
    {
        get { return (m_currentPeriod == EPeriod.Penalties) ? m_opponentControlledTeamStats.PenaltyGoals : m_opponentControlledTeamStats.Goals; }
    }

    public bool GameTimePaused
    {
        get { return m_gameTimePaused; }
        set { m_gameTimePaused = value; }
    }

    public bool WaitingOnBallOut
    {
        get
        {
            return m_waitingOnBallOut;
        }
    }

    public EGameState State
    {
        get { return m_state; }
    }

    public bool IsInTransitionStateOrEnded
    {
        // True between periods and after game over; PenaltyShootout is not counted as a transition
        // state.
        get { return (m_state == EGameState.FirstPeriodNotStarted ||
                      m_state == EGameState.SecondPeriodNotStarted ||
                      m_state == EGameState.FirstOvertimePeriodNotStarted ||
                      m_state == EGameState.SecondOvertimePeriodNotStarted ||
                      m_state == EGameState.GameOver ); }
    }

    public bool PenaltyShootout
    {
        get { return (m_state == EGameState.PenaltyShootout) || (m_penaltyShotActive); }
    }

    /// <summary>
    /// Picked at random in EnterPenaltyShootout and set to null when a foul leads to a penalty
    /// shot.
    /// </summary>
    public Goal PenaltyShootoutGoal {
        get; private set;
    }

    public SequenceOverseer GetSequenceOverseer
    {
        get { return m_sequenceOverseer; }
    }

    public GameStatistics PlayerControlledTeamStatistics
    {
        get { return m_playerControlledTeamStats; }
    }

    public GameStatistics OpponentControlledTeamStatistics
    {
        get { return m_opponentControlledTeamStats; }
    }

    public EPeriod CurrentPeriod
    {
        get { return m_currentPeriod; }
    }
    #endregion

    #region Inherited methods
    /// <summary>
    /// Initialize must run here because OnEnable, which Unity calls right after Awake, subscribes
    /// to events on m_sequenceOverseer.
    /// </summary>
    void Awake()
    {
        if (s_instance != null)
            throw new UnityException("GameManager: Only one instance allowed!");

        s_instance = this;

        Initialize();
    }

    /// <summary>
    /// Runs after every Awake, so TeamManager and the other singletons exist; the Intro sequence is
    /// started before the time scale is read.
    /// </summary>
    void Start()
    {
        TeamManager.Instance.StartGame(m_teamParent);
        m_sequenceOverseer.StartSequence(ESequenceType.Intro);
        AchievementHandler.StartGameTracking();
        m_gameTimeScale = GameSettings.Current.gameTimeScale;

        if (TeamManager.Instance.PenaltyTest)
        {
            // In the penalty test a 45-minute half lasts 2700 / 5000 = 0.54 real seconds, so the
            // match reaches overtime and penalties almost at once.
            m_gameTimeScale = 5000.0f;
        }

        // Every player on both teams starts the match with fresh energy.
        foreach (PlayerData playerData in TeamManager.Instance.PlayerControlledTeam.Info.Players)
        {
            playerData.DynamicInfo.SetStartingEnergy();
        }

        foreach (PlayerData playerData in TeamManager.Instance.OpponentControlledTeam.Info.Players)
        {
            playerData.DynamicInfo.SetStartingEnergy();
        }

        // Weather is set up from the career week, or from week 0 outside career mode.
        WeatherManager.Setup(CareerManager.InCareer ? CareerManager.PlayerData.currentWeek : 0);
    }

    public void EndGame(bool showAd = false)
    {
        // Later calls return at once, so the scene load and the teardown are never started twice.
        if (isEndingGame) return;
        isEndingGame = true;
        TimeHandler.ClearQueuedTimeScale();
        AchievementHandler.StopGameTracking();
        // Ads are shown every second game: a stored count of 0 cancels the ad and stores 1; a
        // stored 1 keeps the ad, sets playCount to -1 and stores 0.
        if (showAd)
        {
            int playCount = PlayerPrefs.GetInt("ads_games_played", 0);
            if (playCount < 1)
                showAd = false;
            else
                playCount = -1;
            PlayerPrefs.SetInt("ads_games_played", (playCount + 1));
        }
        // When no unplayed fixture is left, the loading screen shows the season-end text;
        // otherwise it shows no text.
        Fixtures nextFixture = CareerManager.GetFirstUnplayedFixtures(true);
        // The callback receives waitFunc, which must be called for loading to go on; every branch
        // below calls it only after FinalizeEndGame.
        LoadingScene.LoadLevel(Scenes.MenuSceneName, nextFixture != null? string.Empty :  LanguageManager.Instance.GetTextValue("Loading.SeasonEnd"), 0.5f, delegate (Action waitFunc)
        {
            // Teardown order: stop any running sequence, disable input, destroy the GUI, end the
            // teams, revert the youth player change, then destroy TeamManager.
            if (m_sequenceOverseer.IsRunningAnySequence)
            {
                m_sequenceOverseer.DeactivateActiveSequence();
            }
            if (PlayerController.HasInstance)
            {
                PlayerController.Instance.enabled = false;
            }
            if (MainGUI.HasInstance)
            {
                Destroy(MainGUI.Instance.gameObject);
            }
            if (TeamManager.HasInstance)
            {
                TeamManager.Instance.EndGame();
            }
            if (CareerManager.InCareer && CareerManager.PlayerData != null && CareerManager.PlayerData.Team != null)
                CareerManager.PlayerData.Team.RevertYouthPlayersFix();
            else
                Debug.LogError("Failed to even try to run RevertYouthPlayersFix");
            TeamManager.Destroy();
			
            // If an ad was requested but none is loaded, the match finishes at once as if no ad
            // was wanted.
            if (showAd && StaticAdHandler.IsInterstitialAdLoaded())
            {
                // The close callback resumes the game and finishes the match whether or not the ad
                // succeeded.
                StaticAdHandler.ShowInterstitialAd(false, new AdOnShowEventHandler(delegate (bool success)
                {
                    Pause.ResumeGame();
                    FinalizeEndGame();
                    waitFunc();
                }));
            }
			else
			{
				FinalizeEndGame();
				waitFunc();
			}
        });
    }

	/// <summary>
	/// Resets all stuff to the state it was on before the game
	/// </summary>
	private void FinalizeEndGame()
    {
		// Called from EndGame's loading callback after the team teardown; in career mode the round
		// advances before the database manager is destroyed and substitutions are reset.
		if (CareerManager.InCareer)
		CareerManager.NextRound();

		if ( DatabaseManager.HasInstance )
		{
			DatabaseManager.Destroy();
		}

		SubstitutionManager.ResetSubstitutionManager();
	}

    #endregion

    #region Private methods
    private void Initialize()
    {
        // RequireComponent on the class makes sure this component is on the same object.
        m_sequenceOverseer = GetComponent<SequenceOverseer>();
        m_sequenceOverseer.Setup();

        m_gameTimePaused = true;
        m_state          = EGameState.FirstPeriodNotStarted;
    }

    /// <summary>
    /// The Ball events are only subscribed when BallOut exists, so without BallOut no goals, shots,
    /// keeper saves or possession are recorded either.
    /// </summary>
    private void OnEnable()
    {
        m_sequenceOverseer.OnSequenceActivated   += OnSequenceActivated;
        m_sequenceOverseer.OnSequenceDeactivated += OnSequenceDeactivated;

        if (GameGlobals.BallOut != null)
        {
            GameGlobals.BallOut.EventGoalMade     += OnGoalMade;
            GameGlobals.BallOut.EventCornerKick   += OnCornerKick;
            GameGlobals.BallOut.EventGoalKick     += OnGoalKick;
            GameGlobals.BallOut.EventThrowIn      += OnThrowIn;
            GameGlobals.BallOut.EventBallOut      += OnBallOut;
            GameGlobals.BallOut.EventCloseCall    += OnCloseCall;

            Ball.EventBallPossessionChanged += OnBallPossessionChanged;
            Ball.EventBallShot              += OnBallShoot;
            Ball.EventGKBallInteraction     += OnGoalKeeperInteraction;
        }
        else
        {
            Debug.LogWarning("Running game without ball out!");
        }

        if (GameGlobals.FoulCheck != null)
        {
            GameGlobals.FoulCheck.EventFoulOccurred += OnFoulOccurred;
        }
        else
        {
            Debug.LogWarning("FoulCheck not active");
        }

        if (GameGlobals.OffsideCheck != null)
        {
            GameGlobals.OffsideCheck.EventOffsideOffense += OnOffsideOffense;
        }
        else
        {
            Debug.LogWarning("FoulCheck not active");
        }
    }

    /// <summary>
    /// Removes the same handlers; the static Ball events would otherwise keep references to this
    /// manager after it is gone.
    /// </summary>
    private void OnDisable()
    {
        m_sequenceOverseer.OnSequenceActivated   -= OnSequenceActivated;
        m_sequenceOverseer.OnSequenceDeactivated -= OnSequenceDeactivated;

        if (GameGlobals.BallOut != null)
        {
            GameGlobals.BallOut.EventGoalMade     -= OnGoalMade;
            GameGlobals.BallOut.EventCornerKick   -= OnCornerKick;
            GameGlobals.BallOut.EventGoalKick     -= OnGoalKick;
            GameGlobals.BallOut.EventThrowIn      -= OnThrowIn;
            GameGlobals.BallOut.EventBallOut      -= OnBallOut;
            GameGlobals.BallOut.EventCloseCall    -= OnCloseCall;

            Ball.EventBallPossessionChanged -= OnBallPossessionChanged;
            Ball.EventBallShot              -= OnBallShoot;
            Ball.EventGKBallInteraction     -= OnGoalKeeperInteraction;
        }

        if (GameGlobals.FoulCheck != null)
        {
            GameGlobals.FoulCheck.EventFoulOccurred -= OnFoulOccurred;
        }

        if (GameGlobals.OffsideCheck != null)
        {
            GameGlobals.OffsideCheck.EventOffsideOffense -= OnOffsideOffense;
        }
    }

    /// <summary>
    /// Example: at scale 25 and a 0.02 s frame, 0.5 game seconds are added, so a minute passes
    /// every 120 frames. Overflow past 60 carries over, so 60.3 seconds becomes minute + 0.3.
    /// </summary>
    private void Update()
    {
        if (!m_gameTimePaused && !m_waitingOnBallOut)
        {
            m_gameTimeSeconds += (Time.deltaTime * m_gameTimeScale);
            m_gameTimeTotalSecondCounter += (Time.deltaTime * m_gameTimeScale);

            if (m_gameTimeSeconds >= 60.0f)
            {
                m_gameTimeSeconds -= 60.0f;
                m_gameTimeMinutes++;

                // Check if game time is up
                if ((m_state == GameManager.EGameState.FirstPeriodStarted && m_gameTimeMinutes == (m_totalGameMinutes / 2)) ||
                    (m_state == GameManager.EGameState.SecondPeriodStarted && m_gameTimeMinutes == m_totalGameMinutes) ||
                    (m_state == GameManager.EGameState.FirstOvertimePeriodStarted && m_gameTimeMinutes == (m_totalGameMinutes + (m_overtimeTotalMinutes / 2))) ||
                    (m_state == GameManager.EGameState.SecondOvertimePeriodStarted && m_gameTimeMinutes == (m_totalGameMinutes + m_overtimeTotalMinutes)) )
                {
                    m_waitingOnBallOut = true;
                }
            }
        }
    }

    /// <summary>
    /// Decides whether a sequence starts now or waits in the overseer's queue, and fits in any
    /// requested substitution.
    /// </summary>
    private void StartSequence(ESequenceType sequenceType, SequenceParams data)
    {
        if (SubstitutionManager.IsSubstitutionRequested)
        {
            TeamAndPositionParams substitutionParams = SubstitutionManager.GenerateSubstitutionParams();

            // After a goal or a card the substitution is queued, and the requested sequence still
            // goes through the normal start-or-queue rules below.
            if (sequenceType == ESequenceType.Goal || sequenceType == ESequenceType.Card)
            {
                m_sequenceOverseer.QueueSequence(ESequenceType.Substitution, substitutionParams);
            }
            else if (!(sequenceType == ESequenceType.FreeKick &&
                       m_sequenceOverseer.IsRunningAnySequence &&
                       (m_sequenceOverseer.ActiveSequence as CardSequence) != null))
            {
                m_sequenceOverseer.StartSequence(ESequenceType.Substitution, substitutionParams);
                m_sequenceOverseer.QueueSequence(sequenceType, data);
                return;
            }
        }

        // With nothing running the sequence starts at once.
        if (m_sequenceOverseer.IsRunningAnySequence == false)
        {
            m_sequenceOverseer.StartSequence(sequenceType, data);
        }
        else
        {
            // A card, free kick or penalty shot starts directly even while a goalkeeper possession
            // sequence is active; in every other busy case it is queued.
            if (sequenceType == ESequenceType.Card ||
                sequenceType == ESequenceType.FreeKick ||
                sequenceType == ESequenceType.PenaltyShot)
            {
                if (((m_sequenceOverseer.ActiveSequence as GKPossessionSequence) != null))
                {
                    m_sequenceOverseer.StartSequence(sequenceType, data);
                }
                else
                {
                    m_sequenceOverseer.QueueSequence(sequenceType, data);
                }
            }
            else
            {
                m_sequenceOverseer.QueueSequence(sequenceType, data);
            }
        }
    }

    private void OnBallOut(BallOut.EBallOutType type)
    {
        // HalfOver ends the period only when no sequence is running; otherwise this event does not
        // end it.
        if (type == BallOut.EBallOutType.HalfOver)
        {
            if (m_sequenceOverseer.IsRunningAnySequence == false)
            {
                EndHalf();
            }
        }
        else
        {
            // Any other ball-out stops the clock until other code sets GameTimePaused back to
            // false.
            GameTimePaused = true;
        }
    }

    /// <summary>
    /// Moves the match to its next stage based on m_state; states not named below, such as the
    /// NotStarted states and GameOver, are left unchanged.
    /// </summary>
    private void EndHalf()
    {
        // Clears the flag set by Update so the clock can count again in the next period.
        m_waitingOnBallOut = false;

        if (m_state == GameManager.EGameState.FirstPeriodStarted)
        {
            m_currentPeriod = GameManager.EPeriod.Second;

            if (OnHalfTime != null)
            {
                OnHalfTime(m_playerControlledTeamStats.Goals, m_opponentControlledTeamStats.Goals);
            }

            // Only seconds are reset here; the minutes for the next period are set when its
            // kick-off sequence ends.
            m_gameTimeSeconds = 0.0f;

            // The half-time sequence is skipped if another sequence is still running.
            if (!m_sequenceOverseer.IsRunningAnySequence)
            {
                m_sequenceOverseer.StartSequence(ESequenceType.HalfTime);
            }

            m_state = EGameState.SecondPeriodNotStarted;
        }
        else if (m_state == GameManager.EGameState.SecondPeriodStarted)
        {
            Team homeTeam = TeamManager.Instance.HomeTeam;
            Team awayTeam = TeamManager.Instance.AwayTeam;
            // The competition expects statistics in home/away order, so player and opponent stats
            // are swapped when the player controls the away team.
            bool homeControlled = homeTeam == TeamManager.Instance.PlayerControlledTeam;

            // Overtime needs the penalty test or a career competition that allows it, and also a
            // level score; any other result ends the match.
            if (TeamManager.Instance.PenaltyTest ||
                    (CareerManager.InCareer && CareerManager.GetCurrentCompetition().ShouldMatchGotoOvertime(
                    homeTeam.Info.id, homeControlled? m_playerControlledTeamStats : m_opponentControlledTeamStats,
                    awayTeam.Info.id, homeControlled? m_opponentControlledTeamStats : m_playerControlledTeamStats)))
            {
                if (m_playerControlledTeamStats.Goals == m_opponentControlledTeamStats.Goals)
                {
                    m_currentPeriod = GameManager.EPeriod.FirstOvertime;

                    if (OnHalfTime != null)
                    {
                        OnHalfTime(m_playerControlledTeamStats.Goals, m_opponentControlledTeamStats.Goals);
                    }

                    m_gameTimeSeconds = 0.0f;

                    if (!m_sequenceOverseer.IsRunningAnySequence)
                    {
                        m_sequenceOverseer.StartSequence(ESequenceType.HalfTime);
                    }

                    m_state = GameManager.EGameState.FirstOvertimePeriodNotStarted;
                    return;
                }
            }
            GameOver();
        }
        else if (m_state == GameManager.EGameState.FirstOvertimePeriodStarted)
        {
            m_currentPeriod = GameManager.EPeriod.SecondOvertime;

            if ( OnHalfTime != null )
            {
                OnHalfTime( m_playerControlledTeamStats.Goals, m_opponentControlledTeamStats.Goals );
            }

            m_gameTimeSeconds = 0.0f;

            if (!m_sequenceOverseer.IsRunningAnySequence)
            {
                m_sequenceOverseer.StartSequence(ESequenceType.HalfTime);
            }

            m_state = EGameState.SecondOvertimePeriodNotStarted;
        }
        else if (m_state == GameManager.EGameState.SecondOvertimePeriodStarted)
        {
            // A draw after the second overtime half goes to penalties; otherwise the match is
            // over.
            if (m_playerControlledTeamStats.Goals == m_opponentControlledTeamStats.Goals)
            {
                m_currentPeriod = GameManager.EPeriod.Penalties;
                EnterPenaltyShootout();
            }
            else
            {
                GameOver();
            }
        }
        else if (m_state == GameManager.EGameState.PenaltyShootout)
        {
            // Reached when the PenaltyShootout sequence ends and calls EndHalf.
            GameOver();
        }
    }

    private void GameOver()
    {
        // The interstitial is preloaded here so that EndGame with showAd can find it loaded.
        StaticAdHandler.PreloadInterstitialAd();
        if (OnGameOver != null)
        {
            OnGameOver(m_playerControlledTeamStats.Goals, m_opponentControlledTeamStats.Goals);
        }

        m_gameTimeSeconds = 0.0f;

        // The outro sequence is skipped if another sequence is still running.
        if (!m_sequenceOverseer.IsRunningAnySequence)
        {
            m_sequenceOverseer.StartSequence(ESequenceType.Outro);
        }

        m_currentPeriod = GameManager.EPeriod.End;
        m_state = GameManager.EGameState.GameOver;

        // In career mode the full energy boost is applied when any boosts remain, injuries are
        // rolled and the match result is reported with both teams' statistics.
        if (CareerManager.InCareer)
        {
            if (CareerManager.PlayerData.fullEnergyBoostCount > 0)
            {
                CareerManager.PlayerData.Team.IncreaseTeamEnergy(1.0f);
            }
            CareerManager.RollForInjuries(false); // If we want each match to have injuries we need to change this to true
            CareerManager.PlayerMatchOver(m_playerControlledTeamStats, m_opponentControlledTeamStats);
        }
    }

    private void EnterPenaltyShootout()
    {
        // The clock is set to 90 + 30 = 120 minutes for the shootout.
        m_gameTimeMinutes = (m_totalGameMinutes + m_overtimeTotalMinutes);
        m_state = EGameState.PenaltyShootout;
        // The goal and the team that starts come from two separate coin flips; the sequence goes
        // through StartSequence, so a pending substitution can run first.
        PenaltyShootoutGoal = (UnityEngine.Random.Range(0, 2) == 0) ? GameGlobals.Pitch.LeftGoal : GameGlobals.Pitch.RightGoal;
        StartSequence(ESequenceType.PenaltyShootout, new PenaltyShootoutParams( (UnityEngine.Random.Range(0, 2) == 0)? TeamManager.Instance.HomeTeam: TeamManager.Instance.AwayTeam, PenaltyShootoutGoal ) );
    }

    /// <summary>
    /// Only a post hit counts as a shot on target; a null shooter is ignored.
    /// </summary>
    private void OnCloseCall(Player shooter, bool hitPost)
    {
        if (shooter != null)
        {
            if (hitPost)
            {
                if (shooter.Team.IsPlayerControlled)
                {
                    m_playerControlledTeamStats.RegisterOnTarget();
                }
                else
                {
                    m_opponentControlledTeamStats.RegisterOnTarget();
                }
            }
        }
    }

    private void OnGoalMade(Team team, Player player)
    {
        // Goal and assist records are kept only for players that have records; an assist needs a
        // passer other than the scorer who is a PC player.
        if (player.DynamicInfo.Records != null)          // BOTS don't have records yet!
        {
            player.DynamicInfo.Records.IncrementGoalsScored();

            Player assistPlayer = Ball.Instance.LastPassingPlayer;

            if (assistPlayer != null && assistPlayer != player)
            {
                if (assistPlayer.IsPCPlayer)
                {
                    assistPlayer.DynamicInfo.Records.IncrementAssists();
                }
            }
        }

        // Shootout goals are stored as penalty goals at a fixed minute of 90, and no celebration
        // starts here.
        if ( m_state == EGameState.PenaltyShootout )
        {
            if (player.Team.IsPlayerControlled)
            {
                m_playerControlledTeamStats.RegisterGoal(player.PlayerName, 90, true);
            }
            else
            {
                m_opponentControlledTeamStats.RegisterGoal(player.PlayerName, 90, true);
            }
        }
        else
        {
            // Save in player stats
            if (team == TeamManager.Instance.PlayerControlledTeam)
            {
                // A match goal is stamped with the current minute, which GetLatestGoalScorer
                // compares later.
                m_playerControlledTeamStats.RegisterGoal(player.PlayerName, m_gameTimeMinutes, false);
            }
            else
            {
                m_opponentControlledTeamStats.RegisterGoal(player.PlayerName, m_gameTimeMinutes, false);
            }
            
            // The celebration receives the conceding team, the pitch centre and the scorer.
            GoalCelebrationParams goalParams = new GoalCelebrationParams( TeamManager.Instance.GetOpposingTeam( team ), GameGlobals.Pitch.CenterPoint, player );

            // When the period's time is already up, the celebration chosen here ends the period:
            // OnSequenceDeactivated calls EndHalf for these celebration types.
            if (WaitingOnBallOut)
            {
                if (m_state == EGameState.FirstPeriodStarted)
                {
                    m_sequenceOverseer.StartSequence(ESequenceType.HalfEndGoalCelebration, goalParams);
                }
				else if (m_state == EGameState.SecondPeriodStarted)
                {
                    // Scores are compared after this goal was counted; a level career cup match
                    // keeps the half-end celebration because overtime may follow.
                    if(CareerManager.InCareer && CareerManager.GetCurrentCompetition().CompetitionType == CompetitionDefines.ECompetitionType.Cup &&
                       m_playerControlledTeamStats.Goals == m_opponentControlledTeamStats.Goals)
					{
						m_sequenceOverseer.StartSequence(ESequenceType.HalfEndGoalCelebration, goalParams);
					}
					else
					{
						m_sequenceOverseer.StartSequence(ESequenceType.GameEndGoalCelebration, goalParams);
					}
                }
                else if (m_state == EGameState.FirstOvertimePeriodStarted)
                {
                    m_sequenceOverseer.StartSequence(ESequenceType.HalfEndGoalCelebration, goalParams);
                }
                else
                {
                    // Covers the second overtime half and any other state: a level score uses the
                    // draw celebration, after which EndHalf starts penalties.
                    if (m_playerControlledTeamStats.Goals == m_opponentControlledTeamStats.Goals)
                    {
                        // Draw
                        m_sequenceOverseer.StartSequence(ESequenceType.DrawGameEndGoalCelebration, goalParams);
                    }
                    else
                    {
                        m_sequenceOverseer.StartSequence(ESequenceType.GameEndGoalCelebration, goalParams);
                    }
                }
            }
            else
            {
                // These celebration and substitution calls go straight to the overseer and skip
                // the rules in StartSequence.
                m_sequenceOverseer.StartSequence(ESequenceType.GoalCelebration, goalParams);

                if (SubstitutionManager.IsSubstitutionRequested)
                {
                    TeamAndPositionParams substitutionParams = SubstitutionManager.GenerateSubstitutionParams();
                    m_sequenceOverseer.QueueSequence(ESequenceType.Substitution, substitutionParams);
                }
            }
        }
    }

    /// <summary>
    /// Finds each team's latest goal minute, using -1 for a team with no goals; a tie goes to the
    /// opponent, so with no goals at all, or goals at 30 and 30, the opponent is returned.
    /// </summary>
    public Team GetLatestGoalScorer()
    {
        int mostRecentPlayerTeamScoreTime = -1;
        int mostRecentOpponentTeamScoreTime = -1;

        // PLAYER TEAM
        foreach (var goalShooter in m_playerControlledTeamStats.GoalShooters)
        {
            if (mostRecentPlayerTeamScoreTime < goalShooter.m_goalTime)
            {
                mostRecentPlayerTeamScoreTime = goalShooter.m_goalTime;
            }
        }

        //OPPONENT TEAM
        foreach (var goalShooter in m_opponentControlledTeamStats.GoalShooters)
        {
            if (mostRecentOpponentTeamScoreTime < goalShooter.m_goalTime)
            {
                mostRecentOpponentTeamScoreTime = goalShooter.m_goalTime;
            }
        }

        return (mostRecentOpponentTeamScoreTime >= mostRecentPlayerTeamScoreTime)? TeamManager.Instance.OpponentControlledTeam : TeamManager.Instance.PlayerControlledTeam;
    }

    private void OnThrowIn(Team team, Vector2 position)
    {
        StartSequence(ESequenceType.ThrowIn, new TeamAndPositionParams(team, position));
    }

    /// <summary>
    /// The corner is counted for the team passed by the event before its sequence is started.
    /// </summary>
    private void OnCornerKick(Team team, Vector2 position)
    {
        if (team == TeamManager.Instance.PlayerControlledTeam)
        {
            m_playerControlledTeamStats.RegisterCorner();
        }
        else
        {
            m_opponentControlledTeamStats.RegisterCorner();
        }

        StartSequence(ESequenceType.CornerKick, new TeamAndPositionParams(team, position));
    }

    private void OnGoalKick(Team team, Vector2 position, Rect penaltyArea)
    {
        StartSequence(ESequenceType.GoalKick, new GoalKickParams( team, position, penaltyArea));
    }

    /// <summary>
    /// Fouls, bookings and sendings-off are counted for the offending player's team before any
    /// sequence starts.
    /// </summary>
    private void OnFoulOccurred(Player penalizedPlayer, Player victim, FoulCheck.EFoulType foulType, FoulCheck.ECardType cardType, Vector2 foulPosition)
    {
        GameStatistics gameStat;

        if (penalizedPlayer.Team.IsPlayerControlled)
        {
            gameStat = PlayerControlledTeamStatistics;
        }
        else
        {
            gameStat = OpponentControlledTeamStatistics;
        }

        gameStat.RegisterFoulConceded();

        if (cardType == FoulCheck.ECardType.RedCard)
        {
            gameStat.RegisterSendingOff();
        }
        else if (cardType == FoulCheck.ECardType.YellowCard)
        {
            gameStat.RegisterBooking();
        }

        // The card sequence is started before the restart, so a free kick that follows is normally
        // queued behind it by StartSequence.
        if (cardType != FoulCheck.ECardType.None)
        {
            StartSequence(ESequenceType.Card, new CardSequenceParams(penalizedPlayer, foulPosition, cardType));
        }

        // BallOut checks are changed only when a restart follows; a card alone leaves them as they
        // are.
        if (foulType != FoulCheck.EFoulType.None)
        {
            GameGlobals.BallOut.TurnChecksOnOff(false, true);

            if (foulType == FoulCheck.EFoulType.FreeKick)
            {
                StartSequence(ESequenceType.FreeKick, new TeamAndPositionParams(victim.Team, foulPosition) );
            }
            else if (foulType == FoulCheck.EFoulType.PenaltyShot)
            {
                // The penalty is taken at the goal on the side away from the victim: a victim on
                // the left side uses the right goal.
                Goal goal = (victim.IsOnLeftSide)? GameGlobals.Pitch.RightGoal : GameGlobals.Pitch.LeftGoal;

                StartSequence(ESequenceType.PenaltyShot, new PenaltyShotParams(victim.Team, goal.PenaltySpot, goal.PenaltyArea));

                // Keeps PenaltyShootout true until the PenaltyShot sequence ends; clearing
                // PenaltyShootoutGoal marks that no shootout goal is in use.
                m_penaltyShotActive = true;
                PenaltyShootoutGoal = null;
            }
        }
    }

    /// <summary>
    /// Ignored while any sequence runs; otherwise the offside sequence is followed by a free kick
    /// for the other team at the offence point, both through StartSequence.
    /// </summary>
    private void OnOffsideOffense(Player offsidePlayer, Vector2 offensePosition)
    {
        if (!m_sequenceOverseer.IsRunningAnySequence)
        {
            GameGlobals.BallOut.TurnChecksOnOff(false, true);

            StartSequence(ESequenceType.Offside, new OffsideSequenceParams(offsidePlayer, offensePosition));
            StartSequence(ESequenceType.FreeKick, new TeamAndPositionParams( TeamManager.Instance.GetOpposingTeam( offsidePlayer.Team ), offensePosition) );
        }
    }

    /// <summary>
    /// Every shot by a known player counts as an attempt for that player's team.
    /// </summary>
    private void OnBallShoot(Player player, Vector2 ballPosition, Vector2 direction, float force)
    {
        if (player == null)
        {
            Debug.LogError("No player!");
            return;
        }

        if (player.Team.IsPlayerControlled)
        {
            m_playerControlledTeamStats.RegisterAttempt();
        }
        else
        {
            m_opponentControlledTeamStats.RegisterAttempt();
        }
    }

    /// <summary>
    /// Counted on target only when the keeper and shooter are on different teams and the ball's x
    /// coordinate lies within half the goal width of the left goal's goal-line centre; a goal line
    /// at x 0 and width 8 gives a range from -4 to 4.
    /// </summary>
    private void OnGoalKeeperInteraction(Player gkPlayer, Player shooter, bool bounced)
    {
        if (shooter.Team != gkPlayer.Team)
        {
            float ballPos  = Ball.Instance.Position.x;
            float goalLine = GameGlobals.Pitch.LeftGoal.GoalLineCenterPoint.x;
            float goalLinePlusBall = (GameGlobals.Pitch.Info.goalWidth * 0.5f);

            if (ballPos >= (goalLine - goalLinePlusBall) && ballPos <= (goalLine + goalLinePlusBall))
            {
                if (shooter.Team.IsPlayerControlled)
                {
                    m_playerControlledTeamStats.RegisterOnTarget();
                }
                else
                {
                    m_opponentControlledTeamStats.RegisterOnTarget();
                }
            }
        }
    }

    /// <summary>
    /// Closes the running possession spell, adds its game seconds to the team that had the ball,
    /// then opens a new spell for the new holder, if there is one.
    /// </summary>
    private void OnBallPossessionChanged(Player player, Player previousPlayer)
    {
        if (m_possessionCountStarted)
        {
            if (m_possessionIsInPlayerControl)
            {
                if (m_possessionCountStarted)
                {
                    m_playerTeamBallPossession += (m_gameTimeTotalSecondCounter - m_ballPossessionTimer);
                }
            }
            else
            {
                m_opponentTeamBallPossession += (m_gameTimeTotalSecondCounter - m_ballPossessionTimer);
            }

            // Example: 200 opponent seconds and 300 player seconds give (int)(200 / 500 * 100) =
            // 40 and 60; the player share is 100 minus the truncated opponent share, so the two
            // always add to 100.
            m_opponentControlledTeamStats.Possession = (int)(m_opponentTeamBallPossession / (m_opponentTeamBallPossession + m_playerTeamBallPossession) * 100.0f);
            m_playerControlledTeamStats.Possession   = (100 - m_opponentControlledTeamStats.Possession);

            m_possessionCountStarted = false;
        }

        // A null holder ends the spell without starting a new one, so loose-ball time counts for
        // neither team until someone takes the ball.
        if (player == null)
        {
            return;
        }

        m_possessionCountStarted  = true;
        // The counter only moves while the clock runs, so paused time is never counted as
        // possession.
        m_ballPossessionTimer = m_gameTimeTotalSecondCounter;

        if (player.Team.IsPlayerControlled)
        {
            m_possessionIsInPlayerControl = true;
        }
        else
        {
            m_possessionIsInPlayerControl = false;
        }
    }

    /// <summary>
    /// The banner ad is hidden whenever any sequence starts or ends.
    /// </summary>
    private void OnSequenceActivated(ESequenceType type)
    {
        StaticAdHandler.HideBannerAd(null);
        // The shootout state is also set here in case the shootout sequence is started by other
        // code.
        if (type == ESequenceType.PenaltyShootout)
        {
            m_state = EGameState.PenaltyShootout;
        }
    }

    private void OnSequenceDeactivated(ESequenceType type)
    {
        StaticAdHandler.HideBannerAd(null);
        // The end of a kick-off starts the pending period and sets its first minute: 45 for the
        // second half, 90 and 105 for overtime; the first half keeps its starting value.
        if (type == ESequenceType.KickOff)
        {
            if (m_state == EGameState.FirstPeriodNotStarted ||
                m_state == EGameState.SecondPeriodNotStarted ||
                m_state == EGameState.FirstOvertimePeriodNotStarted ||
                m_state == EGameState.SecondOvertimePeriodNotStarted)
            {
                m_waitingOnBallOut = false;

                if (m_state == EGameState.FirstPeriodNotStarted)
                {
                    m_state = EGameState.FirstPeriodStarted;
                }
                else if (m_state == EGameState.SecondPeriodNotStarted)
                {
                    m_gameTimeMinutes = (m_totalGameMinutes / 2);
                    m_state = EGameState.SecondPeriodStarted;
                }
                else if (m_state == EGameState.FirstOvertimePeriodNotStarted)
                {
                    m_gameTimeMinutes = m_totalGameMinutes;
                    m_state = GameManager.EGameState.FirstOvertimePeriodStarted;
                }
                else if (m_state == EGameState.SecondOvertimePeriodNotStarted)
                {
                    m_gameTimeMinutes = (m_totalGameMinutes + (m_overtimeTotalMinutes / 2));
                    m_state = EGameState.SecondOvertimePeriodStarted;
                }
            }
        }
        else if (type == ESequenceType.HalfEndGoalCelebration ||
                 type == ESequenceType.GameEndGoalCelebration ||
                 type == ESequenceType.DrawGameEndGoalCelebration ||
                 type == ESequenceType.PenaltyShootout)
        {
            EndHalf();
        }
        else if (type == ESequenceType.PenaltyShot)
        {
            m_penaltyShotActive = false;
        }
    }

    #endregion
}
