/*
 * Cycles through a list of item objects and shows one at a time. The list defaults to the direct
 * children gathered in Awake, and the next and previous buttons step the index with wraparound.
 */
using UnityEngine;
using Velverix.Utilities;
using System.Collections.Generic;

public class UISpinSelect : MenuComponent
{
	public GameObject m_nextButton			= null;
	public GameObject m_prevButton			= null;

	private int m_index						= 0;

	protected List<GameObject> m_items		= new List<GameObject>();
	
	public int Index
	{
		get { return m_index; }
		set { SetActiveRow(value); }
	}

	public List<GameObject> Items
	{
		get { return m_items; }
	}

	public GameObject ActiveRow
	{
		// Null when the list is empty.
		get { return m_items.Count == 0 ? null : m_items[m_index]; }
	}

	protected override void Awake()
	{
		FillWithChildren();
	}

	public void AddItem(GameObject go)
	{
		m_items.Add(go);
	}

	public void Clear()
	{
		foreach (GameObject go in m_items)
		{
			Destroy(go);
		}

		m_items.Clear();
	}

	protected void FillWithChildren()
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			AddItem(transform.GetChild(i).gameObject);
		}
	}

	/// <summary>
	/// Hides every item, so none shows until SetActiveRow picks one.
	/// </summary>
	protected override void OnPreShow()
	{
		for (int i = 0; i < m_items.Count; i++)
		{
			m_items[i].SetActive(false);
		}
	}

	//////////////////////////////////////////////////
	//	Mono
	//////////////////////////////////////////////////

	private void OnEnable()
	{
		// Subscribing here and unsubscribing in OnDisable keeps the click handlers from stacking
		// across enable cycles.
		if (m_nextButton != null)
		{
			UIEventListener.Get(m_nextButton).onClick	+= OnNext;
		}

		if (m_prevButton != null)
		{
			UIEventListener.Get(m_prevButton).onClick	+= OnPrev;
		}
	}

	private void OnDisable()
	{
		if (m_nextButton != null)
		{
			UIEventListener.Get(m_nextButton).onClick	-= OnNext;
		}

		if (m_prevButton != null)
		{
			UIEventListener.Get(m_prevButton).onClick	-= OnPrev;
		}
	}

	public virtual void OnNext(GameObject go)
	{
		SetActiveRow(m_index + 1);
	}

	public virtual void OnPrev(GameObject go)
	{
		SetActiveRow(m_index - 1);
	}

	/// <summary>
	/// Wraps at both ends: with 3 items, index 3 becomes 0 and -1 becomes 2. At least one item must
	/// exist.
	/// </summary>
	public void SetActiveRow(int index)
	{
		// new index
		if (index >= m_items.Count)
		{
			index = 0;
		}

		if (index < 0)
		{
			index = m_items.Count - 1;
		}

		// The old index may be past the end after Clear, so it is only switched off if it still
		// exists.
		if (m_items.Count > m_index)
		{
			// turn off old index
			m_items[m_index].SetActive(false);
		}

		// set index
		m_index						= index;

		GameObject activeGO			= m_items[m_index];
		activeGO.SetActive(true);

		OnSpinChange(activeGO);
	}

	protected virtual void OnSpinChange(GameObject go)
	{
	}
}
