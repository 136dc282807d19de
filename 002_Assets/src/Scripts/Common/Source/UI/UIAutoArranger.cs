/*
 * Spreads the direct child widgets of a container evenly across its width, in their current
 * left-to-right order, with equal gaps at both edges and between items. The content list is filled
 * once from direct children if it is empty, sorted by x, and the layout can be held back for a
 * number of frames, with the items optionally hidden until it is applied.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class UIAutoArranger : MonoBehaviourEx
{
	public UIWidget m_widget;

	public List<UIWidget> m_contentList = new List<UIWidget>();

	/// <summary>
	/// Inspector toggle that runs one rearrange on the next Update, including in edit mode, and
	/// then clears itself.
	/// </summary>
	public bool doRearrange;

	private void Update()
	{
		if (doRearrange)
		{
			Rearrange(0, false);
			doRearrange = false;
		}
	}

	public void Rearrange(int frameDelay, bool hideWhileDelay)
	{
		if (m_widget == null)
		{
			m_widget = GetComponent<UIWidget>();
		}
		// Children are collected only while the list is empty, so widgets added later are not
		// picked up unless the list is cleared.
		if (m_contentList.Count == 0)
		{
			UIWidget[] widgets = GetComponentsInChildren<UIWidget>();
			foreach (UIWidget widget in widgets)
			{
				if (widget.transform.parent == base.Transform)
				{
					m_contentList.Add(widget);
				}
			}
		}
		// Sorting by current x keeps the existing left-to-right order of the items.
		m_contentList.Sort((UIWidget w1, UIWidget w2) => w1.transform.localPosition.x.CompareTo(w2.transform.localPosition.x));
		if (frameDelay > 0)
		{
			if (hideWhileDelay)
			{
				foreach (UIWidget content in m_contentList)
				{
					content.gameObject.SetActive(false);
				}
			}
			Delayer.Delay(frameDelay, delegate
			{
				PerformRearrange();
				if (hideWhileDelay)
				{
					foreach (UIWidget content in m_contentList)
					{
						content.gameObject.SetActive(true);
					}
				}
			});
		}
		else
		{
			PerformRearrange();
		}
	}

	private void PerformRearrange()
	{
		int width = m_widget.width;
		int contentWidth = 0;
		foreach (UIWidget content in m_contentList)
		{
			contentWidth += content.width;
		}
		int freeSpace = width - contentWidth;
		// With negative free space the spacing is negative, so the items overlap.
		if (freeSpace < 0)
		{
			Debug.LogWarning("No spacing available!");
		}
		// Gaps are one fewer than the item count plus the two edges, so n + 1 when there are items
		// and 2 for an empty list.
		int gapCount = Mathf.Max(0, m_contentList.Count - 1) + 2;
		int spacing = freeSpace / gapCount;
		// Each local position is treated as an item's centre, and the container as spanning from
		// -width/2 to width/2.
		Vector2 position = new Vector2(-width * 0.5f, 0f);
		for (int i = 0; i < m_contentList.Count; i++)
		{
			UIWidget content = m_contentList[i];
			float halfWidth = content.width * 0.5f;
			position.x += halfWidth + spacing;
			content.transform.localPosition = position;
			// With a width of 400 and two 100-wide items: spacing = 200 / 3 = 66, centres at -84
			// and 82. The 2 pixels lost to integer division end up in the right gap, which is 68.
			position.x += halfWidth;
		}
	}
}
