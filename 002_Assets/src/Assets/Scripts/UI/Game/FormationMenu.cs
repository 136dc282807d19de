/*
 * Drives the pre-match squad screen, which lists the player-controlled team as rows, mirrors
 * positions on a pitch view, and lets the user switch between a formation picker and a league
 * table. OnPreShow starts PreShowRoutine, which gives both teams' players pitch indices through
 * UpdateTeamPlayers and then fills and sorts the rows in a second coroutine. That coroutine sets
 * m_rowsHasSetup, and PreShowRoutine waits on it before showing formations and setting
 * m_preShowDone. Static events from rows, player cards and FormationSelection are hooked in
 * OnEnable and released in OnDisable, and they feed SelectPlayer or a roster rebuild. Update
 * scrolls the header and refreshes the scroll arrows every frame, and m_okToPlay is recomputed
 * after each roster fill or swap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ConsiderRemovingClass]
public class FormationMenu : Menu
{
	public UILabel      m_headerLabel;
	public UILabel      m_opponentLabel;
	public UILabel      m_vsLabel;
    public UILabel      m_titleLabel;
    public UILabel      m_standingsButtonLabel;
	public UIFormationRow	m_playerFirstRow;
	public MenuComponent      m_playersMenuComponent;
	public MenuComponent      m_leagueTableComponent;
	public UIPitchPositions	m_pitchPositions;
	public FormationSelection m_formationSelection;
	public UIPlayerInfo 	m_uiPlayerInfo;
	public GameObject 	    m_playerInfoSelection;
    public GameObject       m_standingsButton;
    public GameObject       m_backButton;
    public GameObject       m_scrollUpArrow;
    public GameObject       m_scrollDownArrow;
	public UIFormationSwapButton m_uiSwapButton;
	public UIScrollView	    m_draggablePanel;
    public UIPanel          m_playerRowPanel;
	/// <summary>
	/// True while swap mode is armed. OnSwapButtonClicked toggles it, and a row or card click,
	/// InactivateSwapButton or OnEnable clears it.
	/// </summary>
	public bool 		    m_swapButtonClicked;

    /// <summary>
    /// Tweeners that pulse while swap mode is armed. StartBouncers and StopBouncers drive all of
    /// them together.
    /// </summary>
    public List<UIPingPongTweener>  m_swapScalers = new List<UIPingPongTweener>();

    /// <summary>
    /// Static hook raised by GotoGame just before the game is prepared and the game scene is
    /// loaded. When it is null, the call is skipped.
    /// </summary>
    public static Action OnPlayButtonClicked = null;

    public bool ShouldScroll
    {
        get { return m_shouldScroll; }
        set { m_shouldScroll = value; }
    }

    /// <summary>
    /// Extra vertical gap added to the first row's height when SortPlayerRows lays rows out.
    /// </summary>
    public float m_playerRowOffset      = 3f;
	/// <summary>
	/// Header scroll speed in local units per second. Update multiplies it by Time.deltaTime, so 50
	/// at a 0.02 s frame moves the header 1 unit left.
	/// </summary>
	public float m_scrollSpeed          = 50f;
    /// <summary>
    /// Local x that OnPreShow resets the header label to each time the menu opens.
    /// </summary>
    public float m_originalScrollPosition   = 12f;
    public GameObject m_iapPrefab      = null;
    public GameObject m_playButton     = null;

    /// <summary>
    /// Set false by PreShowRoutine and true at the end of FillPlayerRosterRoutine. PreShowRoutine
    /// polls it once per frame.
    /// </summary>
    private bool    m_rowsHasSetup      = false;
	/// <summary>
	/// Local position of the scene's first row, captured in Start. SortPlayerRows stacks all rows
	/// downward from here.
	/// </summary>
	private Vector3 m_startPosition     = Vector3.zero;
    /// <summary>
    /// Pool of rows: the scene row plus clones of it. After SortPlayerRows, list order is display
    /// order, and rows without a player are deactivated.
    /// </summary>
    private List<UIFormationRow> m_playerRows   = new List<UIFormationRow>();
    /// <summary>
    /// The last player selected. Selecting the same player again without force toggles the
    /// selection off.
    /// </summary>
    private PlayerData m_selectedPlayer = null;
	/// <summary>
	/// Player recorded as the swap source when a player is selected outside swap mode.
	/// InactivateSwapButton clears it.
	/// </summary>
	private PlayerData m_playerToSwap   = null;
	/// <summary>
	/// Formation handed to PrepareForGame. Only OnFormationClicked changes it after the initial
	/// T442.
	/// </summary>
	private EFormationType m_selectedFormation = EFormationType.T442;
	/// <summary>
	/// Recomputed by UpdateOkToPlay and checked by GotoGame before the game can start.
	/// </summary>
	private bool        m_okToPlay;
    /// <summary>
    /// When the header's x drops below the negative of this width, Update wraps the header to the
    /// right screen edge.
    /// </summary>
    private float       m_totalWidth;
    private bool        m_shouldScroll;
    /// <summary>
    /// True between OnPreHide and OnHide so ShowScrollArrows stops re-activating arrows while the
    /// menu hides.
    /// </summary>
    private bool        m_isHiding = false;

    /// <summary>
    /// Localization keys resolved through LanguageManager. The squad format string is filled by
    /// string.Format with the team name as its single argument.
    /// </summary>
    public string m_squadFormatKey = "MenuFormation.SquadFormat";
    public string m_quickMatchKey = "MenuFormation.QuickMatch";

    public string m_cupTitleKey = "MenuFormation.CupTitle";
    public string m_cupHeaderFormatKey = "MenuFormation.CupHeaderFormat";

    public string m_lastRoundResultsKey = "MenuFormation.LastRoundResults";
    public string m_upcomingMatchesKey = "MenuFormation.UpcomingMatches";

    public string m_standingsButtonKey = "MenuFormation.Standings";
    public string m_formationsKey = "MenuFormation.Formations";

	/// <summary>
	/// The row, card and formation events are static, so these subscriptions must be mirrored in
	/// OnDisable. Otherwise a disabled menu would keep receiving clicks.
	/// </summary>
	private void OnEnable()
	{
        UIFormationRow.EventOnClicked     += OnPlayerRowClicked;
        UIPlayerCard.EventOnClicked       += OnPlayerCardClicked;
        FormationSelection.EventOnFormationTypeSelected    += OnFormationClicked;
        UIEventListener.Get(m_standingsButton).onClick += OnStandingsClicked;
        UIEventListener.Get(m_backButton).onClick      += OnBackButtonClicked;
        UIEventListener.Get(m_uiSwapButton.gameObject).onClick += OnSwapButtonClicked;
        m_swapButtonClicked = false;
    }

	/// <summary>
	/// Besides unsubscribing, this hides the selection marker, clears pitch selection and leaves
	/// swap mode, so the next enable starts with nothing selected.
	/// </summary>
	private void OnDisable()
	{
        UIFormationRow.EventOnClicked     -= OnPlayerRowClicked;
        UIPlayerCard.EventOnClicked       -= OnPlayerCardClicked;
        FormationSelection.EventOnFormationTypeSelected    -= OnFormationClicked;
        UIEventListener.Get(m_standingsButton).onClick -= OnStandingsClicked;
        UIEventListener.Get(m_backButton).onClick      -= OnBackButtonClicked;
        UIEventListener.Get(m_uiSwapButton.gameObject).onClick -= OnSwapButtonClicked;
        NGUITools.SetActive(m_playerInfoSelection, false);
		m_pitchPositions.Deselect();
		m_selectedPlayer = null;
		InactivateSwapButton();
	}

    /// <summary>
    /// Fills the pool with the scene row plus 25 clones (26 rows) when it is still empty.
    /// FillPlayerRosterRoutine adds more clones only if a team has more players than the pool.
    /// </summary>
    private void Start()
    {
        m_startPosition = m_playerFirstRow.transform.localPosition;

        if (m_playerRows.Count == 0)
        {
            m_playerRows.Add(m_playerFirstRow);
            for (int i = 0; i < 25; ++i)
            {
                m_playerRows.Add(NGUITools.AddChild(m_playersMenuComponent.gameObject, m_playerFirstRow.gameObject).GetComponent<UIFormationRow>());
            }
        }
    }

    private void Update()
    {
        if (m_shouldScroll)
        {
            float localDist = m_scrollSpeed * Time.deltaTime;

            m_headerLabel.transform.localPosition -= new Vector3(localDist, 0f, 0f);

            // Wraps the header: once it has moved fully past -m_totalWidth, it jumps to x equal to
            // Screen.width and keeps its y and z.
            if (m_headerLabel.transform.localPosition.x < -m_totalWidth)
            {
                m_headerLabel.transform.localPosition = new Vector3(Screen.width, m_headerLabel.transform.localPosition.y, m_headerLabel.transform.localPosition.z);
            }
        }
        // Arrow state is refreshed every frame, independent of header scrolling.
        ShowScrollArrows();
    }
		
	/// <summary>
	/// Resets labels and header position, and clears m_preShowDone so ShowScrollArrows stays idle
	/// until PreShowRoutine completes. The standings button is hidden here.
	/// </summary>
	protected override void OnPreShow()
	{
        m_opponentLabel.gameObject.SetActive(true);
        m_vsLabel.gameObject.SetActive(true);
        m_standingsButton.SetActive(false);

        // In career mode the header uses the career team name. Otherwise it uses the
        // player-controlled team's info name.
        if (CareerManager.InCareer)
        {
            m_headerLabel.text = string.Format(LanguageManager.Instance.GetTextValue(m_squadFormatKey), CareerManager.PlayerTeamName);
        }
        else
        {
            m_headerLabel.text = string.Format(LanguageManager.Instance.GetTextValue(m_squadFormatKey), TeamManager.Instance.PlayerControlledTeam.Info.name);
        }

        m_opponentLabel.text = TeamManager.Instance.OpponentControlledTeam.TeamName;
        m_titleLabel.text = LanguageManager.Instance.GetTextValue(m_quickMatchKey);
        m_shouldScroll = false;
        m_headerLabel.transform.localPosition = new Vector3(m_originalScrollPosition, m_headerLabel.transform.localPosition.y, m_headerLabel.transform.localPosition.z);
        m_preShowDone = false;
        StartCoroutine(PreShowRoutine());
	}

    /// <summary>
    /// Arrows are hidden before the hide animation, and m_isHiding stops Update from turning them
    /// back on.
    /// </summary>
    protected override float OnPreHide()
    {
        m_isHiding = true;
        m_scrollUpArrow.gameObject.SetActive(false);
        m_scrollDownArrow.gameObject.SetActive(false);
        return base.OnPreHide();
    }

    protected override void OnHide()
    {
        m_isHiding = false;
    }

    /// <summary>
    /// Order matters: SetupPlayerRows starts the fill coroutine, and with hideUIFirst false that
    /// coroutine waits 0.2 s. This routine therefore loops at end of frame until the rows report
    /// ready, and only then shows formations and resets the scroll panel.
    /// </summary>
    private IEnumerator PreShowRoutine()
    {
        m_rowsHasSetup = false;
        SetupPlayerRows();
        SetupFormationSelect();

        while (!m_rowsHasSetup)
        {
            yield return new WaitForEndOfFrame();
        }

        ShowFormations();
        m_draggablePanel.ResetPosition();
        m_preShowDone = true;
    }

    private void SetupFormationSelect()
    {
        m_formationSelection.Setup(TeamManager.Instance.GetAvailableFormations(),TeamManager.Instance.PlayerControlledTeam);
    }

	/// <summary>
	/// Both teams get pitch indices from their own default formation, but only the
	/// player-controlled team is put into rows. The sprite kit depends on whether the player team
	/// is the home team.
	/// </summary>
	private void SetupPlayerRows()
	{
		Team team = TeamManager.Instance.PlayerControlledTeam;
		FormationDataHandler formation = TeamManager.Instance.FormationMappings.CreateHandler(team.Info.defaultFormation);
        UpdateTeamPlayers(team, formation);
        FullTeamData teamInfo = CareerTeamDataManager.GetFullTeamData(TeamManager.Instance.PlayerControlledTeam.Info.id);
        SpriteKit speicalSprite = TeamManager.Instance.GetSpriteKitData(teamInfo, TeamManager.Instance.HomeTeam == TeamManager.Instance.PlayerControlledTeam);
        FillPlayerRoster(team, formation, false, speicalSprite);

		team = TeamManager.Instance.OpponentControlledTeam;
		formation = TeamManager.Instance.FormationMappings.CreateHandler(team.Info.defaultFormation);
		UpdateTeamPlayers(team, formation);
    }

    /// <summary>
    /// For each player, the slot for the player's start position is tried first, then the
    /// formation's first free slot, and the player is benched only when both fail. A player placed
    /// in a free slot still keeps StartPosition as CurrentPosition.
    /// </summary>
    private void UpdateTeamPlayers(Team team, FormationDataHandler formationData)
    {
        foreach (PlayerData player in team.Info.Players)
        {
            int index = 0;

            if(formationData.FindPitchIndex(player.StartPosition, out index))
            {
                player.DynamicInfo.CurrentPosition = player.StartPosition;
                player.DynamicInfo.PitchIndex = (EPitchIndex)index;
            }
            else if(formationData.FindFirstFreePitchIndex(out index))
            {
                player.DynamicInfo.CurrentPosition = player.StartPosition;
                player.DynamicInfo.PitchIndex = (EPitchIndex)index;
            }
            else
            {
                player.DynamicInfo.CurrentPosition = EFormationPosition.Benched;
                player.DynamicInfo.PitchIndex = EPitchIndex.Benched;
            }
        }
    }

    /// <summary>
    /// Play is blocked when any row holds a non-benched player who is banned. Empty rows and
    /// benched players are ignored. The result enables the play button's scale effect and tints its
    /// sprite and label white or gray.
    /// </summary>
    private void UpdateOkToPlay()
    {
		m_okToPlay = true;

        foreach(UIFormationRow row in m_playerRows)
        {
            if(row.PlayerInfo != null && row.PlayerInfo.DynamicInfo.CurrentPosition != EFormationPosition.Benched)
            {
                if(row.PlayerInfo.DynamicInfo.IsBanned)
                {
					m_okToPlay = false;
                    break;
                }
            }
        }

		m_playButton.GetComponent<UIButtonScaleOnClick>().enabled = m_okToPlay;
		m_playButton.GetComponentInChildren<UISprite>().color = m_okToPlay ? Color.white : Color.gray;
		m_playButton.GetComponentInChildren<UILabel>().color = m_okToPlay ? Color.white : Color.gray;
    }
        
    private void FillPlayerRoster(Team team, FormationDataHandler formationData, bool hideUIFirst, SpriteKit spriteKit)
    {
        StartCoroutine(FillPlayerRosterRoutine(team, formationData, hideUIFirst, spriteKit));
    }

    /// <summary>
    /// A formation change (hideUIFirst true) hides the player list and pitch instantly and waits
    /// for both to report done. The first fill instead waits a fixed 0.2 s.
    /// </summary>
    private IEnumerator FillPlayerRosterRoutine(Team team, FormationDataHandler formationData, bool hideUIFirst, SpriteKit spriteKit)
    {
        // If UI elements haven't been hidden yet, then hide them
        if (hideUIFirst && (m_playersMenuComponent.IsVisible || m_pitchPositions.IsVisible))
        {
            // One decrement per HideInstant callback, so the loop below exits only after both
            // components have finished hiding.
            int count = 2;
            m_draggablePanel.ResetPosition();
            m_playersMenuComponent.HideInstant(delegate() { count--; });
            m_pitchPositions.HideInstant(delegate() { count--; });

            while (count > 0)
            {
                yield return new WaitForEndOfFrame();
            }
        }
        else
        {
            yield return new WaitForSeconds(0.2f);
        }

        FullTeamData teamInfo = team.Info;
        if (formationData == null)
        {
            Debug.LogError("Failed to get formation data for team: " + team.Info.name + " formation: " + m_selectedFormation);
            yield break;
        }

        m_pitchPositions.Setup(team);

        int index = 0;
        // Positive only when the team outnumbers the pool. For example, 28 players and 26 rows
        // give 2 new clones.
        int requiredPlayerRows = teamInfo.Players.Count - m_playerRows.Count;

        // TeamData decide how many players should be registered, which is the number of UIFormationRows there will be
        // Clone the first player row until we have enough players added
        if (requiredPlayerRows > 0)
        {
            for (int i = 0; i < requiredPlayerRows; ++i)
            {
                m_playerRows.Add(NGUITools.AddChild(m_playersMenuComponent.gameObject, m_playerFirstRow.gameObject).GetComponent<UIFormationRow>());
            }
        }

        // Setup with player data and dynamic info
        for (int i = 0; i < teamInfo.Players.Count; ++i)
        {
            // Rows are filled in pool order. SortPlayerRows then reorders them for display.
            UIFormationRow row = m_playerRows[index];
            row.Setup(teamInfo.Players[i], teamInfo);
            index++;
        }

        // Sort rows by pitch position
        SortPlayerRows();

        // During a formation change, the drag panel stays disabled until the player list has shown
        // again, then its position is reset.
        if (hideUIFirst)
        {
            m_draggablePanel.enabled = false;
            m_playersMenuComponent.ShowInstant(delegate()
            {
                m_draggablePanel.enabled = true;
                m_draggablePanel.ResetPosition();
            });
            m_pitchPositions.ShowInstant();
        }

        UpdateOkToPlay();

        // Releases the wait loop in PreShowRoutine.
        m_rowsHasSetup = true;
    }

    /// <summary>
    /// Works out how far the row list is scrolled (0 at the top, 1 at the bottom) from the scroll
    /// bounds and the clip region. It shows the up arrow unless the list is near the top and the
    /// down arrow unless it is near the bottom.
    /// </summary>
    private void ShowScrollArrows()
    {
        if (m_isHiding || !m_preShowDone)
        {
            return;
        }

        if (m_draggablePanel.shouldMoveVertically)
        {
            Vector2 scrollMin = m_draggablePanel.bounds.min;
            Vector2 scrollMax = m_draggablePanel.bounds.max;

            // Half height of the clip region
            Vector4 cr = m_playerRowPanel.finalClipRegion;
            float hh = cr.w * 0.5f;

            // Calculate the distance from the minimum boundary to the center of the clip region
            float overUpper = (cr.y - hh) - scrollMin.y;

            // Calculate the distance from the center of the clip region to the maximum boundary
            float overLower = scrollMax.y - hh - cr.y;

            // Calculate the total size of the scrollable region
            float sizeY = scrollMax.y - scrollMin.y;

            // Translate the size of the clip region into scroll view coordinates
            overUpper = Mathf.Clamp01(overUpper / sizeY);
            // Continuing the example, size 500 gives overUpper 0.6 and overLower 0. yAmount = 1 -
            // 0.6 / 0.6 = 0, which means the list is at the top: the up arrow is hidden and the
            // down arrow is shown.
            overLower = Mathf.Clamp01(overLower / sizeY);

            float absDiff = overUpper + overLower;
            // When both overhangs are about zero, the content fits the clip, and yAmount is forced
            // to 0 instead of dividing by zero.
            float yAmount = absDiff > 0.001f ? (1f - overUpper / absDiff) : 0f;

            // The 0.02 and 0.98 thresholds leave a 2% margin at each end before an arrow is
            // hidden.
            if (yAmount > 0.02)
            {
                if (!m_scrollUpArrow.activeSelf)
                {
                    m_scrollUpArrow.SetActive(true);
                }
            }
            else if (m_scrollUpArrow.activeSelf)
            {
                m_scrollUpArrow.SetActive(false);
            }

            if (yAmount < 0.98)
            {
                if (!m_scrollDownArrow.activeSelf)
                {
                    m_scrollDownArrow.SetActive(true);
                }
            }
            else if (m_scrollDownArrow.activeSelf)
            {
                m_scrollDownArrow.SetActive(false);
            }
        }
        else
        {
            if (m_scrollUpArrow.activeSelf)
            {
                m_scrollUpArrow.SetActive(false);
            }

            if (m_scrollDownArrow.activeSelf)
            {
                m_scrollDownArrow.SetActive(false);
            }

        }

    }

    private void StartBouncers()
    {
        foreach(UIPingPongTweener pp in m_swapScalers)
        {
            pp.StartBouncing();
        }
    }

    private void StopBouncers()
    {
        foreach(UIPingPongTweener pp in m_swapScalers)
        {
            pp.StopBouncing();
        }

    }

	/// <summary>
	/// Fully leaves swap mode: the button becomes inactive, the flag and swap source are cleared,
	/// and the pulsing stops.
	/// </summary>
	private void InactivateSwapButton()
	{
        m_uiSwapButton.SetInactive();
        m_swapButtonClicked = false;
        m_playerToSwap = null;
        StopBouncers();
	}

    /// <summary>
    /// Display order: rows with a player come before empty rows. The goalkeeper comes first, then
    /// outfield pitch indices in enum order, and benched players come last, ordered by
    /// BestPosition. Players sharing a pitch index are ordered by shirt number.
    /// </summary>
    private void SortPlayerRows()
    {
        m_playerRows.Sort((UIFormationRow row1, UIFormationRow row2) =>
        {
            if(row1.PlayerInfo == null && row2.PlayerInfo == null)
            {
                return 0;
            }
            else if(row1.PlayerInfo == null || row2.PlayerInfo == null)
            {
                return row1.PlayerInfo == null ? 1 : -1;
            }
            else
            {
                if(row1.PlayerInfo.DynamicInfo.PitchIndex == EPitchIndex.GoalKeeper)
                {
                    return -1;
                }
                else if(row2.PlayerInfo.DynamicInfo.PitchIndex == EPitchIndex.GoalKeeper)
                {
                    return 1;
                }

                if(row1.PlayerInfo.DynamicInfo.PitchIndex == row2.PlayerInfo.DynamicInfo.PitchIndex)
                {
                    return row1.PlayerInfo.shirtNumber.CompareTo(row2.PlayerInfo.shirtNumber);
                }
                else
                {
                    if(row1.PlayerInfo.DynamicInfo.PitchIndex == EPitchIndex.Benched
                        && row2.PlayerInfo.DynamicInfo.PitchIndex == EPitchIndex.Benched)
                    {
                        return row1.PlayerInfo.BestPosition.CompareTo(row2.PlayerInfo.BestPosition);
                    }
                    else if(row2.PlayerInfo.DynamicInfo.PitchIndex == EPitchIndex.Benched)
                    {
                        return -1;
                    }
                    else if(row1.PlayerInfo.DynamicInfo.PitchIndex == EPitchIndex.Benched)
                    {
                        return 1;
                    }
                    else
                    {
                        return row1.PlayerInfo.DynamicInfo.PitchIndex.CompareTo(row2.PlayerInfo.DynamicInfo.PitchIndex);
                    }
                }
            }
        });

        // All rows are assumed to be as tall as the first row. With height 40, offset 3 and start
        // y 12, rows land at y 12, -31, -74 and so on.
        Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(m_playerFirstRow.transform);
        Vector3 pos = m_startPosition;

        foreach(var row in m_playerRows)
        {
            row.transform.localPosition = pos;
            pos.y -= bounds.size.y + m_playerRowOffset;

            // Rows without a player are deactivated, leaving gaps only at the end because empty
            // rows sort last.
            NGUITools.SetActive(row.gameObject, row.PlayerInfo != null);
        }
    }

    /// <summary>
    /// Matches by reference to the PlayerData instance and returns null when no row holds that
    /// player.
    /// </summary>
    private UIFormationRow GetFormationRow(PlayerData info)
    {
        foreach (var row in m_playerRows)
        {
            if (row.PlayerInfo == info)
            {
                return row;
            }
        }
        return null;
    }

	private void OnPlayerRowClicked(UIFormationRow row)
	{
        OnSelectedPlayerInfo(row.PlayerInfo, row.TeamData);
	}

    /// <summary>
    /// In swap mode the click ends swap mode and logs both names, leaving the current selection as
    /// it is. Otherwise it selects the player, records them as the swap source and activates the
    /// swap button.
    /// </summary>
    private void OnSelectedPlayerInfo(PlayerData selectedPlayerInfo, FullTeamData teamData)
    {
        if (m_swapButtonClicked)
        {
            m_swapButtonClicked = false;
            StopBouncers();

            Debug.Log("Swap player:" + m_playerToSwap.GetFullName() + ", with: " + selectedPlayerInfo.GetFullName());
        }
        else
        {
            SelectPlayer(selectedPlayerInfo);

            m_playerToSwap = selectedPlayerInfo;
            m_uiSwapButton.SetActive();
        }
    }

    /// <summary>
    /// Each press toggles swap mode and starts or stops the pulsing to match.
    /// </summary>
    private void OnSwapButtonClicked(GameObject go)
    {
        if (m_swapButtonClicked)
        {
            StopBouncers();
            m_swapButtonClicked = false;
        }
        else
        {
            StartBouncers();
            m_swapButtonClicked = true;
        }
    }

    private void OnBackButtonClicked(GameObject go)
    {
        MenuHandler.Instance.GotoCareerMenu();
    }

	private void OnPlayerCardClicked(UIPlayerCard card)
	{
        OnSelectedPlayerInfo(card.PlayerData, card.TeamData);
	}
    
    /// <summary>
    /// Toggles between league table and formation picker. The button label always names the view
    /// not currently shown.
    /// </summary>
    private void OnStandingsClicked(GameObject go)
    {
        if (m_leagueTableComponent.IsVisible)
        {
            StartCoroutine(HideMenuComponents(m_formationSelection, delegate ()
            {
                if (!m_formationSelection.IsVisible)
                {
                    m_formationSelection.ShowInstant();
                }
                m_standingsButtonLabel.text = LanguageManager.Instance.GetTextValue(m_standingsButtonKey);
            }));
        }
        else
        {
            StartCoroutine(HideMenuComponents(m_leagueTableComponent, delegate()
            {
                if (!m_leagueTableComponent.IsVisible)
                {
                    m_leagueTableComponent.ShowInstant();
                }
                m_standingsButtonLabel.text = LanguageManager.Instance.GetTextValue(m_formationsKey);
            }));
        }
    }

    /// <summary>
    /// A request is dropped if either component is still animating. If the target is already
    /// visible, onDone runs at once. Otherwise both components and the player info are hidden, and
    /// onDone runs once animations finish, polled every 0.1 s.
    /// </summary>
    private IEnumerator HideMenuComponents(MenuComponent componentToShow, Action onDone)
    {
        if (IsMenuComponentsAnimating())
        {
            yield break;
        }

        if (componentToShow.IsVisible)
        {
            onDone();
            yield break;
        }

        if (m_leagueTableComponent.IsVisible)
        {
            m_leagueTableComponent.HideInstant();
        }

        if (m_formationSelection.IsVisible)
        {
            m_formationSelection.HideInstant();
        }

        m_uiPlayerInfo.Hide();

        while(IsMenuComponentsAnimating())
        {
            yield return new WaitForSeconds(0.1f);
        }

        onDone();
    }

    private bool IsMenuComponentsAnimating()
    {
        return m_leagueTableComponent.IsAnimating || m_formationSelection.IsAnimating;
    }

    /// <summary>
    /// Both rows are set up again and the list re-sorted. The target is then selected with force,
    /// so re-selecting the current player is not treated as a deselect toggle, and play readiness
    /// is rechecked.
    /// </summary>
    private void OnSwappedPlayers(PlayerData infoTarget, PlayerData infoDropped)
	{
        UIFormationRow row = GetFormationRow(infoTarget);
		row.Setup(infoTarget, row.TeamData);

        row = GetFormationRow(infoDropped);
		row.Setup(infoDropped, row.TeamData);

		SortPlayerRows();
        SelectPlayer(infoTarget, true);
		UpdateOkToPlay();
	}

	/// <summary>
	/// Rebuilds the player team's pitch assignment from the chosen formation. hideUIFirst is true,
	/// so the roster animates out and back in.
	/// </summary>
	private void OnFormationClicked(EFormationType formationType)
	{
		Team team = TeamManager.Instance.PlayerControlledTeam;
		m_selectedFormation = formationType;   
		FormationDataHandler formation = TeamManager.Instance.FormationMappings.CreateHandler(formationType);
        UpdateTeamPlayers(team, formation);
        FullTeamData teamInfo = CareerTeamDataManager.GetFullTeamData(TeamManager.Instance.PlayerControlledTeam.Info.id);
        SpriteKit speicalSprite = TeamManager.Instance.GetSpriteKitData(teamInfo, TeamManager.Instance.HomeTeam == TeamManager.Instance.PlayerControlledTeam);
        FillPlayerRoster(team, formation, true, speicalSprite);
	}
		
	/// <summary>
	/// Without force, clicking the selected player again clears the selection and returns to the
	/// formation picker. Otherwise it shows the player's info, moves the highlight to the player's
	/// row, and selects them on the pitch unless they are benched.
	/// </summary>
	private void SelectPlayer(PlayerData info, bool force = false)
	{
		if (!force && m_selectedPlayer == info)
        {
			m_pitchPositions.Deselect();
            NGUITools.SetActive(m_playerInfoSelection, false);
			m_selectedPlayer = null;
			InactivateSwapButton();
            ShowFormations();
        }
        else
        {
            if (m_standingsButton.activeSelf)
            {
                m_standingsButtonLabel.text = LanguageManager.Instance.GetTextValue(m_standingsButtonKey);
            }
            m_uiPlayerInfo.Show(info, CareerTeamDataManager.GetFullTeamData(info.teamId));
            UIFormationRow row = GetFormationRow(info);
            if (row != null)
            {
                m_playerInfoSelection.transform.localPosition = row.transform.localPosition;
                NGUITools.SetActive(m_playerInfoSelection, true);
            }
            else
            {
                Debug.LogError("Failed to get row for player update!");
            }


			if (info.DynamicInfo.CurrentPosition == EFormationPosition.Benched)
			{
				m_pitchPositions.Deselect();
			}
			else
			{
				m_pitchPositions.Select(info);
			}

			m_selectedPlayer = info;
        }
	}

	private void HidePlayerInfoSelection()
	{
		NGUITools.SetActive(m_playerInfoSelection, false);

		InactivateSwapButton();
    }

    /// <summary>
    /// Clears any player selection and swap mode, restores the standings label, and brings the
    /// formation picker up through HideMenuComponents.
    /// </summary>
    private void ShowFormations()
    {
        if (m_standingsButton.activeSelf)
        {
            m_standingsButtonLabel.text = LanguageManager.Instance.GetTextValue(m_standingsButtonKey);
        }

        NGUITools.SetActive(m_playerInfoSelection, false);
        m_pitchPositions.Deselect();
        InactivateSwapButton();
        StartCoroutine(HideMenuComponents(m_formationSelection, delegate()
        {
            m_formationSelection.ShowInstant();
        }));
    }

	/// <summary>
	/// Does nothing while m_okToPlay is false. Otherwise it raises the static callback, then
	/// prepares the team with the chosen formation and loads the game scene.
	/// </summary>
	private void GotoGame()
	{
		if (m_okToPlay)
		{
            if (OnPlayButtonClicked != null)
            {
                OnPlayButtonClicked();
            }
			TeamManager.Instance.PrepareForGame(m_selectedFormation);
			LoadingScene.LoadLevel(Scenes.GameSceneName);
		}
	}
}
