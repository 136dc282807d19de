/*
 * Collects one tab per direct child, taken from the child itself or else from its descendants, and
 * keeps one active: the first on enable, or the one clicked. Children without a tab are logged and
 * destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class UITabMenuBase : MonoBehaviour
{
	private Transform m_transform									= null;

	private List<UITabBase> m_tabs									= new List<UITabBase>();

	// Public functions
	/////////////////////////////////////////////////////

	public void Initialize()
	{
		// Resets the menu to its first tab, as enabling does.
		OnEnable();
	}

	// Mono
	/////////////////////////////////////////////////////

	protected virtual void Awake()
	{
		m_transform = transform;

		for (int i = 0; i < m_transform.childCount; i++)
		{
			Transform child		= m_transform.GetChild(i);
			UITabBase tab = child.gameObject.GetComponent<UITabBase>();

			if (tab == null)
			{
				tab			= child.gameObject.GetComponentInChildren<UITabBase>();
			}

			if (tab != null)
			{
				tab.Deactivate();
				m_tabs.Add(tab);

				// The listener goes on the tab's own object, which may be a descendant, and
				// OnTabClick compares against that object.
				UIEventListener.Get(tab.gameObject).onClick			+= OnTabClick;
			}
			else
			{
				Debug.LogError("Child has no UITabBase component! Name: " + child.name);
				Destroy(child.gameObject);
			}
		}
	}

	private void OnEnable()
	{
		for (int i = 0; i < m_tabs.Count; i++)
		{
			if (i == 0)
			{
				m_tabs[i].Activate();
			}
			else
			{
				m_tabs[i].Deactivate();
			}
		}
	}

	private void OnTabClick(GameObject go)
	{
		for (int i = 0; i < m_tabs.Count; i++)
		{
			UITabBase tab		= m_tabs[i];

			if (tab.gameObject == go)
			{
				// Clicking the tab that is already active does nothing, so TabClicked fires only
				// for a newly activated tab.
				if(!tab.IsActive)
				{
					tab.Activate();
					TabClicked(tab);
				}
			}
			else if (tab.IsActive)
			{
				tab.Deactivate();
			}
		}
	}

	// Virtuals
	/////////////////////////////////////////////////////

	protected virtual void TabClicked(UITabBase tab)
	{
	}
}
