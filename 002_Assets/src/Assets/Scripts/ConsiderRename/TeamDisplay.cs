/*
 * Shows one team's panel in the versus view. Show writes the team name and reveals the sibling
 * MenuComponent instantly, passing the completion callback through. The Hide overloads hide it
 * instantly. The component is fetched in Start, so Show and Hide must not run before Start.
 */
using UnityEngine;

[RequireComponent(typeof(MenuComponent))]
public class TeamDisplay : MonoBehaviour
{
	public UISprite m_logoSprite;
	public UILabel m_nameLabel;
	public UILabel m_defenceLabel;
	public UILabel m_offenceLabel;
	public UILabel m_teamworkLabel;

	public UILabel m_overallLabel;
	public UILabel m_overallTitle;

	public string m_defenceKey = "TeamDisplay.Defence";
	public string m_offenceKey = "TeamDisplay.Offence";
	public string m_teamworkKey = "TeamDisplay.Teamwork";
	public string m_overallKey = "TeamDisplay.Overall";
	public bool m_appendLeft = true;

	public string m_defenceFormat = string.Empty;
	public string m_offenceFormat = string.Empty;
	public string m_teamworkFormat = string.Empty;
	public string m_overallFormat = string.Empty;
	public string m_logoFormat = string.Empty;

	private MenuComponent m_menuComponent;

	/// <summary>
	/// Exposed so TeamSelectMenu can check IsVisible before replacing the displayed pair.
	/// </summary>
	public MenuComponent MenuComponent
	{
		get
		{
			return m_menuComponent;
		}
	}

	// Use this for initialization
	void Start()
	{
		m_menuComponent = GetComponent<MenuComponent>();
	}

	[ThisMethodNeedsFixing]
	public void Show( TeamData teamInfo, System.Action onDone )
	{
        LanguageManager lm = LanguageManager.Instance;

		m_nameLabel.text = teamInfo.name;

		m_menuComponent.ShowInstant( onDone );
	}

	public void Hide()
	{
		m_menuComponent.HideInstant();
	}

	public void Hide( System.Action onDone )
	{
		m_menuComponent.HideInstant( onDone );
	}

}
