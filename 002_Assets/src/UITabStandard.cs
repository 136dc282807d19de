/*
 * A tab that, besides toggling its target, recolors its background sprite and header label between
 * active and inactive colors and shows extra content only while active.
 */
using UnityEngine;

public class UITabStandard : UITabBase
{
	/// <summary>
	/// Serializable so Unity shows and saves these colors in the inspector.
	/// </summary>
	[System.Serializable]
	public class Data
	{
		public Color bgActiveColor = Color.white;
		public Color bgInactiveColor = Color.grey;

		public Color headerActiveColor = Color.grey;
		public Color headerInactiveColor = Color.white;
	}

	public UISprite m_background							= null;
	public UILabel m_headerLabel							= null;
	public Data m_data;

	public GameObject m_activeExtraContent							= null;

	private void Awake()
	{
		// When not assigned, uses the first sprite and label found on this object or its children.
		if (m_background == null)
		{
			m_background		= GetComponentInChildren<UISprite>();
		}

		if (m_headerLabel == null)
		{
			m_headerLabel		= GetComponentInChildren<UILabel>();
		}		
	}

	public override void Activate()
	{
		base.Activate();

		m_background.color = m_data.bgActiveColor;
		m_headerLabel.color = m_data.headerActiveColor;

		if (m_activeExtraContent != null)
		{
			m_activeExtraContent.SetActive(true);
		}
	}

	public override void Deactivate()
	{
		base.Deactivate();

		m_background.color = m_data.bgInactiveColor;
		m_headerLabel.color = m_data.headerInactiveColor;

		if (m_activeExtraContent != null)
		{
			m_activeExtraContent.SetActive(false);
		}
	}
}
