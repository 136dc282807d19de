/*
 * Drives the in-match tactics overlay, which toggles between a formation page and a substitutions
 * page. Enabling it sets the static IsActive flag, sets up the pitch cards, formation list and
 * energy recovery, subscribes to the energy, formation and substitution-ready events, and starts a
 * substitution session. Disabling it undoes each subscription, ends the session and destroys the
 * object. A chosen formation is previewed on the pitch at once but committed to the team only in
 * Hide. The substitutions panel is created on the first visit to that page, and a swap runs only
 * once OnSubsReady has supplied a player.
 */
using UnityEngine;

public class TacticsScreenMenu : MonoBehaviour
{
	#region Managment

	/// <summary>
	/// Static, so other code can check whether the overlay is open without a reference to it.
	/// </summary>
	public static bool IsActive = false;
	
	public UIPitchPositions				m_pitchPositions;
	public FormationSelection			m_formationSelect;
	public UIEnergyRecovery 			m_energyRecovery;
	public GameObject					m_tacticsButton;
	public GameObject					m_tacticsPage;
	public GameObject					m_subsPage;
	public GameObject					m_swapButton;

	public SubstitutionUI				m_subsUI;

    private bool						m_hasInitializedSubs;
    /// <summary>
    /// NumTypes means no formation has been picked; Hide commits only a real choice.
    /// </summary>
    private EFormationType				m_selectedFormation	= EFormationType.NumTypes;
    private Player						m_subsPlayer;
    
	void OnEnable()
	{
		IsActive = true;
        // Reset on every enable so a choice from an earlier opening is not committed again.
        m_selectedFormation = EFormationType.NumTypes;

        Team team = TeamManager.Instance.PlayerControlledTeam;
        
		m_pitchPositions.Setup(team, false);
        m_formationSelect.Setup(TeamManager.Instance.GetAvailableFormations(), team, false);
		m_energyRecovery.Setup();
		UIEnergyRecovery.OnEnergyBoost += OnEnergyChange;
        FormationSelection.EventOnFormationTypeSelected += OnFormationChange;
		SubstitutionManager.EventSubstitutionReady += OnSubsReady;

		m_subsPage.SetActive(false);
		m_tacticsButton.SetActive(true);
		// Opens the session that SubstitutionManager.SubstitutionDone closes in OnDisable.
		SubstitutionManager.StartSubstitution(true);
		if (!SubstitutionManager.TeamHasSubstitutionLeft(team == TeamManager.Instance.HomeTeam))
			m_swapButton.SetActive(false);
		m_subsUI.EventSubstitutionWasRequested += OnSwapClicked;
    }

	void OnDisable()
	{
		IsActive = false;
		UIEnergyRecovery.OnEnergyBoost -= OnEnergyChange;
		FormationSelection.EventOnFormationTypeSelected -= OnFormationChange;
		SubstitutionManager.EventSubstitutionReady -= OnSubsReady;
		SubstitutionManager.SubstitutionDone();
		m_subsUI.EventSubstitutionWasRequested -= OnSwapClicked;
		// Any deactivation, including Hide, destroys the overlay, so each opening uses a fresh
		// instance.
		Destroy(gameObject);
    }
	
	public void OnTacticsButtonPressed ()
	{
		if(gameObject.activeSelf)
        {
            Hide();
        }else{
            Show();
        }
    }
	
	public void OnTogglePage()
	{
		// Swaps the pages; if the tactics page was visible, the subs page becomes visible and the
		// tactics page hides, and the reverse.
		m_subsPage.SetActive(m_tacticsPage.activeSelf);
		m_tacticsPage.SetActive(!m_tacticsPage.activeSelf);
		// The substitution panel is initialized and activated once per overlay; later toggles
		// reuse it.
		if (m_subsPage.activeSelf && !m_hasInitializedSubs)
		{
			m_subsUI.Initialize(TeamManager.Instance.PlayerControlledTeam);
			m_subsUI.Activate();
			m_hasInitializedSubs = true;
		}
		m_subsUI.ResetSwapButton();
	}

    #endregion

    void Show()
    {
        gameObject.SetActive(true);
        m_tacticsButton.SetActive(false);
	}

	void Hide()
	{
        if(m_selectedFormation != EFormationType.NumTypes)
        {
            //Update the formation
            TeamManager.Instance.UpdatePlayerTeamFormation(m_selectedFormation);
        }
        

        gameObject.SetActive(false);
	}

    void OnFormationChange(EFormationType formationType)
    {
        m_selectedFormation = formationType;
        Team team = TeamManager.Instance.PlayerControlledTeam;

		// Update the Paper Dolls to the new formation.
		FormationDataHandler formationData = TeamManager.Instance.FormationMappings.CreateHandler(formationType);
		formationData.UpdateTeamPositions(team);
		
		m_pitchPositions.Setup(team, false);
    }
    
    void OnEnergyChange()
    {
		m_pitchPositions.UpdateEnergyOnCards(true);
    }
    
    void OnSubsReady(Player player)
    {
        m_subsPlayer = player;
    }
    
	void OnSwapClicked()
	{
	    // Both the manager's readiness check and a player received through OnSubsReady are
	    // required.
	    if (SubstitutionManager.CheckForSubstitutionReady() == true && m_subsPlayer != null)
		{
			SubstitutionManager.DoSubstitution(m_subsPlayer);
			m_subsUI.SubstitutionWasMade();
			// Hides the swap button once the player's team has no substitutions left.
			if (!SubstitutionManager.TeamHasSubstitutionLeft(TeamManager.Instance.PlayerControlledTeam == TeamManager.Instance.HomeTeam))
				m_swapButton.SetActive(false);
		}
	}
}
