/*
 * Drives the new-career setup screen, which collects a player name, team name, home country, home
 * and away shirt colours and a starting division. OnEnable and OnDisable pair each subscription to
 * the country arrows, the static avatar event and both colour spinners, so no handler stays
 * attached after the component is disabled. OnPreShow fills in the defaults: the first country
 * from the database, two different random shirt colours, and a player name that matches the
 * avatar's gender. The public properties return the current choices, mostly read straight from the
 * labels and pickers rather than from stored copies.
 */
using UnityEngine;
using System.Collections.Generic;


public class UINewCareerSettings : MenuComponent 
{
	public UILabel m_playerNameLabel;
	public UILabel m_teamNameLabel;
	public UILabel m_countryNameLabel;	
	public string m_teamName = "MyTeam";
	public string m_countryName = "England";
	
	public UIInput m_playerNameInput;
	public UIInput m_teamNameInput;
	
	public UIAvatarSelector m_avatarSelector;

	/// <summary>
	/// Set only through SelectedCountry, so the country label is updated whenever the value
	/// changes.
	/// </summary>
	private CountryData m_selectedCountry;
	
	//Shirt Colors
	public GameObject m_leagueLeftButton;
	public GameObject m_leagueRightButton;
	public UIColorSelectSpin m_homeColorPicker;
	public UIColorSelectSpin m_awayColorPicker;
	public DevDivisionSelectSpin m_divisionStartSelect;
	
	/// <summary>
	/// Filled in OnPreShow; m_selectedCountryIndex indexes into it and wraps at both ends.
	/// </summary>
	private List<CountryData> m_allCountries;
	private int m_selectedCountryIndex;
	/// <summary>
	/// Updated one field at a time by OnColorChoiceUpdate; since it is a struct, PlayerColorChoices
	/// returns a copy.
	/// </summary>
	private ColorChoices m_colorChoices = new ColorChoices();
	
	public struct ColorChoices
	{
		public string awayShirtColor;
		public string awayShirtAdditionColor;
		public string homeShirtColor;
		public string homeShirtAdditionColor;

		/// <summary>
		/// Compares all four colour names; any object that is not a ColorChoices compares unequal.
		/// </summary>
		public override bool Equals(System.Object obj)
		{
			if (obj.GetType() != typeof(ColorChoices))
				return false;

			ColorChoices test = (ColorChoices)obj;
			if (test.awayShirtAdditionColor != awayShirtAdditionColor)
				return false;
			if (test.awayShirtColor != awayShirtColor)
				return false;
			if (test.homeShirtColor != homeShirtColor)
				return false;
			if (test.homeShirtAdditionColor != homeShirtAdditionColor)
				return false;

			return true;
		}
	}
	
	void OnEnable()
	{
		UIEventListener.Get(m_leagueLeftButton).onClick += OnCountryLeftClick;
		UIEventListener.Get(m_leagueRightButton).onClick += OnCountryRightClick;
		
		// UIAvatarSelector.OnSelected is static, so the matching unsubscribe in OnDisable stops a
		// disabled screen from reacting to avatar changes.
		UIAvatarSelector.OnSelected += OnAvatarSelected;

		m_homeColorPicker.OnSelectionUpdate += OnColorChoiceUpdate;
		m_awayColorPicker.OnSelectionUpdate += OnColorChoiceUpdate;
	}
	
	void OnDisable()
	{		
		UIEventListener.Get(m_leagueLeftButton).onClick -= OnCountryLeftClick;
		UIEventListener.Get(m_leagueRightButton).onClick -= OnCountryRightClick;

		UIAvatarSelector.OnSelected -= OnAvatarSelected;

		m_homeColorPicker.OnSelectionUpdate -= OnColorChoiceUpdate;
		m_awayColorPicker.OnSelectionUpdate -= OnColorChoiceUpdate;
	}
	
	protected override void OnPreShow ()
	{
		base.OnPreShow();
		m_playerNameInput.gameObject.SetActive(true);
		m_teamNameInput.gameObject.SetActive(true);

		// Get Countries
		if (DatabaseManager.HasInstance == true)
		{
			m_allCountries = DatabaseManager.Instance.GetAllCountries();
			// Each show starts again from the first country.
			m_selectedCountryIndex = 0;
				
			if (m_allCountries.Count > 0)
			{
				SelectedCountry = m_allCountries[0];
				//---Update the country label
				m_countryNameLabel.text = m_allCountries[0].name;
				m_divisionStartSelect.Refresh(SelectedCountry.id);
			}
		}
		
		ColorSettings.Settings settings = ColorSettings.Current;
		if (settings != null)
		{
			List<ColorDefinition> colors = settings.CareerHomeColors;
			m_homeColorPicker.Setup(colors);
			m_awayColorPicker.Setup(colors);

			// At least two colours are needed so home and away can differ; returning here also
			// skips setting the default player name below.
			if (colors.Count < 2)
			{
				Debug.LogError("Not enough colors!");
				return;
			}

			// Random.Range with ints excludes the upper bound, so both ids are valid rows; the
			// loop rerolls home until it differs from away, e.g. with 4 colours and away 2, home
			// rolls 2, 2, 0 and stops at 0.
			int awayRowId = Random.Range(0, colors.Count);
			int homeRowId = awayRowId;
			while (homeRowId == awayRowId)
			{
				homeRowId = Random.Range(0, colors.Count);
			}

			m_awayColorPicker.SetActiveRow(awayRowId);
			m_homeColorPicker.SetActiveRow(homeRowId);

			//---Kick off once
			OnColorChoiceUpdate(m_homeColorPicker);
			OnColorChoiceUpdate(m_awayColorPicker);
		}

		// The default name follows the avatar's gender; OnAvatarSelected only switches between
		// these two defaults, so a name the player typed is left alone.
		m_playerNameLabel.text = SelectedAvatar.m_isFemale ? "Ms. Pixel" : "Mr. Pixel";
	}
	
	// Use this for initialization
	protected override void Start () 
	{
		base.Start();
		m_teamNameLabel.text = m_teamName;		
	}
	
	/// <summary>
	/// Linear search by exact name over a freshly fetched country list; returns null when no
	/// country matches or no DatabaseManager exists.
	/// </summary>
	private CountryData FindCountry(string name)
	{
		
		if ( DatabaseManager.HasInstance == true)
		{
			List<CountryData> allCountryData = DatabaseManager.Instance.GetAllCountries();	
			foreach ( CountryData data in allCountryData )
			{
				if (data.name == name)
				{
					return data;
				}
			}
		}
	
		return null;
	}
	
	/// <summary>
	/// Reads the label text, not the input field.
	/// </summary>
	public string PlayerName
	{
		get
		{
			return m_playerNameLabel.text;
		}
	}
	
	public string TeamName
	{
		get
		{
			return m_teamNameLabel.text;
		}
	}

	/// <summary>
	/// Only the main home and away shirt colour names are recorded; the addition colours are not
	/// touched here.
	/// </summary>
	private void OnColorChoiceUpdate(UIColorSelectSpin spinner)
	{
		if (spinner == m_homeColorPicker)
		{
			m_colorChoices.homeShirtColor = m_homeColorPicker.SelectedColor.name;
		}
		
		if (spinner == m_awayColorPicker)
		{
			m_colorChoices.awayShirtColor = m_awayColorPicker.SelectedColor.name;
		}
	}
	
	public CountryData SelectedCountry
	{
		get
		{
			return m_selectedCountry;
		}
		
		// Expects a non-null country, because the label is set from its name.
		private set 
		{
			m_selectedCountry = value;
			m_countryNameLabel.text = m_selectedCountry.name;
		}		
	}
	
	public bool IsFemale
	{
		get
		{
			//---This will be the case if you de-select an avatar.
			if (m_avatarSelector.SelectedAvatar == null)
			{
				return false;
			}
			
			return m_avatarSelector.SelectedAvatar.m_isFemale;
		}
	}
	
	public UIAvatarSelector.AvatarMapping SelectedAvatar
	{
		get { return m_avatarSelector.SelectedAvatar; }
	}

	public ColorChoices PlayerColorChoices
	{
		get
		{
			return m_colorChoices;
		}
	}
	
	/// <summary>
	/// Returns -1 when no division selector is assigned.
	/// </summary>
	public int StartCompetitionId
	{
		get
		{
			if (m_divisionStartSelect != null)
			{
				return m_divisionStartSelect.GetCompetitionId();
			}
			
			return -1;
		}
	}
	
	void OnCountryLeftClick(GameObject go)
	{
		// Wraps below zero to the last country: with 5 countries, index 0 becomes 4.
		m_selectedCountryIndex--;
		if ( m_selectedCountryIndex < 0)
		{
			m_selectedCountryIndex = m_allCountries.Count - 1;
		}
		
		// Refreshing the division selector with the new country's id keeps the starting division
		// tied to the selected country.
		if (m_allCountries.Count > 0)
		{
			SelectedCountry = m_allCountries[m_selectedCountryIndex];
			m_divisionStartSelect.Refresh(SelectedCountry.id);
		}			
		
	}
	
	void OnCountryRightClick(GameObject go)
	{
		// Wraps past the end back to 0: with 5 countries, index 4 becomes 0.
		m_selectedCountryIndex++;
		if (m_selectedCountryIndex >= m_allCountries.Count)
		{
			m_selectedCountryIndex = 0;
		}
		
		if (m_allCountries.Count > 0)
		{
			SelectedCountry = m_allCountries[m_selectedCountryIndex];
			m_divisionStartSelect.Refresh(SelectedCountry.id);
		}		
	}
	
	void OnAvatarSelected(UIAvatarSelector.AvatarMapping mapping)
	{
		if (mapping.m_isFemale && m_playerNameLabel.text == "Mr. Pixel")
		{
			m_playerNameLabel.text = "Ms. Pixel";
		}
		else if (!mapping.m_isFemale && m_playerNameLabel.text == "Ms. Pixel")
		{
			m_playerNameLabel.text = "Mr. Pixel";
		}
	}
	
	/// <summary>
	/// Toggles only the input's collider, so the field stays visible but no longer takes clicks.
	/// </summary>
	public void SetPlayerNameInputEnabled(bool enabled)
	{
		m_playerNameInput.collider.enabled = enabled;
	}
	
	
}
