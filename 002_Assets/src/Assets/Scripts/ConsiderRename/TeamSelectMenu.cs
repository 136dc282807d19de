/*
 * Runs quick-match team selection, where clicks fill the player and the opponent slot in turn and
 * both teams then appear side by side. On enable, a coroutine waits for TeamManager's team list,
 * labels the buttons in order and sets m_setupDone. OnPreShow waits for that flag and clicks the
 * first two buttons, which preselects a default pairing. Button clicks come back through
 * SelectTeam, and m_isSelectingTeam blocks further clicks while the displays are being replaced.
 * OnDisable clears the selection fields so the next opening starts empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TeamSelectMenu : Menu 
{
    public TeamDisplay m_teamDisplayLeft;
    public TeamDisplay m_teamDisplayRight;
    public MenuComponent m_versusComponent;    
    public SelectTeamButton[] m_selectTeamButtons;

    // key values
    public string m_selectTeamFriendlyKey = "MenuTeamSelect.SelectTeamFriendly";
    public string m_quickMatchKey = "MenuFormation.QuickMatch";

    public string m_cupTitleKey = "MenuTeamSelect.CupTitle";
    public string m_selectTeamCupKey = "MenuTeamSelect.SelectTeamCup";

    /// <summary>
    /// Stays null until TeamManager supplies the list; it is kept across disables, so a later
    /// enable finds it at once.
    /// </summary>
    private List<TeamData> m_teamInfos;
    private TeamData m_selectedTeam;
    private TeamData m_opponentTeam;
	public Color m_selectStartColor = Color.grey;
    public Color m_playerTeamColor = Color.green;
    public Color m_opponenTeamColor = Color.red;
    /// <summary>
    /// True when the last accepted click filled the player slot, which means the next click fills
    /// the opponent slot.
    /// </summary>
    private bool m_playerTeamLast = false;
    private SelectTeamButton m_playerTeamButton;
    private SelectTeamButton m_opponentTeamButton;
    private bool m_isSelectingTeam = false;

    public UILabel m_topHeaderLabel;
    public UILabel m_subHeaderLabel;
    private bool m_setupDone = false;

	private void OnEnable()
	{
		StartCoroutine( StartRoutine() );
	}
	
	private IEnumerator StartRoutine()
	{
		// Polls once per frame until TeamManager returns a non-null list.
		while( null == m_teamInfos ) 
		{
			m_teamInfos = TeamManager.Instance.TeamInfos;
			yield return null;
		}

        for (int i = 0; i < m_teamInfos.Count; ++i )
		{
            // If there are more teams than buttons, the extra teams get no button, and
            // Debug.Assert reports the mismatch.
            if( i >= m_selectTeamButtons.Length )
            {
                Debug.Assert( i < m_selectTeamButtons.Length );
                break;
            }

            // Every button is labelled unlocked with the neutral colour; buttons beyond the team
            // count keep their earlier state.
            m_selectTeamButtons[i].Setup( this, m_teamInfos[ i ].name, m_selectStartColor, false );
		}

        m_setupDone = true;
    }

    private void OnDisable()
    {
        m_selectedTeam = null;
        m_opponentTeam = null;
        m_isSelectingTeam = false;
        m_playerTeamLast = false;
        m_playerTeamButton = null;
        m_opponentTeamButton = null;
    }

    [ThisMethodNeedsFixing]
    protected override void OnPreShow()
    {
        TutorialGameManager.Instance.CloseTutorial();
        m_topHeaderLabel.text = LanguageManager.Instance.GetTextValue( m_quickMatchKey );
        m_subHeaderLabel.text = LanguageManager.Instance.GetTextValue( m_selectTeamFriendlyKey );

        TeamManager.Instance.m_useStadiumOverrides = true;

		// The coroutine needs at least two buttons, because it clicks indexes 0 and 1.
		StartCoroutine( SetInitialClicks() );
    }

	[ThisMethodNeedsFixing]
	IEnumerator SetInitialClicks()
	{
		while( false == m_setupDone )
		{
			yield return null;
		}

		// OnDisable resets m_playerTeamLast to false, so the first click fills the player slot,
		// and the flag flip makes the second click fill the opponent slot.
		m_selectTeamButtons[ 0 ].OnClick();
		m_selectTeamButtons[ 1 ].OnClick();
	}

	void GotoNextMenu()
	{
		// Both teams must be non-null here, since GetFullTeamData is called on each.
		TeamManager.Instance.Setup( m_selectedTeam.GetFullTeamData(), m_opponentTeam.GetFullTeamData(), true );

		MenuHandler.Instance.GotoFormationMenu();
	}

    // return true if it passes through
    bool SelectClickedButton( bool isPlayer, SelectTeamButton sender, ref SelectTeamButton normalButton, ref SelectTeamButton oppositeButton )
    {
        // normalButton aliases the slot field this click fills, and oppositeButton aliases the
        // other slot. Because they are ref parameters, SwitchTeams exchanging the fields also
        // changes what they refer to.
        if (normalButton != null)
        {
            // Clicking the button that already holds the slot about to be refilled swaps the two
            // teams. Returning false then keeps SelectTeam from storing a team or flipping
            // m_playerTeamLast.
            if ( normalButton.IsSelected && normalButton.IsPlayer == isPlayer && normalButton == sender )
            {
                    SwitchTeams();
                    StartShowTeamSequence();
                    return false;
            }

            // Otherwise the slot's current holder gives it up. Example: A is the player, B the
            // opponent, the player slot is next, and B is clicked. The swap makes B the player and
            // A the opponent, and normalButton now aliases the swapped field and so refers to B. B
            // is deselected here and reselected below, which leaves B as player. Clicking a third
            // button C instead just deselects A.
            if ( normalButton.IsSelected && normalButton.IsPlayer == isPlayer )
            {
                if (normalButton == sender || oppositeButton == sender)
                {
                    SwitchTeams();
                }

                DeselectButton( normalButton );

                if (!isPlayer)
                {
                    m_opponentTeam = null;
                }
                else
                {
                    m_selectedTeam = null;
                }
            }
        }

        // The sender takes the slot and the field behind normalButton now points to it;
        // SelectTeam(string) stores the matching TeamData afterwards.
        SelectButton(isPlayer, sender);
        normalButton = sender;
        return true;
    }

    void SelectButton( bool isPlayer, SelectTeamButton button )
    {
        button.Select( isPlayer );
        button.FadeToColor( isPlayer ? m_playerTeamColor : m_opponenTeamColor );
    }

    void DeselectButton( SelectTeamButton button )
    {
        button.Deselect();
        button.FadeToColor( m_selectStartColor );
    }

    /// <summary>
    /// Recolours the player button with the opponent colour and the opponent button with the player
    /// colour, trades the two TeamData fields through temp, then exchanges the button fields. Each
    /// half runs only when that slot has a button.
    /// </summary>
    void SwitchTeams()
    {
        TeamData temp = m_selectedTeam;
        if (m_playerTeamButton != null)
        {
            SelectButton(false, m_playerTeamButton);
            m_selectedTeam = m_opponentTeam;
        }

        if (m_opponentTeamButton != null)
        {
            SelectButton(true, m_opponentTeamButton);
            m_opponentTeam = temp;
        }

        SelectTeamButton tempButton = m_playerTeamButton;
        m_playerTeamButton = m_opponentTeamButton;
        m_opponentTeamButton = tempButton;

    }

    /// <summary>
    /// Entry point for button clicks. name is the button's label text and must equal a
    /// TeamData.name for a team to be stored. Clicks are ignored while the displays are being
    /// replaced.
    /// </summary>
    public void SelectTeam( string name, SelectTeamButton sender )
    {
        if ( m_isSelectingTeam )
        {
            return;
        }

        if( m_playerTeamLast )
        {
            if( false == SelectClickedButton( false, sender, ref m_opponentTeamButton, ref m_playerTeamButton ) )
            {
                return;
            }
        }
        else
        {
            if( false == SelectClickedButton( true, sender, ref m_playerTeamButton, ref m_opponentTeamButton ) )
            {
                return;
            }
        }

        SelectTeam( name );
        // The flag flips only after an accepted click, so accepted clicks alternate between the
        // player and the opponent slot.
        m_playerTeamLast = !m_playerTeamLast;
    }

    void SelectTeam( string name )
    {
        // Linear search by name in which the first match wins; if nothing matches, no team is
        // stored for this click.
        foreach (TeamData data in m_teamInfos)
        {
            if (data.name == name)
            {
                // The flag has not flipped yet, so it still names the slot this click fills.
                if (m_playerTeamLast)
                {
                    m_opponentTeam = data;
                }
                else
                {
                    m_selectedTeam = data;
                }

                break;
            }
        }

        StartShowTeamSequence();
    }

    void StartShowTeamSequence()
    {
        // Locks input first. The lock is released at once below if a slot is still empty, and
        // otherwise only after the new pair has been shown.
        m_isSelectingTeam = true;
        if (m_opponentTeam != null && m_selectedTeam != null)
        {
            // If a pair is already visible, the versus component and the right panel are hidden at
            // once, and the left panel's hide callback shows the new pair.
            if (m_teamDisplayLeft.MenuComponent.IsVisible)
            {
                // hide right now
                m_versusComponent.HideInstant();
                m_teamDisplayRight.Hide();

                m_teamDisplayLeft.Hide(() =>
                {
                    ShowTeamDisplays();
                });
            }
            else
            {
                ShowTeamDisplays();
            }
        }
        else
        {
            m_isSelectingTeam = false;
        }
    }

    void ShowTeamDisplays()
    {
        m_versusComponent.ShowInstant();
        m_teamDisplayRight.Show(m_opponentTeam, null);
        m_teamDisplayLeft.Show(m_selectedTeam, () =>
        {
            // This callback is the only place that unlocks input after a full pair is shown, so
            // clicks stay blocked until the left display reports it is done.
            m_isSelectingTeam = false;
        });
    }
}
