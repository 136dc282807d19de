/*
 * Runs the career hub menu. Before it shows, it sets up the next-match button, greys out the shop
 * and manager buttons when those features are closed, and builds the player and opponent teams for
 * the current match. On show, it opens a news popup after a match, or a season intro popup. The
 * next button generates info incidents once, then either shows the next queued incident or moves
 * on to the formation menu or a forced simulated result. While the menu is enabled it listens for
 * fixture updates and incident triggers. A dev coroutine simulates whole rounds, choosing each
 * result to push the player towards a target league position.
 */
using System.Collections;
using System.Collections.Generic;
using Velverix.Utilities;
using UnityEngine;

public class CareerMenu : Menu
{
    // editor variables
    public StatisticsTicker m_statsTicker;
    public GameObject m_newsPrefab;
    public GameObject m_incidentPrefab;

    // buttons
    public UIAutoResizeButton m_nextButton;
    public UILabel m_nextButtonLabel;
    public UILabel m_nextButtonCompetitionLabel;
    public UISprite m_shopButton;
    public UILabel m_shopButtonLabel;
    public UISprite m_managerButton;
    public UILabel m_managerButtonLabel;
    public UIAutoArranger m_bottomButtonArranger;

    // tables
    public UILeagueFixtures m_fixturesTable;
    public UILeagueTable m_standingsTable;

    // overview
    public UICareerOverview m_overview;

    // simulation (dev menu)
    public UILabel m_simulateLeagueLabel;
    public UILabel m_simulateShowIncidentsLabel;
    public GameObject m_simulateRunButton;
    public SimulationTargetSpin m_simulateTargetSpin;

    // shop menu
    public CareerShopMenu shopMenu;

    // variables
    private bool m_hasGeneratedIncidents = false;
    /// <summary>
    /// Set by Initialize and by SimulatePlayerMatch. It forces the tables to repopulate and makes
    /// ShowNewsPopup show the news prefab; ShowNewsPopup then clears it.
    /// </summary>
    private bool m_fromGame = false;
    /// <summary>
    /// Caches the next button setup. SetupNextButton returns early until OnHide, OnIncidentDone or
    /// leaving the career clears this flag.
    /// </summary>
    private bool m_hasSetupNextButton = false;

    // simulate variables
    private int m_simulateMatch = -1;
    private bool m_showSimulateIncidents = false;

    private bool m_waitingForPauseInput = false;
    /// <summary>
    /// Stops a second simulation coroutine from starting while one is already running.
    /// </summary>
    private bool m_isSimulating = false;
    /// <summary>
    /// Blocks further Escape presses once leaving has begun; OnEnable resets it.
    /// </summary>
    private bool m_goingBack = false;

    #region MonoBehaviour methods
    void OnEnable()
    {
        CareerManager.EventFixturesUpdated += OnFixturesUpdated;
        Incident.OnIncidentTriggered += OnIncidentTriggered;
        m_goingBack = false;
    }

    void OnDisable()
    {
        CareerManager.EventFixturesUpdated -= OnFixturesUpdated;
        Incident.OnIncidentTriggered -= OnIncidentTriggered;
    }
    #endregion

    #region Overrides
    protected override void OnPreShow()
    {
        TutorialGameManager.Instance.CloseTutorial();
        m_simulateLeagueLabel.text = "SIMULATE";
        m_simulateTargetSpin.Setup();
        base.OnPreShow();
        // Throws if the current round, the competition or the player match is null, because
        // validation runs before the cache check.
        SetupNextButton(CareerManager.GetCurrentRound(), CareerManager.GetCurrentCompetition(), false);
        SetupButtons();

        CareerMenuAnalytics.RegisterScreenVisited("OVERVIEW");

        // Set to true and then toggled at once, so every show starts with simulated incidents OFF
        // and the label updated to match.
        m_showSimulateIncidents = true;
        OnSimulateShowIncidents(); // trigger text change

        if (m_statsTicker != null)
        {
            m_statsTicker.SetupText();
        }

        InitializeTeams();
    }

    protected override void OnShow()
    {
        base.OnShow();
        ShowNewsPopup();
        m_overview.Show();
    }

    protected override void OnHide()
    {
        base.OnHide();
        m_hasSetupNextButton = false;
    }

    /// <summary>
    /// Shows at most one popup. Returning from a match gives the news prefab. Otherwise, in season
    /// 1 with a league start incident queued, it shows an incident popup driven by
    /// CustomIncidentCycle.
    /// </summary>
    void ShowNewsPopup()
    {
        if (m_fromGame && m_newsPrefab != null)
        {
            m_fromGame = false;
            NGUITools.AddChild(this.gameObject, m_newsPrefab.gameObject);
        }
        else if (!m_fromGame && CareerManager.PlayerData.seasonNumber == 1 && CareerManager.HasIncidentOfType(IncidentData.EIncidentType.LeagueStartInfo))
        {
            // season intro popup
            var introPopupObject = NGUITools.AddChild(this.gameObject, m_incidentPrefab);
            var introPopup = introPopupObject.GetComponent<UIIncidentPopup>();
            introPopup.SetOnDone(OnIncidentDone);
            introPopup.DoCustomCycle(CustomIncidentCycle);
        }
    }

    /// <summary>
    /// Picks the first queued incident type in this order: league start, first preseason, then
    /// preseason. Returning false ends the popup's cycle, and the default out value only satisfies
    /// the out parameter.
    /// </summary>
    bool CustomIncidentCycle(out IncidentData.EIncidentType type)
    {
        if (CareerManager.HasIncidentOfType(IncidentData.EIncidentType.LeagueStartInfo))
        {
            type = IncidentData.EIncidentType.LeagueStartInfo;
            return true;
        }
        else if (CareerManager.HasIncidentOfType(IncidentData.EIncidentType.PreseasonFirstInfo))
        {
            type = IncidentData.EIncidentType.PreseasonFirstInfo;
            return true;
        }
        else if (CareerManager.HasIncidentOfType(IncidentData.EIncidentType.PreseasonInfo))
        {
            type = IncidentData.EIncidentType.PreseasonInfo;
            return true;
        }

        type = IncidentData.EIncidentType.LeagueStartInfo; // default
        return false;
    }
    #endregion

    #region Public methods
    /// <summary>
    /// fromGame true forces both tables to rebuild and queues the news popup for the next show.
    /// </summary>
    public void Initialize(bool fromGame)
    {
        m_fromGame = fromGame;

        RepopulateFixtures();
        RepopulateStandings();
    }
    #endregion

    #region Private methods
    /// <summary>
    /// Sets up TeamManager for the current player match, applies career data to the player team and
    /// fills in the opponent names. The loop only logs an error for a fielded player who is injured
    /// or banned; it changes nothing.
    /// </summary>
    private void InitializeTeams()
    {
        MatchUp match = CareerManager.GetPlayerMatch();
        TeamManager.Instance.Setup(match);

        // initialize player on menu load
        CareerManager.InitializePlayerTeam(TeamManager.Instance.PlayerControlledTeam);
        TeamManager.Instance.OpponentControlledTeam.Info.FillNames();

        Team team = TeamManager.Instance.PlayerControlledTeam;
        foreach (PlayerData player in team.Info.Players)
        {
            if (player.DynamicInfo.PitchIndex != EPitchIndex.Benched)
            {
                if (player.DynamicInfo.IsInjured || player.DynamicInfo.IsBanned)
                {
                    Debug.LogError("FORMATION ERROR");
                }
            }
        }
    }

    private void RepopulateFixtures()
    {
        // The table is rebuilt only after a match or when it has no rows; otherwise the existing
        // rows are kept.
        if (m_fromGame || m_fixturesTable.NumRows == 0)
        {
            m_fixturesTable.RepopulateTable();
        }
    }

    private void RepopulateStandings()
    {
        if (m_fromGame || m_standingsTable.NumRows == 0)
        {
            m_standingsTable.RepopulateTable();
        }
    }

    private void SetupNextButton(Fixtures currentRound, Competition currentCompetition, bool forceSkipIncidents)
    {
        if (currentRound == null || currentCompetition == null)
        {
            throw new UnityException("Current round and/or current competition is NULL!");
        }
        else if (currentRound.PlayerMatch == null)
        {
            throw new UnityException("No player match!");
        }

        if (m_hasSetupNextButton)
        {
            return;
        }

        // A queued fixture-list incident turns the button into an incident prompt with an empty
        // competition label, unless forceSkipIncidents is set.
        if (!CareerManager.HasFixtureListIncidentQueued || forceSkipIncidents)
        {

            m_nextButtonLabel.text = LanguageManager.Instance.GetTextValue("Career.Overview.Next");

            MatchUp match = currentRound.PlayerMatch;
            if (match != null)
            {
                // The opponent is whichever side is not the player's: the home team if the away
                // team is the player's, otherwise the away team.
                string opponentTeamName = match.AwayTeam.IsPlayerTeam ? match.HomeTeam.name : match.AwayTeam.name;
                // The text is upper-cased, for example the VS text, then "Northfield R." and the
                // short competition name in brackets.
                m_nextButtonCompetitionLabel.text = string.Format("{0} {1} ({2})", LanguageManager.Instance.GetTextValue("Career.Overview.VS"), FormatTeamName(opponentTeamName), currentCompetition.ShortName).ToUpper();
            }
        }
        else
        {
            m_nextButtonLabel.text = LanguageManager.Instance.GetTextValue("Career.Overview.Incident");
            m_nextButtonCompetitionLabel.text = string.Empty;
        }

        // The button is resized to its new text before the bottom row is re-laid out.
        m_nextButton.OnTextChanged();
        m_bottomButtonArranger.Rearrange(6, true);
        m_hasSetupNextButton = true;

        // add bounce animation to play match button first time users enter the career
        if (!PlayerPrefs.HasKey("firsttimeplay"))
        {
            var pingpong = m_nextButton.gameObject.AddComponent<UIPingPongTweener>();
            pingpong.m_scale = new Vector3(1.02f, 1.02f);
            pingpong.m_duration = 0.25f;
            pingpong.StartBouncing();
            PlayerPrefs.SetInt("firsttimeplay", 1);
        }
    }

    /// <summary>
    /// Names of up to 12 characters are kept whole. "Northfield Rovers" (17 characters) becomes
    /// "Northfield R.".
    /// </summary>
    private string FormatTeamName(string teamName)
    {
        if (teamName.Length <= 12)
        {
            return teamName;
        }
        else
        {
            return teamName.Substring(0, 12) + ".";
        }
    }

    /// <summary>
    /// Grey colouring goes together with a disabled collider, so a closed feature's button cannot
    /// be clicked.
    /// </summary>
    private void SetupButtons()
    {
        // manager
        if (CareerManager.ManagerViewOpen)
        {
            m_managerButton.color = Color.white;
            m_managerButtonLabel.color = Color.white;
            m_managerButton.collider.enabled = true;
        }
        else
        {
            m_managerButton.color = Color.gray;
            m_managerButtonLabel.color = Color.gray;
            m_managerButton.collider.enabled = false;
        }

        // shop
        if (CareerManager.PlayerShopOpen)
        {
            m_shopButton.color = Color.white;
            m_shopButtonLabel.color = Color.white;
            m_shopButton.collider.enabled = true;
        }
        else
        {
            m_shopButton.color = Color.gray;
            m_shopButtonLabel.color = Color.gray;
            m_shopButton.collider.enabled = false;
        }
    }

    /// <summary>
    /// Rebuilds the fixtures and teams. The next button text changes only if the cache flag has
    /// already been cleared.
    /// </summary>
    private void OnFixturesUpdated()
    {
        m_fixturesTable.RepopulateTable();
        SetupNextButton(CareerManager.GetCurrentRound(), CareerManager.GetCurrentCompetition(), true);

        InitializeTeams();
    }

    /// <summary>
    /// The cleanup runs in the loading screen callback. Resetting the cache flag lets the next
    /// career rebuild the next button.
    /// </summary>
    private void OnBackClick()
    {
        m_goingBack = true;

        LoadingScene.Show(LanguageManager.Instance.GetTextValue("Career.LeaveCareer"), () =>
        {
            // go to main menu
            MenuHandler.Instance.GotoMainMenu();

            // CLEAN UP AND DEINITIALIZE
            CareerManager.LeaveCareer();
            shopMenu.ResetShop();

            m_fixturesTable.ClearTable();
            m_standingsTable.ClearTable();

            m_hasSetupNextButton = false;

            LoadingScene.Hide(false, 1f);
        });
    }

    public void Update()
    {
        // Escape leaves the career only when no popup is showing and leaving has not already
        // begun.
        if (!UIIncidentPopup.IsShowing &&
            !UIWeeklyStandings.IsShowing &&
            !UIWeeklyTeamNews.IsShowing &&
            !UIShopLoadingPopup.IsShowing &&
            !m_goingBack &&
            Input.GetKeyDown(KeyCode.Escape))
        {
            OnBackClick();
        }
    }

    private void OnNextClick()
    {
        var pingpong = m_nextButton.gameObject.GetComponent<UIPingPongTweener>();
        if (pingpong != null)
        {
            Destroy(pingpong);
        }

        // Info incidents are generated before the queue is checked, so the first click can produce
        // a popup instead of a match.
        if (!m_hasGeneratedIncidents)
        {
            CareerManager.GenerateInfoIncidents();
            m_hasGeneratedIncidents = true;
        }

        Fixtures currentRound = CareerManager.GetCurrentRound();
        if (!CareerManager.HasIncidentQueued)
        {
            // go to formation menu
            if (m_simulateMatch == -1)
            {
                MenuHandler.Instance.GotoCareerFormationMenu(CareerFormationMenu.EState.Standard);
            }
            else
            {
                SimulatePlayerMatch(m_simulateMatch);
            }
        }
        else
        {
            // show popup
            GameObject incidentObject = NGUITools.AddChild(this.gameObject, m_incidentPrefab);
            incidentObject.GetComponent<UIIncidentPopup>().SetOnDone(OnIncidentDone);

            // update buttons
            SetupNextButton(currentRound, CareerManager.GetCurrentCompetition(), true);
        }

        // Always reset, so a forced result requested while an incident was queued is dropped.
        m_simulateMatch = -1;
    }

    private void OnSimulateWin()
    {
        // Outcome codes: 1 is a win, 2 a draw and 3 a loss. InitializeTeams runs after the round
        // has advanced.
        m_simulateMatch = 1;
        OnNextClick();
        InitializeTeams();
    }

    private void OnSimulateDraw()
    {
        m_simulateMatch = 2;
        OnNextClick();
        InitializeTeams();
    }

    private void OnSimulateLose()
    {
        m_simulateMatch = 3;
        OnNextClick();
        InitializeTeams();
    }

    private void OnSimulateShowIncidents()
    {
        m_showSimulateIncidents = !m_showSimulateIncidents;
        m_simulateShowIncidentsLabel.text = "Show Incidents: " + (m_showSimulateIncidents ? "ON" : "OFF");
    }

    /// <summary>
    /// Same as OnSimulateSeason, but stops when a fixture-list incident is queued. Spinner index 0
    /// means target position 1.
    /// </summary>
    private void OnSimulateSeasonSI()
    {
        if (m_waitingForPauseInput)
        {
            m_waitingForPauseInput = false;
            return;
        }

        if (m_isSimulating)
        {
            return;
        }

        StartCoroutine(SimulateSeasonRoutine(m_showSimulateIncidents, m_simulateTargetSpin.Index + 1, true));
    }

    private void OnSimulateSeason()
    {
        if (m_waitingForPauseInput)
        {
            m_waitingForPauseInput = false;
            return;
        }

        if (m_isSimulating)
        {
            return;
        }

        StartCoroutine(SimulateSeasonRoutine(m_showSimulateIncidents, m_simulateTargetSpin.Index + 1));
    }

    /// <summary>
    /// Each pass updates the label, waits one frame, and stops if the right mouse button is held.
    /// It then resolves incidents, picks a result and simulates the round. The loop ends only
    /// through its breaks. Afterwards the tables, overview, next button and teams are restored.
    /// </summary>
    private IEnumerator SimulateSeasonRoutine(bool showIncidents, int targetPosition, bool stopAtIncident = false)
    {
        bool reachedEndOfSeason = false;

        m_nextButton.gameObject.SetActive(false);
        m_isSimulating = true;

        // SIMULATE UNTIL WE WANT TO STOP
        while (!reachedEndOfSeason)
        {
            m_simulateLeagueLabel.text = string.Format("{0} round {1}", CareerManager.ActiveCompetition.CompetitionData.shortName, CareerManager.CurrentRoundNum);

            yield return new WaitForEndOfFrame(); // let unity refresh

            // PEEK
            if (Input.GetMouseButton(1))
            {
                break;
            }

            Fixtures currentRound = CareerManager.GetCurrentRound();

            // HANDLE INCIDENTS
            if (CareerManager.HasIncidentQueued)
            {
                // simulate until fixture is handled for league start info incident
                if (stopAtIncident && CareerManager.HasFixtureListIncidentQueued)
                {
                    break;
                }

                // With incidents shown, only a cup start incident opens a popup, and the coroutine
                // waits until it closes. Every other queued incident is auto-resolved.
                if (showIncidents && CareerManager.HasIncidentOfType(IncidentData.EIncidentType.CupStartInfo))
                {
                    // show popup
                    bool incidentIsDone = false;

                    var incidentObject = NGUITools.AddChild(this.gameObject, m_incidentPrefab);
                    incidentObject.GetComponent<UIIncidentPopup>().SetOnDone((int numShown, Incident incident) =>
                    {
                        incidentIsDone = true;
                    });

                    while (!incidentIsDone)
                    {
                        yield return new WaitForEndOfFrame(); // wait until user closes the popup
                    }
                }
                else
                {
                    // auto resolve
                    Incident incident = CareerManager.GetNextIncident();
                    while (incident != null)
                    {
                        incident.Setup();
                        // Yes/no prompts are answered YES and all other incidents POSITIVE.
                        incident.GotResponse((incident.IncidentData.yesNoPrompt) ? IncidentData.EIncidentResponse.YES : IncidentData.EIncidentResponse.POSITIVE); // auto accept
                        incident = CareerManager.GetNextIncident();
                    }
                }
            }

            int pointsUp;
            int pointsDown;

            // OUTCOME (1 = win, 2 = draw, 3 = loss)
            int currentPosition = GetSimulationData(out pointsUp, out pointsDown);
            int outcome = 2;
            if (currentPosition != -1)
            {
                if (currentPosition > targetPosition)
                {
                    outcome = 1;
                }
                else if (currentPosition < targetPosition)
                {
                    outcome = 3;
                }
            }

            // These override the comparison: a target of 1 always wins, and a target of 24 or more
            // always loses.
            if (targetPosition == 1)
            {
                outcome = 1;
            }
            else if (targetPosition >= 24)
            {
                outcome = 3;
            }

            SimulateSeasonMatch(outcome);
        }

        // BACK TO NORMAL
        m_isSimulating = false;
        m_simulateLeagueLabel.text = "SIMULATE";

        m_fixturesTable.RepopulateTable();
        m_standingsTable.RepopulateTable();
        m_overview.Refresh();

        m_nextButton.gameObject.SetActive(true);

        InitializeTeams();
    }

    /// <summary>
    /// Returns the player's 1-based position in the first team pool's sorted standings. pointsDown
    /// is the player's lead over the entry straight after it, or -1 if there is none. If the player
    /// is not found, the index ends one past the count, the lookup throws, and both values fall
    /// back to -1.
    /// </summary>
    private int GetSimulationData(out int pointsUp, out int pointsDown)
    {
        CareerPlayerData playerData = CareerManager.PlayerData;
        Competition c = CareerManager.ActiveCompetition;
        Standings standings = c.TeamPools[0].Standings;

        if (standings == null)
        {
            pointsUp = pointsDown = -1;
            return int.MaxValue;
        }

        List<StandingsEntry> sortedStandings = standings.GetSortedStandings();


        int index = 1;
        int numTeams = sortedStandings.Count;
        StandingsEntry playerEntry = null;

        // find player position (1-based index)
        foreach (StandingsEntry entry in sortedStandings)
        {
            if (entry.teamId != CareerManager.PlayerTeamId)
            {
                ++index;
            }
            else
            {
                playerEntry = entry;
                break;
            }
        }

        try
        {
            StandingsEntry entryUp = (index - 1 > 0) ? sortedStandings[index - 1] : null;
            StandingsEntry entryDown = (index < sortedStandings.Count) ? sortedStandings[index] : null;

            pointsDown = (entryDown != null) ? playerEntry.points - entryDown.points : -1;
            pointsUp = (entryUp != null) ? entryUp.points - playerEntry.points : -1;
        }
        catch
        {
            pointsDown = -1;
            pointsUp = -1;
        }

        return index;
    }

    private void SimulateSeasonMatch(int playerOutcome)
    {
        MatchUp playerMatch = CareerManager.GetPlayerMatch();
        TeamManager.Instance.Setup(playerMatch);

        // Cup matches are always skipped as outcome 1, whatever the target.
        bool isCup = (CareerDataManager.GetCompetition(playerMatch.competitionId).competitionTypeId == CompetitionDefines.ECompetitionType.Cup) ? true : false;
        CareerManager.SkipMatch(true, isCup ? 1 : playerOutcome);

        // Order: skip the match, feed its stats into the match end update, roll for injuries, then
        // advance the round.
        CareerMatchEnd.Update(GameOutcomeCreator.LastPlayerStats, GameOutcomeCreator.LastOpponentStats);

        CareerManager.RollForInjuries(true);
        CareerManager.NextRound();
    }

    /// <summary>
    /// Queues every incident in the database, then each fixture-list type cast from 100 to 206
    /// inclusive, which is 107 values.
    /// </summary>
    private void OnTriggerAllIncidents()
    {
        // results incidents
        List<IncidentData> results = DatabaseManager.Instance.GetAllIncidents();
        foreach (IncidentData incident in results)
        {
            CareerManager.AddInfoIncident(Incident.CreateIncident(incident, CareerManager.ActiveCompetition.CompetitionData.id, false));
        }

        // fixture list incidents
        for (int i = 100; i <= 206; ++i)
        {
            CareerManager.AddInfoIncident((IncidentData.EIncidentType)i, CareerManager.ActiveCompetition.CompetitionData.id);
        }
    }

    void OnReloadGameSettings()
    {
        // Both buttons stay hidden while settings load. Next comes back only if loading reports
        // done; the shop button always comes back.
        m_nextButton.gameObject.SetActive(false);
        m_shopButton.gameObject.SetActive(false);

        TutorialGameManager.Instance.m_gameSettings.LoadSettings((bool done) =>
        {
            m_nextButton.gameObject.SetActive(done);
            m_shopButton.gameObject.SetActive(true);
        }, true);
    }

    /// <summary>
    /// Same steps as SimulateSeasonMatch, with timing metrics added. Setting m_fromGame makes
    /// ShowNewsPopup show the news popup at once, then the tables and overview are refreshed.
    /// </summary>
    private void SimulatePlayerMatch(int outcome)
    {
        Metrics.Begin("SKIP MATCH");
        CareerManager.SkipMatch(true, outcome);
        Metrics.End();

        CareerMatchEnd.Update(GameOutcomeCreator.LastPlayerStats, GameOutcomeCreator.LastOpponentStats);

        CareerManager.RollForInjuries(true);

        Metrics.Begin("NEXT ROUND");
        CareerManager.NextRound();
        Metrics.End();

        m_fromGame = true;
        ShowNewsPopup();
        m_fixturesTable.RepopulateTable();
        m_standingsTable.RepopulateTable();
        m_overview.Refresh();
    }

    private void OnSquadClick()
    {
        MenuHandler.Instance.GotoCareerFormationMenu(CareerFormationMenu.EState.Squad);
    }

    private void OnShopClick()
    {
        MenuHandler.Instance.GotoCareerShopMenu(0);
    }

    private void OnManagerClick()
    {
        MenuHandler.Instance.GotoCareerManagerMenu();
    }

    private void OnIncidentDone(int numShown, Incident incident)
    {
        // No incidents shown, or an incident that asks for the formation menu while no menu change
        // is pending, leads to the formation menu. Otherwise the cache is cleared so the next
        // button really rebuilds.
        if (numShown == 0 || (incident != null && incident.IncidentData != null && incident.IncidentData.moveToFormationMenu && MenuHandler.Instance.NextMenu == null))
        {
            MenuHandler.Instance.GotoCareerFormationMenu(CareerFormationMenu.EState.Standard);
        }
        else
        {
            // update the next button
            m_hasSetupNextButton = false;
            SetupNextButton(CareerManager.GetCurrentRound(), CareerManager.GetCurrentCompetition(), true);
        }
    }

    private void OnIncidentTriggered(IncidentData.EIncidentType type)
    {
        if (type == IncidentData.EIncidentType.ChangeTeamColor)
        {
            m_overview.Refresh();
        }
        else if (type == IncidentData.EIncidentType.ChangeTeamName)
        {
            // A name change also rebuilds the standings, since they list team names.
            m_overview.Refresh();
            m_standingsTable.RepopulateTable();
        }
    }
    #endregion
}
