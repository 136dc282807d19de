/*
 * Builds and drives a two-column substitution panel, with one column of buttons for players on the
 * pitch and one for the bench. Initialize runs once per team and creates one blank button per
 * player, one per frame. Activate then fills those buttons in sorted order over further frames
 * before revealing the panel. Clicks register one field player and one benched player with
 * SubstitutionManager and move a selection border onto each. OnSwapClick raises
 * EventSubstitutionWasRequested and blocks further clicks until SubstitutionWasMade clears the
 * pending flag and refreshes the lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SubstitutionUI : MonoBehaviour
{
    public GameObject			m_substitutionButtonPrefab;
    /// <summary>
    /// Scaled in place by m_screenMultiplier in Initialize; with the multiplier fixed at 1 the
    /// value stays as set in the inspector.
    /// </summary>
    public float				m_rowSpacing						= 5;
    public GameObject			m_fieldButtonsParent;
    public GameObject			m_benchedButtonsParent;
    public GameObject			m_fieldListObject;
    public GameObject			m_benchedListObject;
    public GameObject			m_header;
    public bool					m_sendAwaySubstitutionEvent;
	public UISprite				m_benchedSelectionBorder;
	public UISprite				m_playerSelectionBorder;
	public GameObject			m_swapButton;
    public UIAnchor.Side		m_defaultAnchor						= UIAnchor.Side.Top;
	public float				m_anchorOffset						= 0.15f;
	
	public GameObject m_backButton;
	public GameObject m_background;
	
	/// <summary>
	/// Button i shows player i of the sorted team list. The team list must not hold more players
	/// than the buttons created in Initialize, because SetupButtons and UpdateButtons index these
	/// lists directly.
	/// </summary>
	public List<SubstitutionButton> m_fieldPlayers;
	public List<SubstitutionButton> m_benchedPlayers;

	/// <summary>
	/// Raised by OnSwapClick once SubstitutionManager reports a substitution is ready; the listener
	/// performs the swap and then calls SubstitutionWasMade.
	/// </summary>
	public Action EventSubstitutionWasRequested;
	
	private float					m_screenMultiplier = 1;
	
	private UIFormationSwapButton	m_uiSwapButton;
	
	private UIPingPongTweener		m_benchedSelectionTweener;
	private UIPingPongTweener		m_playerSelectionTweener;
	
	/// <summary>
	/// Slot 0 holds the last clicked benched button and slot 1 the last clicked field button.
	/// </summary>
	private SubstitutionButton[]	m_subsButtons = new SubstitutionButton[2]; 
	private float					m_rowHeight;
	private Team					m_team;
	
	/// <summary>
	/// True from a swap request until SubstitutionWasMade; while set, OnButtonClick ignores clicks
	/// and OnSwapClick does nothing.
	/// </summary>
	private bool					m_pendingSubstitution;

	#region Lifecycle
	public void Initialize(Team team)
	{
		// A set team means the buttons already exist, so repeat calls return without creating
		// duplicates.
		if (m_team != null)
			return;
			
		m_screenMultiplier = 1;
		m_team = team;
		gameObject.SetActive(true);
		// This runs before m_uiSwapButton is fetched below, which is why HideAllObjects
		// null-checks it on the first call.
		HideAllObjects();
		
		// Determine height for our rows.
		m_rowHeight = m_substitutionButtonPrefab.GetComponent<BoxCollider>().size.y * m_screenMultiplier;
		m_rowSpacing *= m_screenMultiplier;
		// Both coroutines run side by side and add one button per frame each, so the full set of
		// buttons exists only some frames later.
		StartCoroutine(CreateButtons(m_benchedPlayers, team.BenchedPlayers.Count, m_benchedButtonsParent));
		StartCoroutine(CreateButtons(m_fieldPlayers, team.AllFieldPlayers.Count, m_fieldButtonsParent));
		m_benchedSelectionTweener = m_benchedSelectionBorder.GetComponent<UIPingPongTweener>();
		m_playerSelectionTweener = m_playerSelectionBorder.GetComponent<UIPingPongTweener>();
		m_uiSwapButton = m_swapButton.GetComponent<UIFormationSwapButton>();
	}
	
	public void Activate()
	{
		gameObject.SetActive(true);
		HideAllObjects();
		StartCoroutine(SetupRoutine(m_team));
	}
	
	public void Deactivate()
	{
		gameObject.SetActive(false);
	}
	
	private IEnumerator SetupRoutine(Team team)
	{
		// Waiting on each nested coroutine fills the field list, then the bench list, and only
		// then shows the panel.
		yield return StartCoroutine(SetupButtons(m_fieldPlayers, team.AllFieldPlayers, false));
		yield return StartCoroutine(SetupButtons(m_benchedPlayers, team.BenchedPlayers, true));
		// Must be done last because engine has some strang behavior with how it turns labels on and off, and keeps the final value in the event they don't all get turned off.
		ShowObjects();
		UpdateAllEnergyBars();
		// Don't put any code outside this function because it will not be accurately timed.
	}

    private IEnumerator DestroyRoutine()
    {
		yield return StartCoroutine(DestroyList(m_fieldPlayers));
		yield return StartCoroutine(DestroyList(m_benchedPlayers));
		m_team = null;	// Set this so we know it's uninitialized.
        gameObject.SetActive(false);
    }
	
	private IEnumerator CreateButtons(List<SubstitutionButton> playerButtons, int playersCount, GameObject buttonParent)
	{
		if (playerButtons == null)
            playerButtons = new List<SubstitutionButton> ();

		for (int i = 0; i < playersCount; ++i) 
		{
            SubstitutionButton subButton = NGUITools.AddChild (buttonParent, m_substitutionButtonPrefab).GetComponent<SubstitutionButton>();
			// The button stays blank, with no player and no click callback, until SetupButtons
			// assigns both.
			subButton.Setup(null, null);
			Vector3 pos = m_substitutionButtonPrefab.transform.localPosition;
			// Each row moves down from the prefab's own position; with 45 units per row, button 2
			// sits 90 units below it.
			pos.y -= (m_rowHeight + m_rowSpacing) * i;
			subButton.transform.localPosition = pos;
            playerButtons.Add(subButton);
			yield return null;
		}
	}

	private IEnumerator SetupButtons(List<SubstitutionButton> playerButtons, List<Player> players, bool reverse = false)
	{
		// Sorts the passed list in place. The bench is then reversed, so it runs in the opposite
		// order to the field list.
		players.Sort((Player x, Player y) => {
			return FormationPositionHelper.PlayerSort(x.Info, y.Info);
		});
		if (reverse)
			players.Reverse();
        for (int i = 0; i < players.Count; ++i)
        {
            // All children were created in the Initialize method so we only need to show this guy and update the label and UID.
			playerButtons[i].gameObject.SetActive(true);
			// Only here is OnButtonClick wired in; UpdateButtons later calls the one-argument
			// Setup.
			playerButtons[i].Setup(players[i], OnButtonClick);
			yield return null;
        }
	}

    IEnumerator DestroyList(List<SubstitutionButton> buttonList)
    {
		foreach (SubstitutionButton button in buttonList)
		{
			Destroy(button.gameObject);
			yield return null;
		}
		// The list is cleared only after every button object has been queued for destruction.
		buttonList.Clear();
    }
	#endregion
	
	public void UpdateAllEnergyBars()
	{
		foreach (SubstitutionButton player in m_fieldPlayers)
		{
            player.UpdateEnergyBar();
		}
		foreach (SubstitutionButton player in m_benchedPlayers)
		{
            player.UpdateEnergyBar();
		}
	}
	
	public void UpdateLists()
	{
		if (gameObject.activeSelf)
		{
			// Rebinds buttons in each list's current order without sorting, so a swapped pair
			// trades places in the rows.
			UpdateButtons(m_fieldPlayers, m_team.AllFieldPlayers);
			UpdateButtons(m_benchedPlayers, m_team.BenchedPlayers);
			// Hiding both borders clears the selection; ShouldSelectorsBounce then sees them
			// hidden, so the bounce is stopped.
			m_benchedSelectionBorder.gameObject.SetActive(false);
			m_playerSelectionBorder.gameObject.SetActive(false);
			BounceSelectors(ShouldSelectorsBounce());
		}
	}
	
	private void UpdateButtons(List<SubstitutionButton> buttons, List<Player> players)
	{
		// Buttons at or beyond players.Count are left in whatever state they already had.
		for (int i = 0; i < players.Count; ++i)
		{
			buttons[i].gameObject.SetActive(true);
			buttons[i].Setup(players[i]);
		}
	}
	
	public void ResetSwapButton()
	{
		m_uiSwapButton.SetInactive();
		m_swapButton.SetActive(true);
	}
	
	private void ShowObjects()
	{
		m_fieldListObject.SetActive(true);
		m_benchedListObject.SetActive(true);
		m_header.SetActive(true);
		m_swapButton.SetActive(true);
		m_uiSwapButton.SetInactive();
		if (m_backButton != null)
			m_backButton.SetActive(true);
		if (m_background != null)
			m_background.SetActive(true);
	}
	
	private void HideAllObjects()
    {
		m_fieldListObject.SetActive(false);
		m_benchedListObject.SetActive(false);
		m_header.SetActive(false);
		m_swapButton.SetActive(false);
		// m_uiSwapButton is still null during the first Initialize.
		if (m_uiSwapButton != null)
			m_uiSwapButton.SetInactive();
		m_benchedSelectionBorder.gameObject.SetActive(false);
		m_playerSelectionBorder.gameObject.SetActive(false);
		if (m_backButton != null)
			m_backButton.SetActive(false);
		if (m_background != null)
			m_background.SetActive(false);
		BounceSelectors(false);
    }
	
	private void ShowOnlySelectedPlayer(List<SubstitutionButton> buttonList, SubstitutionButton player)
	{
		for (int i = 0; i < buttonList.Count; ++i)
		{
			buttonList[i].gameObject.SetActive(buttonList[i] == player);
		}
	}
	
	private void ShowAllPlayers(List<SubstitutionButton> buttonList)
	{
		for (int i = 0; i < buttonList.Count; ++i)
		{
			buttonList[i].gameObject.SetActive(true);
		}
	}
	
    private void FadeAllValidPlayers(bool fade)
	{
        foreach (SubstitutionButton player in m_fieldPlayers)
        {
            player.FadeRow(fade);
        }
        
	}
	
	private bool ShouldSelectorsBounce()
	{
		// True only when both a field player and a benched player are selected.
		return m_playerSelectionBorder.gameObject.activeSelf && m_benchedSelectionBorder.gameObject.activeSelf;
	}
	
	private void BounceSelectors(bool bounce)
	{
		// The tweeners are assigned at the end of Initialize, so earlier calls, such as from
		// HideAllObjects, do nothing.
		if (m_benchedSelectionTweener == null)
			return;
		
		if (m_playerSelectionTweener == null)
			return;
			
		if (bounce)
		{
			// Restarting mid-bounce would capture the enlarged current scale as the resting scale,
			// so a running bounce is left alone.
			if (!m_benchedSelectionTweener.IsBouncing) 
				m_benchedSelectionTweener.StartBouncing();
			if (!m_playerSelectionTweener.IsBouncing) 
				m_playerSelectionTweener.StartBouncing();
		}
		else
		{
			m_benchedSelectionTweener.StopBouncing();
			m_playerSelectionTweener.StopBouncing();
		}
	}
	
	public void SubstitutionWasMade()
	{
		m_swapButton.SetActive(true);
		m_uiSwapButton.SetInactive();
		m_pendingSubstitution = false;
		UpdateLists();
	}
	
	public void OnSwapClick()
	{
		// The argument is true when the player controls the home team.
		if (!SubstitutionManager.TeamHasSubstitutionLeft(TeamManager.Instance.PlayerControlledTeam == TeamManager.Instance.HomeTeam))
			return;
		
		if (!m_pendingSubstitution && SubstitutionManager.CheckForSubstitutionReady() == true)
		{
			m_pendingSubstitution = true;
			// The swap button gives way to the bouncing selection borders, and the selected field
			// row is faded.
			m_swapButton.SetActive(false);
			m_uiSwapButton.StopBounce();
			BounceSelectors(true);
			m_subsButtons[1].FadeRow(true);
			
			if (EventSubstitutionWasRequested != null)
				EventSubstitutionWasRequested();
		}
	}
	
	private void OnButtonClick(SubstitutionButton clickedPlayer)
	{
		if (m_pendingSubstitution)
			return;
		
		if (!SubstitutionManager.TeamHasSubstitutionLeft(TeamManager.Instance.PlayerControlledTeam == TeamManager.Instance.HomeTeam))
			return;
		
		// The pitch index decides which selection slot and border the click updates.
		if (clickedPlayer.Player.PitchIndex == EPitchIndex.Benched)
		{
			SubstitutionManager.RegisterBenchedPlayer(clickedPlayer.Player);
			m_benchedSelectionBorder.transform.localPosition = clickedPlayer.transform.localPosition;
			m_benchedSelectionBorder.gameObject.SetActive(true);
			m_subsButtons[0] = clickedPlayer;
            
        }
		else
		{
			SubstitutionManager.RegisterFieldPlayer(clickedPlayer.Player);
			m_playerSelectionBorder.transform.localPosition = clickedPlayer.transform.localPosition;
			m_playerSelectionBorder.gameObject.SetActive(true);
			m_subsButtons[1] = clickedPlayer;
		}
		
		// The IsActive check starts the bounce once rather than restarting it on every later
		// click.
		if (SubstitutionManager.HasSelectedBothPlayers && !m_uiSwapButton.IsActive)
		{
			m_uiSwapButton.StartBounce();
			m_uiSwapButton.SetActive();
		}
	}
}
