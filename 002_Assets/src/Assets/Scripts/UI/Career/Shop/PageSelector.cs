/*
 * Pages through either a plain 1-to-N range or a set of named pages, such as formation positions,
 * whose positions follow a dictionary's enumeration order. Arrow clicks start StepIndexRoutine,
 * which waits briefly before StepIndex moves the 1-based index with wrap-around. The label is then
 * refreshed and OnIndexChange is raised. Only the dictionary Setup turns on indexed mode, which
 * shows page names, tints the background by formation and enables the conversion methods.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Specific type of page selector which is indexable for things
/// like formation positions for an attribute shop page
/// </summary>
public class PageSelector : MonoBehaviour 
{
	public System.Action<int, bool, PageSelector> OnIndexChange;

	public UILabel m_infoLabel;
	public UISprite m_infoBg;
	public GameObject m_leftArrow;
	public GameObject m_leftDoubleArrow;
	public GameObject m_rightArrow;
	public GameObject m_rightoubleArrow;

	private int m_numPages;
	private int m_pageIndex;
	private bool m_useIndexedPages;
	private Dictionary<string, int> m_indexedPages;
	private Dictionary<int, int> m_lastVisitedIndex;

	/// <summary>
	/// Shared by all pending step routines: each routine remembers its own request and steps only
	/// if these fields still match it after the delay.
	/// </summary>
	private bool m_nextPageIndexForward = false;
	private int m_nextPageIndexStep = 0;

	public float m_offset = 10;

	public int Index
	{
		get { return m_pageIndex; }
	}

    public int NextIndex
    {
        // Wraps past the last page back to 1, as PreviousIndex wraps from 1 to NumPages; with 5
        // pages, NextIndex at page 5 is 1.
        get { return ((m_pageIndex + 1) > m_numPages) ? 1 : (m_pageIndex + 1); }
    }

    public int PreviousIndex
    {
        get { return ((m_pageIndex - 1) <= 0) ? m_numPages : (m_pageIndex - 1); }
    }

	public int NumPages
	{
		get { return m_numPages; }
	}

	private void Awake()
	{
		UIEventListener.Get(m_leftArrow).onClick += OnLeftArrowClick;
		UIEventListener.Get(m_rightArrow).onClick += OnRightArrowClick;

		if (m_leftDoubleArrow != null) UIEventListener.Get(m_leftDoubleArrow).onClick += OnLeftArrowDoubleClick;
		if (m_rightoubleArrow != null) UIEventListener.Get(m_rightoubleArrow).onClick += OnRightArrowDoubleClick;
	}

	public void Setup(int numPages)
	{
		m_numPages = numPages;
		m_pageIndex = 1;

		UpdateLayout();
	}

	/// <summary>
	/// Page positions 1..N follow the dictionary's enumeration order; the values are read only by
	/// the conversion methods.
	/// </summary>
	public void Setup(Dictionary<string, int> indexedPages)
	{
		m_indexedPages = indexedPages;
		m_lastVisitedIndex = new Dictionary<int, int>();

		m_useIndexedPages = true;
		m_pageIndex = 1;
		m_numPages = indexedPages.Count;

		UpdateLayout();
	}

	public bool SetIndexedPage(string page)
	{
		if (!m_useIndexedPages)
		{
			Debug.LogWarning("Only for indexed page selectors!");
			return false;
		}

		// Searches the keys in order, counting positions from 1; on a match this method raises the
		// event with true as the direction flag.
		int i = 1;
		foreach (var kvPair in m_indexedPages)
		{
			if (kvPair.Key == page)
			{
				m_pageIndex = i;
				UpdateLayout();

				if (OnIndexChange != null) OnIndexChange(m_pageIndex, true, this);

				return true;
			}
			i++;
		}

		Debug.LogWarning("Failed to find indexed page!");
		return false;
	}

	public string GetIndexedPageName()
	{
		return GetIndexedPageName(m_pageIndex);
	}

	private string GetIndexedPageName(int pageIndex)
	{
		int i = 1;
		foreach (var kvPair in m_indexedPages)
		{
			if (i == pageIndex) return kvPair.Key;
			i++;
		}

		return string.Empty;
	}

	#region Events
	private void OnLeftArrowClick(GameObject go)
	{
		MenuSounds.PlayButtonSound("button");
		StartCoroutine(StepIndexRoutine(false, 1));
	}

	private void OnRightArrowClick(GameObject go)
	{
		MenuSounds.PlayButtonSound("button");
        StartCoroutine(StepIndexRoutine(true, 1));
	}

	private void OnLeftArrowDoubleClick(GameObject go)
	{
		MenuSounds.PlayButtonSound("button");
        if (!m_useIndexedPages) StartCoroutine(StepIndexRoutine(false, 10));
	}

	private void OnRightArrowDoubleClick(GameObject go)
	{
		MenuSounds.PlayButtonSound("button");
        if (!m_useIndexedPages) StartCoroutine(StepIndexRoutine(true, 10));
	}
	#endregion

	private IEnumerator StepIndexRoutine(bool forward, int count)
	{
		m_nextPageIndexForward = forward;
		m_nextPageIndexStep = count;

		// A click with a different direction or step size within 0.15 seconds overwrites the
		// shared fields, so the earlier routine does nothing after its wait.
		yield return new WaitForSeconds(0.15f);

		if (forward == m_nextPageIndexForward && count == m_nextPageIndexStep)
		{
			StepIndex(forward, count);
		}

		yield break;
	}
	/// <summary>
	/// Step the index up or down and update the layout of this
	/// page selector component
	/// </summary>
	private void StepIndex(bool forward, int count)
	{
		// Stepping past either end wraps instead of clamping. With 10 pages, forward from 10 by 1
		// gives 10+1-1 >= 10, so 1, and forward from 5 by 10 also gives 1; backward from 8 by 10
		// gives -1 <= 1, so 10.
		if (forward)
		{
			if ((m_pageIndex + count - 1) >= m_numPages) m_pageIndex = 1;
			else m_pageIndex += count;
		}
		else
		{
			if ((m_pageIndex - count + 1) <= 1) m_pageIndex = m_numPages;
			else m_pageIndex -= count;
		}

		if (!m_useIndexedPages)
		{
			UpdateLayout();

			if (OnIndexChange != null) OnIndexChange(m_pageIndex, forward, this);
		}
		else
		{
			// Indexed pages update through SetIndexedPage, which refreshes the layout and raises
			// the event itself.
			SetIndexedPage(GetIndexedPageName(m_pageIndex));
		}
	}

	/// <summary>
	/// For indexed page selectors only.
	/// Returns index that goes from 1 to N instead of
	/// based on indexed page index value.
	/// </summary>
	public int ConvertIndexerToPageIndex(int index)
	{
		if (!m_useIndexedPages)
		{
			Debug.LogWarning("Only for indexed page selectors!");
			return 0;
		}

		// Maps a 1-based position to the dictionary value stored there, or 0 when the position is
		// outside 1..N.
		int i = 1;
		foreach (var kvPair in m_indexedPages)
		{
			if (index == i) return kvPair.Value;
			i++;
		}

		Debug.LogError("Failed to convert page to indexer!");
		return 0;
	}

	public int ConvertPageToIndexer(int index)
	{
		if (!m_useIndexedPages)
		{
			Debug.LogWarning("Only for indexed page selectors!");
			return 0;
		}

		// Returns the position of the last entry whose value is below index. Example: values 1, 5,
		// 9 are reversed to 9, 5, 1 with index 6; 9 is not below 6, so retIndex drops to 2, then 5
		// is below 6 and 2 is returned. With index 1 no value is below it, so 0 is returned after
		// the error.
		List<int> pageIndexes = new List<int>(m_indexedPages.Values);
		pageIndexes.Reverse();

		int retIndex = pageIndexes.Count;
		foreach (int pageIndex in pageIndexes)
		{
			if (pageIndex < index)
			{
				return retIndex;
			}
			else retIndex--;
		}

		Debug.LogError("Failed to convert page to indexer!");
		return retIndex;
	}

	public void SetIndexAndUpdateLayout(int newIndex)
	{
		m_pageIndex = newIndex;
		UpdateLayout();
	}

	public void UpdateLastIndexedIndex(int index)
	{
		if (m_lastVisitedIndex != null)
		{
			if (m_lastVisitedIndex.ContainsKey(m_pageIndex))
			{
				m_lastVisitedIndex[m_pageIndex] = index;
			}
			else
			{
				m_lastVisitedIndex.Add(m_pageIndex, index);
			}
		}
	}

	/// <summary>
	/// Update the info label with the current page and, for indexed
	/// pages, tint the background by formation position
	/// </summary>
	private void UpdateLayout()
	{
		if (!m_useIndexedPages)
		{
			string pageFormat = LanguageManager.Instance.GetTextValue("Career.Shop.PageSelector.Format");
			m_infoLabel.text = string.Format(pageFormat, Index, NumPages);
			m_infoLabel.Update();
		}
		else
		{
			string page = GetIndexedPageName(Index);
			m_infoLabel.text = page;
			m_infoLabel.Update();

			try
			{
				// Enum.Parse throws for names that are not EFormationPosition members; "ST" then
				// gets the CF colour, and any other name gets white and an error.
				EFormationPosition pos = (EFormationPosition)System.Enum.Parse(typeof(EFormationPosition), page);
				m_infoBg.color = FormationColors.GetColor(pos);
			}
			catch
			{
				if (page == "ST")
					m_infoBg.color = FormationColors.GetColor(EFormationPosition.CF);
				else
				{
					m_infoBg.color = new Color(1, 1, 1, 1);
					Debug.LogError("Failed to get formation enum from: " + page);
				}
			}
		}
	}
}
