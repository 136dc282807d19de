/*
 * Shows the pre-match intro panel: a competition or friendly title, both team names, attendance,
 * each team's field players with numbers and kit and hair icons recolored per team and player, and
 * bench names. Awake gathers the player labels into two lists. Setup, called from MainGUI.Start,
 * fills them. Later, LateUpdate finds the name label with the smallest printed height and points
 * every label's LabelMatchSize at it, doing this once. The panel fades in on enable. A background
 * click destroys it at once, while FadeOutAndDisable fades it and destroys it after a wait; both
 * paths then unload unused assets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(UIPanel))]
public class IntroScreenMenu : UIClickableBackground
{
	#region Exposed editor parameters
	public UILabel m_titleLabel;
	public UILabel m_awayTeamLabel;
    public UILabel m_homeTeamLabel;
    /// <summary>
    /// Field player, number and sprite lists are indexed in parallel by the player's order in
    /// AllFieldPlayers. The name and number lists need at least as many entries as there are field
    /// players; the sprite lists may be shorter, and players beyond them get no icon.
    /// </summary>
    public List<UILabel> m_homeTeamFieldPlayerLabels;
	public List<UILabel> m_homeTeamNumberLabels;
    public List<UILabel> m_homeTeamBenchedPlayerLabels;
    public List<UITexture> m_homeTeamSprites;
    public List<UILabel> m_awayTeamFieldPlayerLabels;
	public List<UILabel> m_awayTeamNumberLabels;
    public List<UILabel> m_awayTeamBenchedPlayerLabels;
    public List<UITexture> m_awayTeamSprites;
    public UILabel m_attendanceLabel;
	
	public ArenaBuilder m_arenaBuilder;

	public float m_fadeInSpeed = 1f;
	/// <summary>
	/// Passed to the fade and also used as the seconds FadeOutRoutine waits before destroying the
	/// panel.
	/// </summary>
	public float m_fadeOutSpeed = 2f;

	public string m_todaysFriendlyKey = "Ingame.TodaysFriendly";

	public List<Texture2D> m_kitTextures;
	public Texture2D m_hairBaseTexture;
	#endregion
	
	#region Private members
	/// <summary>
	/// Set once a shared size has been applied, which stops all further LateUpdate work.
	/// </summary>
	private bool m_resizeDone = false;

	private UIPanel m_panel;

	// Used by the hack in LateUpdate()
	private List<UILabel> m_allLabels = new List<UILabel>( );
	/// <summary>
	/// Number labels are left out, so only name labels compete for the smallest size, though every
	/// label in m_allLabels is later matched to it.
	/// </summary>
	private List<UILabel> m_allSourceLabels = new List<UILabel>( );
	#endregion
	
	//--------------------------------------------------------------------------------------
	private void Awake()
	{
		m_panel = GetComponent<UIPanel>();

		// Register all labels and find the smallest in the same go
		// All label scales are to change (to better fit teams with long names) so a single
		// value is used to create a coherent feeling.

		// Ideally we should find out how wide text is and then resize,
		// setting each and every on independently, but that would be harder to process.
		// Now we just pick the smallest, and apply it in LateUpdate().
		m_allLabels.AddRange( m_homeTeamFieldPlayerLabels );
		m_allLabels.AddRange( m_homeTeamNumberLabels );
		m_allLabels.AddRange( m_homeTeamBenchedPlayerLabels );
		m_allLabels.AddRange( m_awayTeamFieldPlayerLabels );
		m_allLabels.AddRange( m_awayTeamNumberLabels );
		m_allLabels.AddRange( m_awayTeamBenchedPlayerLabels );

		m_allSourceLabels.AddRange( m_homeTeamFieldPlayerLabels );
		m_allSourceLabels.AddRange( m_homeTeamBenchedPlayerLabels );
		m_allSourceLabels.AddRange( m_awayTeamFieldPlayerLabels );
		m_allSourceLabels.AddRange( m_awayTeamBenchedPlayerLabels );
	}
	
	//--------------------------------------------------------------------------------------
	protected override void OnEnable()
	{
		base.OnEnable();
		// Runs on every enable, so reactivating through ShowOrHideIntroScreen(true) fades in again
		// from 0.
		PanelTools.Fade(m_panel, 0f, 1f, m_fadeInSpeed);
	}

	//--------------------------------------------------------------------------------------
	public void Setup()
	{
		Team homeTeam = TeamManager.Instance.HomeTeam;
		Team awayTeam = TeamManager.Instance.AwayTeam;

		// Title
		if (CareerManager.InCareer)
		{
			Competition activeCompetition = CareerManager.GetCurrentCompetition();
			Fixtures currentRound = CareerManager.GetCurrentRound();
			m_titleLabel.text = activeCompetition.GetRoundString(currentRound.weekNum, true).ToUpper();
		}
		else
		{
			m_titleLabel.text = LanguageManager.Instance.GetTextValue(m_todaysFriendlyKey);
		}

		m_homeTeamLabel.text = homeTeam.TeamName;
		m_awayTeamLabel.text = awayTeam.TeamName;

		// The shown attendance is ten times the arena's spectator count, e.g. 250 spectators shows
		// 2500.
		int converted = m_arenaBuilder.NumSpectators * 10;
		m_attendanceLabel.text = string.Format(LanguageManager.Instance.GetTextValue("Ingame.AttendanceFormat"), converted);

		// g is one running counter shared by all four loops. Each placed icon or label row takes
		// the current value and lowers it by 1, so every element gets a distinct local y. For
		// example, the first home player's icon sits at 0, its name and number at -1, and the next
		// icon at -2.
		int g = 0;

		int i = 0;
		
		Dictionary<ESpriteKitColorType, ColorDefinition> teamColors = new Dictionary<ESpriteKitColorType, ColorDefinition>();

		// The dictionary made above is replaced through the out parameter; this one is then reused
		// for every home player.
		Texture2D kitTexture = GetTextureAndColorBase(homeTeam.Info, true, out teamColors);

		foreach(Player player in homeTeam.AllFieldPlayers)
		{
			UILabel playerLabel = m_homeTeamFieldPlayerLabels[i];
			UILabel playerNrLabel = m_homeTeamNumberLabels[i];
			playerLabel.text = player.PlayerName;
			playerNrLabel.text = player.PlayerNr.ToString();

			playerLabel.gameObject.SetActive(true);
			playerNrLabel.gameObject.SetActive(true);

			if (i<m_homeTeamSprites.Count)
			{
				UITexture teamPlayerIcon = m_homeTeamSprites[i];
				// teamColors is shared across players; GenerateTexture overwrites only its Skin
				// entry, so the kit colors stay the team's.
				teamPlayerIcon.mainTexture = GenerateTexture(kitTexture, player.Info, ref teamColors);
				teamPlayerIcon.SetDimensions(30, 38);
				teamPlayerIcon.transform.localScale = new Vector3(0.85f, 0.85f);
				teamPlayerIcon.gameObject.SetActive(true);

				// GetComponentsInChildren includes the icon's own UITexture, so index 1 is the
				// first UITexture beneath it; inactive children count too.
				UITexture hairTexture = teamPlayerIcon.GetComponentsInChildren<UITexture>(true)[1];

				// The assignment sets the hair layer's enabled flag to whether the hair color is
				// not "bald", and the texture is built only when it is enabled.
				if ( (hairTexture.enabled = player.Info.hairColor != "bald") )
				{
					hairTexture.mainTexture = GenerateHairTexture(player.Info);
					hairTexture.SetDimensions(12, 12);
				}

				teamPlayerIcon.transform.localPosition = new Vector3( 0.0f, g--, 0.0f );
			}

			playerLabel.transform.localPosition = playerNrLabel.transform.localPosition = new Vector3( 0.0f, g--, 0.0f );
			
			i++;
		}

		i = 0;
		teamColors.Clear( );
		kitTexture = GetTextureAndColorBase( awayTeam.Info, false, out teamColors );
		foreach ( Player player in awayTeam.AllFieldPlayers )
		{
			UILabel playerLabel = m_awayTeamFieldPlayerLabels[i];
			UILabel playerNrLabel = m_awayTeamNumberLabels[i];
			playerLabel.text = player.Info.GetFullName( true, true );
			playerNrLabel.text = player.PlayerNr.ToString( );
			
			playerLabel.gameObject.SetActive( true );
			playerNrLabel.gameObject.SetActive( true );
			
			if ( i < m_awayTeamSprites.Count )
			{
				UITexture teamPlayerIcon = m_awayTeamSprites[i];
				teamPlayerIcon.mainTexture = GenerateTexture( kitTexture, player.Info, ref teamColors );
				teamPlayerIcon.SetDimensions( 30, 38 );
				teamPlayerIcon.transform.localScale = new Vector3( 0.85f, 0.85f );
				teamPlayerIcon.gameObject.SetActive( true );

				UITexture hairTexture = teamPlayerIcon.GetComponentsInChildren<UITexture>(true)[1];

				if ( (hairTexture.enabled = player.Info.hairColor != "bald") )
				{
					hairTexture.mainTexture = GenerateHairTexture(player.Info);
					hairTexture.SetDimensions(12, 12);
				}

				teamPlayerIcon.transform.localPosition = new Vector3( 0.0f, g--, 0.0f );
			}

			playerLabel.transform.localPosition = playerNrLabel.transform.localPosition = new Vector3( 0.0f, g--, 0.0f );
			
			i++;
		}
		
		i = 0;
		foreach ( UILabel bench in m_homeTeamBenchedPlayerLabels )
		{
			// Count >= i + 1 means benched player i exists. i advances only on filled labels, so
			// with 3 benched players and 5 labels the first 3 are filled and the last 2 are
			// hidden.
			if ( homeTeam.BenchedPlayers.Count >= i + 1 )
			{
				bench.gameObject.SetActive( true );
				bench.text = homeTeam.BenchedPlayers[i].Info.GetFullName( true, true );
				++i;
				bench.transform.localPosition = new Vector3( 0.0f, g--, 0.0f );
			}
			else
			{
				bench.gameObject.SetActive( false );
			}
		}
		
		i = 0;
		foreach ( UILabel bench in m_awayTeamBenchedPlayerLabels )
		{
			if ( awayTeam.BenchedPlayers.Count >= i + 1 )
			{
				bench.gameObject.SetActive( true );
				bench.text = awayTeam.BenchedPlayers[i].Info.GetFullName(true, true);
				++i;
				bench.transform.localPosition = new Vector3( 0.0f, g--, 0.0f );
			}
			else
			{
				bench.gameObject.SetActive( false );
			}
		}
	}
	
	Texture2D GetTextureAndColorBase(FullTeamData teamData, bool isHomeTeam, out Dictionary<ESpriteKitColorType, ColorDefinition> colors)
	{
		string kitName = isHomeTeam ? teamData.homeKit : teamData.awayKit;
		
		if (CareerManager.InCareer)
		{			
			// Career games are always played using the plain kit to cut
			// down on graphics work.
			if(teamData.id == CareerManager.PlayerTeamId)
			{
				// In career mode the player's own team always uses the kit whose name contains
				// "plain", in both home and away games.
				kitName = "plain";
			}
		}
		
		// Matching is a case-insensitive substring test on texture names, and the first match in
		// list order wins.
		Texture2D kitTexture = m_kitTextures.Find(k => k.name.ToLower().Contains(kitName.ToLower()));
		
		if (kitTexture == null)
		{
			// When no texture matches, both the returned texture and colors are null.
			Debug.LogError( "Failed to find kit texture for: " + kitName );
			colors = null;
			return null;
		}
		
		ColorSettings.Settings colorSettings = ColorSettings.Current;
		
		colors = new Dictionary<ESpriteKitColorType, ColorDefinition>();
		
		colors.Add(ESpriteKitColorType.Shirt, colorSettings.GetShirtColor(isHomeTeam?teamData.homeKitShirt:teamData.awayKitShirt));
		colors.Add(ESpriteKitColorType.ShirtAdditions, colorSettings.GetKitAdditionsColor(isHomeTeam?teamData.homeKitShirtAddition:teamData.awayKitShirtAddition));
		colors.Add(ESpriteKitColorType.Shorts, colorSettings.GetShortsColor(isHomeTeam?teamData.homeKitShorts:teamData.awayKitShorts));
		colors.Add(ESpriteKitColorType.Boots, colorSettings.GetShirtColor("black"));
		// Skin is only a placeholder here; GenerateTexture replaces it with each player's skin
		// color.
		colors.Add(ESpriteKitColorType.Skin, colorSettings.GetShirtColor("black"));
		
		return kitTexture;
	}
	
	Texture2D GenerateTexture(Texture2D kitTexture, PlayerData info, ref Dictionary<ESpriteKitColorType, ColorDefinition> colors)
	{
		ColorSettings.Settings colorSettings = ColorSettings.Current;
		// The Skin entry is written into the caller's dictionary, so after this call it holds the
		// last player's skin color.
		colors[ESpriteKitColorType.Skin] = colorSettings.GetSkinColor(info.skinColor);

		return PaletteColorizer.CreatePalette(kitTexture, colors);
	}

	Texture2D GenerateHairTexture(PlayerData info)
	{
		ColorSettings.Settings colorSettings = ColorSettings.Current;

		Dictionary<ESpriteKitColorType, ColorDefinition> colors = new Dictionary<ESpriteKitColorType, ColorDefinition>();
		// The hair palette holds only the Hair entry, colored from the player's hair color name.
		colors.Add(ESpriteKitColorType.Hair, colorSettings.GetHairColor(info.hairColor));
		
		return PaletteColorizer.CreatePalette(m_hairBaseTexture, colors);
	}

	//////////////////////////////////////////////////////////////////////////
	// Private
	//////////////////////////////////////////////////////////////////////////
	private void LateUpdate()
	{
		// Read-only access to the label list so we can run LateUpdate()
		// do the sanity checking, and finish off.
		// We want to avoid doing it every single frame for no reason at all
		if ( m_resizeDone || m_allSourceLabels.Count == 0 )	return ;

		// Ignore the first size check because currently updating before one onthing leaves a us with
		// another thing that's 1 pixel smaller which then looks odd.
		UILabel smallestLabelObj = m_allSourceLabels[ 0 ];
		// The first label is the starting candidate and is never marked as found. Only a later
		// label that is strictly smaller sets foundSmallest, so with heights 20, 18, 18 the second
		// label is chosen. With heights 18, 20, 20 nothing is applied, and the check runs again
		// next frame.
		float smallestLabelSize = smallestLabelObj.printedSize.y;
		bool foundSmallest = false;
		
		for ( int i = 1; i < m_allSourceLabels.Count; ++i )
		{
			var newbie = m_allSourceLabels[ i ];

			if ( newbie.printedSize.y < smallestLabelSize )
			{
				foundSmallest = true;
				smallestLabelObj = newbie;
				smallestLabelSize = smallestLabelObj.printedSize.y;
			}
		}

		if ( foundSmallest )
		{
			foreach ( UILabel label in m_allLabels )
			{
				// Can't resize against self, might break cos of literal weirdo cases.
				if ( smallestLabelObj != label )
				{
					// Every label other than the chosen one, number labels included, must carry a
					// LabelMatchSize component.
					label.GetComponent<LabelMatchSize>().m_matchLabel = smallestLabelObj;
				}
			}

			m_resizeDone = true;
		}
	}

	//--------------------------------------------------------------------------------------
	protected override void OnBackgroundClick(GameObject background)
	{
		// Stops a running fade-out routine so it cannot call FinalClose again after this immediate
		// close.
		StopAllCoroutines();
		FinalClose();
	}

	//--------------------------------------------------------------------------------------
	public void FadeOutAndDisable()
	{
		// An inactive panel is left untouched and is not destroyed.
		if (gameObject.activeSelf)
		{
			PanelTools.Fade(m_panel, 1f, 0f, m_fadeOutSpeed);
			StartCoroutine(FadeOutRoutine());
		}
	}

	//--------------------------------------------------------------------------------------
	IEnumerator FadeOutRoutine()
	{
		yield return new WaitForSeconds(m_fadeOutSpeed);
		FinalClose();
	}

	//--------------------------------------------------------------------------------------
	void FinalClose()
	{
		// The whole intro object is destroyed rather than hidden, so ShowOrHideIntroScreen cannot
		// show it again afterwards.
		Destroy(gameObject);

		Resources.UnloadUnusedAssets();
	}
}
