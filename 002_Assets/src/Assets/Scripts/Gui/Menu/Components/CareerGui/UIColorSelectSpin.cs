/*
 * Fills a spin select with one inactive item per colour, each named after its colour, so the
 * spin's Index maps straight onto m_colors. Each change of choice updates the name label and
 * raises OnSelectionUpdate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A spin select of shirt colours (one item a colour); OnSelectionUpdate is raised when the choice changes.
/// </summary>
public class UIColorSelectSpin : UISpinSelect
{
	public Action<UIColorSelectSpin> OnSelectionUpdate = null;

	public GameObject m_itemPrefab;
	public UILabel m_nameLabel;

	private List<ColorDefinition> m_colors = new List<ColorDefinition>();

	public ColorDefinition SelectedColor
	{
		get { return m_colors.Count == 0 ? null : m_colors[Index]; }
	}

	public void Setup(List<ColorDefinition> colors)
	{
		Clear();
		// The list is copied, so later changes to the caller's list cannot shift the Index
		// mapping.
		m_colors = new List<ColorDefinition>(colors);

		foreach (ColorDefinition color in m_colors)
		{
			GameObject item = NGUITools.AddChild(gameObject, m_itemPrefab);
			item.name = color.name;
			item.SetActive(false);
			AddItem(item);
		}
	}

	protected override void OnSpinChange(GameObject go)
	{
		if (m_nameLabel != null)
		{
			m_nameLabel.text = SelectedColor.name;
		}

		if (OnSelectionUpdate != null)
		{
			OnSelectionUpdate(this);
		}
	}
}
