/*
 * Runs the career pre-match lineup screen, with one scrollable row per squad player, a pitch view
 * and a formation picker, for either the player's team (Standard or Squad) or the opponent's
 * (Opposition). OnPreShow refreshes the opponent's data and calls Setup, which sets the header,
 * buttons, rows, cards and formations for the current State; OnHide destroys the rows and saves.
 * Row and card clicks go through OnSelectedPlayerInfo, which either toggles a selection or, once
 * the swap button is armed, swaps two players and saves. Many steps fade the rows to alpha 0 and
 * clear m_hasAdaptedLabels, and Update then runs a deferred label-sizing pass that fades them back
 * in. The play button checks for empty formation slots, can fill them through the team, then
 * prepares the match and loads the game scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CareerFormationMenu : Menu
{
    /// <summary>
    /// Standard shows the player's team with the play and opposition buttons; Squad shows it
    /// without them; Opposition shows the opponent with swap, sort, play and energy hidden.
    /// </summary>
    public enum EState
    {
        Standard,
        Squad,
        Opposition,
    }

    public CareerFormationMenu.EState State { get; set; }

    /// <summary>
    /// Vertical gap between rows in local units; rows stack downward from y = 0, so with the
    /// default 3 the third row sits at y = -6.
    /// </summary>
    public float m_playerRowOffset = 3f;
    public UIFormationRow m_playerRowPrefab;
    public GameObject m_playerRowsParent;

    public UIShopLoadingPopup m_loadingPopup;

    public UIPlayerView m_headerPlayerView;
    public UIPitchPositions m_pitchPositions;

    public FormationSelection m_formationSelection;

    public UIPlayerInfo m_uiPlayerInfo;
    public UIFormationSwapButton m_uiSwapButton;
    public GameObject m_playButton;
    public GameObject m_backButton;
    public GameObject m_oppositionButton;
    public GameObject m_sortButton;

    public MenuComponent m_energyComponent;
    public UIEnergyBar m_energyBar;

    public GameObject m_playerInfoSelection;

    /// <summary>
    /// Set by Setup from State; picks the header text and the sort order in SortPlayerRows.
    /// </summary>
    private bool m_isOppositionTeamShowing;
    /// <summary>
    /// When true, the next player clicked becomes the other half of a swap with m_playerToSwap.
    /// </summary>
    private bool m_swapButtonClicked;

    /// <summary>
    /// Last selected player who is neither injured nor banned; null when no swap candidate exists.
    /// </summary>
    private PlayerData m_playerToSwap;
    private PlayerData m_selectedPlayer;

    public UILabel m_headerLabel;
    public UIScrollView m_draggablePanel;
    public UIPanel m_playerRowPanel;
    public GameObject m_scrollUpArrow;
    public GameObject m_scrollDownArrow;
    private List<UIFormationRow> m_playerRows = new List<UIFormationRow>();
    /// <summary>
    /// Filled by CheckForMissingSlots and handed to the team in the play button's confirm callback.
    /// </summary>
    private List<EFormationPosition> m_missingSlots = new List<EFormationPosition>();

    private EFormationType m_selectedFormation = EFormationType.T442;

    /// <summary>
    /// False means Update should schedule the label pass on a later frame; every reset is paired
    /// with fading the rows to alpha 0, and the pass fades them back in.
    /// </summary>
    private bool m_hasAdaptedLabels = false;
    /// <summary>
    /// True only for the first SetupUI after OnPreShow, so the energy bar animates once per showing
    /// and later Setup calls set it instantly.
    /// </summary>
    private bool m_animatedEnergyBar = true;

    /// <summary>
    /// OnPreShow sets 10; Update tests and decrements it, so the arranger rearranges on the next 10
    /// frames and then stays off while the counter goes negative.
    /// </summary>
    private int rearrangeFrameCount  = 0;

    public UIPlayersShopComponent m_shopComponent;
    public UILabel m_autoButtonLabel;

    /// <summary>
    /// Flipped by each auto press; the label reads the "Best" text when true and the "Energy" text
    /// when false. OnPreShow resets it to false.
    /// </summary>
    private bool m_autoBestSetup = true;

    public EnergyItemButton m_useEnergyButton;

    public UIAutoArranger autoArranger;

    /// <summary>
    /// Limits the auto-sort hint popup to once per instance of this menu.
    /// </summary>
    private bool hasShownSortPopup = false;


    void Update() {
        // In Opposition, Escape works even during a menu change; otherwise only when no change is
        // in progress.
        if (State == EState.Opposition || !MenuHandler.Instance.IsChangingMenu) {
            if (Input.GetKeyDown(KeyCode.Escape)) {
                OnBackButtonClicked(null);
            }
        }

        ShowScrollArrows();

        autoArranger.doRearrange = rearrangeFrameCount-- > 0;
        // The pass needs at least two rows. A frame later, the row with the smallest label height
        // becomes the reference, every other row adapts to its name label and the reference adapts
        // with null.
        if (!m_hasAdaptedLabels && m_playerRows.Count > 1) {
            Delayer.Delay(1, delegate {
                try {
                    // A copy is sorted so m_playerRows keeps its display order, which also sets
                    // the shirt numbers.
                    List<UIFormationRow> rows = new List<UIFormationRow>(m_playerRows);
                    rows.Sort(delegate (UIFormationRow r1, UIFormationRow r2) { return r1.GetLabelHeight().CompareTo(r2.GetLabelHeight()); });

                    UIFormationRow labelSize = rows[0];
                    foreach (UIFormationRow row in rows) {
                        if (labelSize != row) {
                            row.AdaptToLabelSize(labelSize.m_nameLabel);
                        }
                    }
                    labelSize.AdaptToLabelSize(null);
                } catch (Exception e) {
                    Debug.LogError("Crash: " + e.ToString());
                }
                // The fade-in delay sits outside the first try, so rows still become visible if
                // adapting throws.
                Delayer.Delay(1, delegate {
                    try {
                        SetPlayerRowsVisibility(1);
                    } catch (Exception e) {
                        Debug.LogError("Crash: " + e.ToString());
                    }
                });
            });
            // Set at once rather than in the callback, so the pass is scheduled only once while
            // the delay is pending.
            m_hasAdaptedLabels = true;
        }
    }

    void OnEnable()
    {
        // These static events and button handlers are removed one for one in OnDisable, so a
        // disabled menu gets no clicks.
        UIFormationRow.EventOnClicked += OnPlayerRowClicked;
        UIPlayerCard.EventOnClicked += OnPlayerCardClicked;
        FormationSelection.EventOnFormationTypeSelected += OnFormationClicked;

        UIEventListener.Get(m_backButton).onClick += OnBackButtonClicked;
        UIEventListener.Get(m_playButton).onClick += OnNextClicked;
        UIEventListener.Get(m_uiSwapButton.gameObject).onClick += OnSwapButtonClicked;
        UIEventListener.Get(m_oppositionButton).onClick += OnOppositionButtonClicked;
    

        m_swapButtonClicked = false;
    }

    void OnDisable()
    {
        UIFormationRow.EventOnClicked -= OnPlayerRowClicked;
        UIPlayerCard.EventOnClicked -= OnPlayerCardClicked;
        FormationSelection.EventOnFormationTypeSelected -= OnFormationClicked;

        UIEventListener.Get(m_backButton).onClick -= OnBackButtonClicked;
        UIEventListener.Get(m_playButton).onClick -= OnNextClicked;
        UIEventListener.Get(m_uiSwapButton.gameObject).onClick -= OnSwapButtonClicked;
        UIEventListener.Get(m_oppositionButton).onClick -= OnOppositionButtonClicked;
      
        // Disabling also drops the selection highlight, the pitch selection and any armed swap.
        NGUITools.SetActive(m_playerInfoSelection, false);
        m_pitchPositions.Deselect();
        m_selectedPlayer = null;
        InactivateSwapButton();
    }

    protected override void OnPreShow()
    {
        CareerMenuAnalytics.RegisterScreenVisited("FORMATION");

        m_animatedEnergyBar = true;

        // Update the players with replacement data
        Team team = TeamManager.Instance.OpponentControlledTeam;
        team.Info.GetPlayers(false, team.Info.isFillerTeam);
        // Replacement data is applied to the opponent's player list before their positions are
        // recomputed from the team's formation.
        ReplacementPlayerManager.UpdateWithReplacementData(team.Info.id, team.Info.Players);

        // Update the positions
        FormationDataHandler.UpdateTeamPlayers(team, FormationData.GetTypeFromName(Formation.GetFormationNameFromTeam(team)));

        Setup();
        ShowFormations();

        // Gives the auto arranger ten frames to lay out the freshly built UI.
        rearrangeFrameCount = 10;

        // With the flag false, the first auto press calls DoAutoBestSetup(true, false) and then
        // sets the flag to true.
        m_autoBestSetup = false;
        UpdateAutoButtonLabel();
        // Subscribed on each show and removed in OnHide.
        m_useEnergyButton.OnItemUse += OnEnergyItemUsed;
    }

    protected override void OnShow()
    {
        base.OnShow();
    }

    protected override void OnHide()
    {
        // Rows are destroyed here, so the next Setup builds a fresh set; the save runs on every
        // hide, whatever the State.
        m_draggablePanel.ResetPosition();
        foreach (UIFormationRow row in m_playerRows)
        {
            GameObject.Destroy(row.gameObject);
        }
        m_playerRows.Clear();

        Save();

        m_useEnergyButton.OnItemUse -= OnEnergyItemUsed;
    }

    void Save()
    {
        // Saves the career player team, then the lineup under its current default formation.
        CareerManager.PlayerData.Team.SavePlayerTeam();

        Team team = TeamManager.Instance.PlayerControlledTeam;
        SaveFormationSetup(team, team.Info.defaultFormation);
    }

    void Setup()
    {
        TeamManager teamManager = TeamManager.Instance;

        // Must be set before SetupUI and SetupPlayerRows, which both read it.
        m_isOppositionTeamShowing = (State == EState.Opposition);
        Team team = m_isOppositionTeamShowing ? teamManager.OpponentControlledTeam : teamManager.PlayerControlledTeam;
        // CheckForMissingSlots and FinalizeStartGame later read this value as the formation in
        // use.
        m_selectedFormation = team.Info.defaultFormation;

        m_hasAdaptedLabels = false;
        // Rows stay invisible until the label pass in Update fades them in.
        SetPlayerRowsVisibility(0);

        SetupUI(team);
        SetupPlayerRows(team);
        SetupPlayerCards(team);
        SetupFormations(team);
        ShowFormations();

        if (m_isOppositionTeamShowing)
        {
            // For the opponent the rows are bound and sorted a second time, after the formation
            // picker is set up.
            SetupPlayerRows(team);
        }

        // Make sure auto sort popup shows up on the formation menu
        PlayerPrefs.DeleteKey("hasautosorted");
    }

    void SetupUI(Team team)
    {
        // The opponent's name in Opposition; otherwise a home-versus-away line from GetMainHeader.
        m_headerLabel.text = m_isOppositionTeamShowing ? team.TeamName : GetMainHeader(TeamManager.Instance.HomeTeam, TeamManager.Instance.AwayTeam);
        m_headerPlayerView.Setup(team.Info.GetRandomPlayer(false, false, null), team.Info);

        if (!m_isOppositionTeamShowing)
        {
            // The energy bar only reflects the player's team. On the first call it starts at 0 and
            // plays; afterwards the third argument is true and the level is set without animation.
            m_energyBar.SetLevel(0, CareerManager.PlayerData.Team.GetTeamStart11EnergyLevel(), !m_animatedEnergyBar);
            if (m_animatedEnergyBar)
            {
                m_energyBar.Play();
            }
            m_animatedEnergyBar = false;
        }

        // Button visibility per State; Squad keeps swap and sort but hides play and opposition.
        if (State == EState.Opposition)
        {
            InactivateSwapButton();
            m_oppositionButton.SetActive(false);
            m_uiSwapButton.gameObject.SetActive(false);
            m_sortButton.SetActive(false);
            m_playButton.SetActive(false);
            m_energyComponent.HideInstant();
        }
        else if (State == EState.Standard)
        {
            m_oppositionButton.SetActive(true);
            m_uiSwapButton.gameObject.SetActive(true);
            m_playButton.SetActive(true);
            m_sortButton.SetActive(true);
            m_energyComponent.ShowInstant();
        }
        else if (State == EState.Squad)
        {
            m_uiSwapButton.gameObject.SetActive(true);
            m_oppositionButton.SetActive(false);
            m_playButton.SetActive(false);
            m_sortButton.SetActive(true);
            m_energyComponent.ShowInstant();
        }
    }

    /// <summary>
    /// Makes the row count match the squad size, binds row i to player i and sorts. With 5 rows and
    /// 23 players, numRowsDiff is -18 and 18 rows are created; with 25 rows, the last 2 are
    /// destroyed.
    /// </summary>
    void SetupPlayerRows(Team team)
    {
        m_draggablePanel.ResetPosition();

        int numPlayers = team.Info.Players.Count;

        // Setup player rows
        int numRowsDiff = m_playerRows.Count - numPlayers;
        if (numRowsDiff < 0)
        {
            // New rows are placed from y = 0 without regard to existing ones; SortPlayerRows then
            // repositions every row.
            float yPos = 0;
            for (int i = 0; i < Mathf.Abs(numRowsDiff); ++i)
            {
                m_playerRows.Add(CreatePlayerRow(yPos));
                yPos -= m_playerRowOffset;
            }
        }
        else if (numRowsDiff > 0)
        {
            List<UIFormationRow> rowsToRemove = new List<UIFormationRow>();
            for (int i = 0; i < numRowsDiff; ++i)
            {
                // The rows are collected before RemoveRange so their objects can still be
                // destroyed afterwards.
                rowsToRemove.Add(m_playerRows[numPlayers + i]);
            }

            m_playerRows.RemoveRange(numPlayers, numRowsDiff);

            foreach (UIFormationRow row in rowsToRemove) {
                GameObject.Destroy(row.gameObject);
            }
        }

        for (int i = 0; i < numPlayers; ++i)
        {
            UIFormationRow row = m_playerRows[i];
            row.Setup(team.Info.Players[i], team.Info, m_shopComponent);
        }

        SortPlayerRows(false);

        m_draggablePanel.ResetPosition();
    }

    UIFormationRow CreatePlayerRow(float yPos)
    {
        // Instantiates the prefab as a child of the rows parent, then activates it and sets its
        // height.
        UIFormationRow row = NGUITools.AddChild<UIFormationRow>(m_playerRowsParent, m_playerRowPrefab);
        row.gameObject.SetActive(true);
        row.transform.localPosition = new Vector3(0f, yPos);
        return row;
    }

    void SetupPlayerCards(Team team)
    {
        m_pitchPositions.Setup(team, State == EState.Opposition);
    }

    void SetupFormations(Team team)
    {
        m_formationSelection.Setup(TeamManager.Instance.GetAvailableFormations(), team, State == EState.Opposition);
    }

    /// <summary>
    /// Only leaving Standard saves. The rows are hidden and the selection cleared before Setup
    /// rebuilds everything for the new State.
    /// </summary>
    void SwitchActiveState(EState newState)
    {
        if (State == EState.Standard)
        {
            Save();
        }

        m_hasAdaptedLabels = false;
        SetPlayerRowsVisibility(0);

        State = newState;

        DeselectPlayer();

        Setup();
    }

    /// <summary>
    /// Final order is goalkeeper, other starters, bench, then injured or carded players. The
    /// player's team sorts starters by PitchIndex and bench by BenchedIndex, and the opponent uses
    /// LeftOverSort. Shirt numbers are then reassigned 1..n in that order. The only call in this
    /// file passes false, so the scroll position is reset.
    /// </summary>
    void SortPlayerRows(bool keepOldPosition)
    {
        Vector3 pos = m_draggablePanel.transform.localPosition;
        Vector2 offset = m_draggablePanel.panel.clipOffset;

        m_draggablePanel.ResetPosition();

        List<UIFormationRow> benchedRows = new List<UIFormationRow>();
        List<UIFormationRow> injuredRows = new List<UIFormationRow>();

        foreach (UIFormationRow row in m_playerRows)
        {
            // Any injury or card sends a player to the last group, even one standing in a starting
            // position.
            if (row.PlayerInfo.DynamicInfo.IsInjured || row.PlayerInfo.DynamicInfo.Card != FoulCheck.ECardType.None)
            {
                injuredRows.Add(row);
            }
            else if (row.PlayerInfo.DynamicInfo.CurrentPosition == EFormationPosition.SUB)
            {
                benchedRows.Add(row);
            }
        }

        // What remains in m_playerRows is the fit, non-substitute starters.
        m_playerRows.RemoveAll(row => benchedRows.Contains(row) || injuredRows.Contains(row));

        // Only the first goalkeeper found is lifted to the top; any other stays among the
        // starters.
        UIFormationRow goalie = m_playerRows.Find(r => r.PlayerInfo.DynamicInfo.CurrentPosition == EFormationPosition.GK);
        if (goalie != null) m_playerRows.Remove(goalie);

        if (!m_isOppositionTeamShowing)
        {
            m_playerRows.Sort(delegate (UIFormationRow row1, UIFormationRow row2) { return row1.PlayerInfo.DynamicInfo.PitchIndex.CompareTo(row2.PlayerInfo.DynamicInfo.PitchIndex); });
            benchedRows.Sort(delegate (UIFormationRow p1, UIFormationRow p2) { return p1.PlayerInfo.DynamicInfo.BenchedIndex.CompareTo(p2.PlayerInfo.DynamicInfo.BenchedIndex); });
        }
        else
        {
            m_playerRows.Sort(FormationPositionHelper.LeftOverSort);
            benchedRows.Sort(FormationPositionHelper.LeftOverSort);
        }

        if (goalie != null) m_playerRows.Insert(0, goalie);

        injuredRows.Sort(FormationPositionHelper.LeftOverSort);

        foreach (UIFormationRow row in m_playerRows)
        {
            // Starters get -1, injured or carded rows int.MaxValue, and bench rows their index in
            // the sorted bench.
            row.UpdateLineupState(-1);
        }

        foreach (UIFormationRow row in injuredRows)
        {
            row.UpdateLineupState(int.MaxValue);
        }

        for (int i = 0; i < benchedRows.Count; ++i)
        {
            benchedRows[i].UpdateLineupState(i);
        }

        m_playerRows.AddRange(benchedRows);
        m_playerRows.AddRange(injuredRows);

        Vector3 rowPosition = Vector3.zero;
        int shirtNumber = 1;
        foreach (UIFormationRow row in m_playerRows)
        {
            // A row with no player keeps its place and takes no shirt number.
            if (row.PlayerInfo != null)
            {
                row.transform.localPosition = rowPosition;
                rowPosition.y -= m_playerRowOffset;

                NGUITools.SetActive(row.gameObject, true);

                // re-assign shirt numbers.
                row.PlayerInfo.shirtNumber = shirtNumber++;
                // The number is written into the player data, so with a keeper and ten starters
                // the first bench player becomes 12.
                row.RefreshShirtNumber();
            }
        }

        m_draggablePanel.ResetPosition();

        // Restores both the panel transform and the clip offset, since ResetPosition changed both.
        if (keepOldPosition)
        {
            m_draggablePanel.transform.localPosition = pos;
            m_draggablePanel.panel.clipOffset = offset;
        }
    }

    void DeselectPlayer()
    {
        m_pitchPositions.Deselect();

        NGUITools.SetActive(m_playerInfoSelection, false);
        m_selectedPlayer = null;
        InactivateSwapButton();
    }

    /// <summary>
    /// Selection is a toggle: clicking the selected player again deselects and returns false. force
    /// skips the toggle, as SwapPlayers does to reselect after a swap.
    /// </summary>
    bool SelectPlayer(PlayerData info, bool force = false)
    {
        if (!force && m_selectedPlayer == info)
        {
            DeselectPlayer();

            return false; // player already selected
        }

        m_uiPlayerInfo.Show(info, State == EState.Opposition ? TeamManager.Instance.OpponentControlledTeam.Info : TeamManager.Instance.PlayerControlledTeam.Info);

        UIFormationRow row = GetFormationRow(info);
        if (row != null)
        {
            // The highlight takes the row's local position, so it must run after the rows are laid
            // out.
            this.m_playerInfoSelection.transform.localPosition = row.transform.localPosition;
            NGUITools.SetActive(this.m_playerInfoSelection, true);
        }
        else
        {
            Debug.LogError("Failed to get row for player update!");
        }

        // Substitutes have no pitch card, so the pitch selection is cleared for them.
        if (info.DynamicInfo.CurrentPosition != EFormationPosition.SUB)
        {
            m_pitchPositions.Select(info);
        } else {
            m_pitchPositions.Deselect();
        }

        m_selectedPlayer = info;
        return true;
    }

    /// <summary>
    /// Matches by reference and returns null when no row holds the player.
    /// </summary>
    UIFormationRow GetFormationRow(PlayerData info)
    {
        foreach (UIFormationRow row in m_playerRows)
        {
            if (row.PlayerInfo == info)
            {
                return row;
            }
        }

        return null;
    }

    void SaveFormationSetup(Team team, EFormationType formationType)
    {
        team.Info.SaveFormationSetup(formationType);
    }

    void InactivateSwapButton()
    {
        m_uiSwapButton.SetInactive();
        m_swapButtonClicked = false;
        m_playerToSwap = null;
    }

    /// <summary>
    /// With the swap armed, the click completes a swap unless the same player is clicked, then
    /// disarms. Otherwise the click toggles selection: selecting hides the formation picker and
    /// records a fit player as swap candidate, and deselecting shows the formation picker again.
    /// </summary>
    void OnSelectedPlayerInfo(PlayerData selectedPlayerInfo, FullTeamData teamData)
    {
        if (m_swapButtonClicked)
        {
            if (m_playerToSwap != selectedPlayerInfo)
            {
                SwapPlayers(m_playerToSwap, selectedPlayerInfo);
            }

            m_swapButtonClicked = false;
            m_uiSwapButton.StopBounce();
        }
        else
        {
            if (SelectPlayer(selectedPlayerInfo))
            {
                m_formationSelection.HideInstant();

                if (!selectedPlayerInfo.DynamicInfo.IsInjured && !selectedPlayerInfo.DynamicInfo.IsBanned)
                {
                    m_playerToSwap = selectedPlayerInfo;

                    // In Opposition the swap button is not activated, matching OnSwapButtonClicked
                    // ignoring clicks there.
                    if (State != EState.Opposition)
                    {
                        m_uiSwapButton.SetActive();
                    }
                }
                else
                {
                    m_playerToSwap = null;
                    m_uiSwapButton.SetInactive();
                }
            }
            else
            {
                ShowFormations();
            }
        }
    }

    /// <summary>
    /// Returns to the formation view, clearing the highlight, pitch selection, info panel and swap
    /// state.
    /// </summary>
    void ShowFormations()
    {
        NGUITools.SetActive(m_playerInfoSelection, false);
        m_pitchPositions.Deselect();

        m_formationSelection.gameObject.SetActive(true);
        m_formationSelection.ShowInstant();

        m_uiPlayerInfo.Hide();

        InactivateSwapButton();
    }

    string GetMainHeader(Team homeTeam, Team awayTeam)
    {
        Competition comp = CareerManager.GetCurrentCompetition();
        // Only national leagues show ranks, e.g. "A (1st) VS B (12th)"; format items 2 and 3 put
        // each rank after its team's name.
        if (comp.CompetitionType == CompetitionDefines.ECompetitionType.League && comp.CompetitionLocale == CompetitionDefines.ECompetitionLocale.Nation)
        {
            return string.Format("{0} ({2}) VS {1} ({3})", homeTeam.Info.name, awayTeam.Info.name, AddOrdinal(comp.GetTeamLeagueRank(homeTeam.Info.id)), AddOrdinal(comp.GetTeamLeagueRank(awayTeam.Info.id)));
        }
        else
        {
            return string.Format("{0} VS {1}", homeTeam.Info.name, awayTeam.Info.name);
        }
    }

    string AddOrdinal(int num)
    {
        // Ranks of 0 or below get no suffix and log a warning.
        if (num <= 0)
        {
            Debug.LogWarning("Incorrect rank provided!");
            return num.ToString();
        }

        // 11, 12 and 13 (also 111, 212…) take "th" by their last two digits before the last-digit
        // rule runs: 1 gives 1st, 22 gives 22nd, 113 gives 113th, 23 gives 23rd.
        switch (num % 100)
        {
            case 11:
            case 12:
            case 13:
                return num + "th";
        }

        switch (num % 10)
        {
            case 1: return num + "st";
            case 2: return num + "nd";
            case 3: return num + "rd";
            default: return num + "th";
        }
    }

    void ShowScrollArrows()
    {
        Vector2 minBounds = m_draggablePanel.bounds.min;
        Vector2 maxBounds = m_draggablePanel.bounds.max;

        Vector4 clipRegion = m_playerRowPanel.finalClipRegion;
        float extraHeightUp = clipRegion.w * 0.5f;

        // Content below the bottom of the clip area; the next line measures content above its top.
        float mouseOver1 = clipRegion.y - extraHeightUp - minBounds.y;
        float mouseOver2 = maxBounds.y - extraHeightUp - clipRegion.y;

        // Both overflows become fractions of the content height and are clamped to 0..1.
        float f = maxBounds.y - minBounds.y;
        mouseOver1 = Mathf.Clamp01(mouseOver1 / f);
        mouseOver2 = Mathf.Clamp01(mouseOver2 / f);

        float extraScroll = mouseOver1 + mouseOver2;

        // Progress is above divided by above plus below: 0 at the top, 1 at the bottom. With 30
        // units above and 10 below it is 0.75, so both arrows show; with no overflow it is 0.
        float scrollProgress = extraScroll > 0.001f ? 1.0f - (mouseOver1 / extraScroll) : 0.0f;

        if (scrollProgress > 0.02f)
        {
            // SetActive is only called when the state changes, since this runs every frame.
            if (!m_scrollUpArrow.activeSelf)
            {
                m_scrollUpArrow.SetActive(true);
            }
        }
        else
        {
            if (m_scrollUpArrow.activeSelf)
            {
                m_scrollUpArrow.SetActive(false);
            }
        }

        if (scrollProgress < 0.98f)
        {
            if (!m_scrollDownArrow.activeSelf)
            {
                m_scrollDownArrow.SetActive(true);
            }
        }
        else
        {
            if (m_scrollDownArrow.activeSelf)
            {
                m_scrollDownArrow.SetActive(false);
            }
        }
    }

    /// <summary>
    /// For each of the 11 pitch slots of m_selectedFormation, looks up the slot's position and
    /// records it if no team player currently holds it. Slots without a best position are skipped,
    /// and a position counts as filled if any player holds it.
    /// </summary>
    void CheckForMissingSlots() {
        m_missingSlots.Clear();

        Team team = TeamManager.Instance.PlayerControlledTeam;
        FormationDataHandler dataHandler = TeamManager.Instance.FormationMappings.CreateHandler(m_selectedFormation);

        EFormationPosition bestPosition;
        for (int i = 0; i < 11; ++i) {
            if (dataHandler.FindBestPosition(i, out bestPosition)) {
                PlayerData playerData = team.Info.Players.Find(p => p.DynamicInfo.CurrentPosition == bestPosition);
                if (playerData == null) {
                    m_missingSlots.Add(bestPosition);
                }
            }
        }

    }

    #region UIEvent
    void OnSwapButtonClicked(GameObject go)
    {
        // Swapping is not allowed on the opponent's lineup.
        if (State == EState.Opposition)
        {
            return;
        }

        // Each click toggles the armed state, with the bounce showing when it is armed.
        if (m_swapButtonClicked == true)
        {
            m_uiSwapButton.StopBounce();
            m_swapButtonClicked = false;
        }
        else
        {
            m_uiSwapButton.StartBounce();
            m_swapButtonClicked = true;
        }
    }

    void OnOppositionButtonClicked(GameObject go)
    {
        SwitchActiveState(EState.Opposition);
    }

    void OnBackButtonClicked(GameObject go)
    {
        // From Opposition, Back returns to Standard, not to Squad; from Standard or Squad it
        // leaves for the career menu.
        if (State == EState.Opposition)
        {
            SwitchActiveState(EState.Standard);
        }
        else
        {
            MenuHandler.Instance.GotoCareerMenu();
        }
    }

    void OnPlayerRowClicked(UIFormationRow row)
    {
        OnSelectedPlayerInfo(row.PlayerInfo, row.TeamData);
    }

    void OnPlayerCardClicked(UIPlayerCard card)
    {
        OnSelectedPlayerInfo(card.PlayerData, card.TeamData);
    }

    /// <summary>
    /// Always acts on the player's team. The current lineup is saved under the outgoing formation
    /// before the new one becomes the default and positions are recomputed.
    /// </summary>
    void OnFormationClicked(EFormationType formationType)
    {
        SetPlayerRowsVisibility(0);
        m_hasAdaptedLabels = false;

        TeamManager teamManager = TeamManager.Instance;
        Team team = teamManager.PlayerControlledTeam;

        SaveFormationSetup(team, team.Info.defaultFormation);

        m_selectedFormation = formationType;
        team.Info.defaultFormation = m_selectedFormation;
        FormationDataHandler.UpdateTeamPlayers(team, m_selectedFormation);
        SetupPlayerRows(team);
        SetupPlayerCards(team);
    }

    /// <summary>
    /// Refuses if either player is injured or banned. Otherwise swaps them in the team data,
    /// rebuilds cards, reselects the target, saves, reruns the label pass and replays the energy
    /// bar.
    /// </summary>
    bool SwapPlayers(PlayerData infoTarget, PlayerData infoDropped)
    {
        if (infoTarget.DynamicInfo.IsInjured || infoDropped.DynamicInfo.IsInjured || infoTarget.DynamicInfo.IsBanned || infoDropped.DynamicInfo.IsBanned)
        {
            return false;
        }

        CareerManager.PlayerData.Team.SwapPlayers(infoTarget, infoDropped);

        UIFormationRow leftOverRow = GetFormationRow(infoDropped);
        UIFormationRow row = GetFormationRow(infoTarget);

        // Each row takes the other's player, so the display swaps without re-sorting the list.
        leftOverRow.Setup(infoTarget, leftOverRow.TeamData, m_shopComponent);
        row.Setup(infoDropped, leftOverRow.TeamData, m_shopComponent);

        SetupPlayerCards(TeamManager.Instance.PlayerControlledTeam);

        SelectPlayer(infoTarget, true);

        Save();

        m_hasAdaptedLabels = false;
        SetPlayerRowsVisibility(0);

        m_energyBar.Finish();
        m_energyBar.SetLevel(CareerManager.PlayerData.Team.GetTeamStart11EnergyLevel());
        m_energyBar.Play();

        return true;
    }

    public void OnAutoClicked()
    {
        // Ignored while the row panel is below full alpha, which holds from any rebuild until the
        // delayed fade-in ends.
        if (m_playerRowPanel.alpha < 1.0f)
        {
            return;
        }

        DoAutoSort();
    }

    void DoAutoSort()
    {
        SetPlayerRowsVisibility(0);

        Team team = TeamManager.Instance.PlayerControlledTeam;
        // Passes the opposite of the current flag, then flips it. Setting the flag to true also
        // stores "hasautosorted", which Setup deletes and OnNextClicked checks.
        team.Info.DoAutoBestSetup(!m_autoBestSetup, false);

        FinalizeAuto(team);

        m_autoBestSetup = !m_autoBestSetup;
        UpdateAutoButtonLabel();

        if (m_autoBestSetup) {
            PlayerPrefs.SetInt("hasautosorted", 1);
        }
    }

    void UpdateAutoButtonLabel()
    {
        // Builds the key from the flag, e.g. "Career.Formation.AutoBest".
        m_autoButtonLabel.text = LanguageManager.Instance.GetTextValue("Career.Formation.Auto" + (m_autoBestSetup ? "Best" : "Energy"));
    }

    void FinalizeAuto(Team team)
    {
        // Only the player's team is saved and rebuilt.
        if (team != TeamManager.Instance.PlayerControlledTeam)
        {
            return;
        }

        Save();

        SetupPlayerCards(team);
        SetupPlayerRows(team);
        ShowFormations();       

        m_hasAdaptedLabels = false;
        SetPlayerRowsVisibility(0);

        // The last argument sets the level instantly.
        m_energyBar.SetLevel(0, CareerManager.PlayerData.Team.GetTeamStart11EnergyLevel(), true);
    }

    private void SetPlayerRowsVisibility(float alpha)
    {
        // A fade to full alpha takes 0.25 s; any other target applies at once.
        TweenAlpha.Begin(m_playerRowPanel.gameObject, alpha == 1f ? 0.25f : 0, alpha);
    }

    private void OnEnergyItemUsed(InventoryItemData itemData)
    {
        m_energyBar.HideDangerLabel();

        foreach(UIFormationRow row in m_playerRows)
        {
            // Row bars move at half the main bar's speed per sprite width, in step with the main
            // bar.
            row.AnimateEnergyBar(m_energyBar.m_smoothAnimationSpeed / m_energyBar.m_sprite.width * 0.5f);
        }

        m_pitchPositions.UpdateEnergyOnCards(true);
    }

    private void OnNextClicked(GameObject button) {
        float energyLevel = CareerManager.PlayerData.Team.GetTeamStart11EnergyLevel();

        // Makes the auto sort popup come up
        if (energyLevel < 100f && CareerManager.PlayerData.seasonNumber == 1 && !hasShownSortPopup && !PlayerPrefs.HasKey("hasautosorted")
        && CareerManager.CurrentRoundNum <= 1)
        {
            // Popups are built from the loading-popup prefab as children of this menu.
            UIShopLoadingPopup popup = NGUITools.AddChild(base.gameObject, m_loadingPopup.gameObject).GetComponent<UIShopLoadingPopup>();
            popup.InitializeAndShow(LanguageManager.Instance.GetTextValue("Career.Formation.Popup.AutoSortHeader"), LanguageManager.Instance.GetTextValue("Career.Formation.Popup.AutoSortBody"), true);
            hasShownSortPopup = true;
            return;
        }


        CheckForMissingSlots();
        if (m_missingSlots.Count == 0) {
            // Removing the handler stops repeated presses from starting the game twice.
            UIEventListener.Get(m_playButton).onClick -= OnNextClicked;
            StartCoroutine(StartGameRoutine());
        }
        else {
            UIShopLoadingPopup popup = NGUITools.AddChild(base.gameObject, m_loadingPopup.gameObject).GetComponent<UIShopLoadingPopup>();
            popup.InitializeAndShow(
                LanguageManager.Instance.GetTextValue("Career.Formation.Popup.SlotsNotFilledHeader"),
                LanguageManager.Instance.GetTextValue("Career.Formation.Popup.SlotsNotFilledBody"),
                true,
                delegate () {
                    // Get youth team from main roster
                    PlayerTeam playerTeam = CareerManager.PlayerData.Team;
                    // The confirm path has the team fill the recorded empty slots, recomputes
                    // positions from its default formation and then starts.
                    playerTeam.FixInvalidSlotsWithYouthPlayers(m_missingSlots);

                    // Update formation
                    FormationDataHandler formationDataHandler = TeamManager.Instance.FormationMappings.CreateHandler(playerTeam.defaultFormation);
                    formationDataHandler.UpdateTeamPositions(TeamManager.Instance.PlayerControlledTeam);

                    StartCoroutine(StartGameRoutine());
                    Destroy(popup.gameObject);
                },
                true,
                delegate () {
                    Destroy(popup.gameObject);
                }
            );
        }
    }

    /// <summary>
    /// Yields nothing. If the player is under AI control, a confirm popup is shown first; otherwise
    /// the game starts at once.
    /// </summary>
    private IEnumerator StartGameRoutine()
    {
        if (TeamManager.HasInstance && TeamManager.Instance.IsPlayerUnderAIControl())
        {
            UIShopLoadingPopup popup = NGUITools.AddChild(base.gameObject, m_loadingPopup.gameObject).GetComponent<UIShopLoadingPopup>();
            popup.InitializeAndShow(LanguageManager.Instance.GetTextValue("Incident.Popup.UnderAIControl.Header"), LanguageManager.Instance.GetTextValue("Incident.Popup.UnderAIControl.Body"), true,
                delegate () {
                    Destroy(popup.gameObject);
                    FinalizeStartGame();
                });
        }
        else
        {
            FinalizeStartGame();
        }
        yield break;
    }

    private void FinalizeStartGame()
    {
        // The order matters: record team skill, save the lineup, clear the formation cache,
        // prepare the game with m_selectedFormation, then load the match scene.
        DatabaseManager.Instance.GameModificationStart();
        Team team = TeamManager.Instance.PlayerControlledTeam;

        CareerManager.PlayerData.SummaryData.UpdateTeamSkill(team.Info.GetTeamSkillLevel());
        SaveFormationSetup(team, team.Info.defaultFormation);
        TeamFormationData.ClearCache();

        TeamManager.Instance.PrepareForGame(m_selectedFormation, false);

        LoadingScene.LoadLevel(Scenes.GameSceneName, LanguageManager.Instance.GetTextValue("Loading.Game"));
    }
    #endregion
}
