using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Core.Career;
using Velverix.Utilities;

/// <summary>
/// Base for scrolling NGUI tables. Rows live in m_tableRows and are filled either by PopulateTable
/// or by the PopulateTableRoutine coroutine, as UsePopulateTableRoutine says; the scroll arrows are
/// refreshed every frame while shown.
/// </summary>
public abstract class UITableBase<T> : MenuComponent
{
    //--------------
    // Public Fields

    /// <summary>
    /// The object for the row.
    /// </summary>
    public GameObject m_tableRowObject;
    /// <summary>
    /// The uigrid for this table.
    /// </summary>
    public UIGrid m_uiGrid;
    /// <summary>
    /// The game object that tells us if there are more rows by scrolling up.
    /// </summary>
    public GameObject m_scrollUpArrow;
    /// <summary>
    /// The game object that tells us if there are more rows by scrolling down.
    /// </summary>
    public GameObject m_scrollDownArrow;
    /// <summary>
    /// The scroll panel for the table.
    /// </summary>
    public UIScrollView m_draggablePanel;
    /// <summary>
    /// The panel that is containing the grid
    /// </summary>
    public UIPanel m_entriesRowPanel;
    /// <summary>
    /// True to repopulate the table on show.
    /// </summary>
    public bool m_repopulateOnShow = false;
    /// <summary>
    /// When set, each populate moves the grid back to the template row's y, which is recorded in
    /// Start.
    /// </summary>
    public bool m_forcePositionToRow = false;
    public GameObject m_topBar;

    //---------------
    // Private Fields.

    /// <summary>
    /// Our table rows.
    /// </summary>
    protected List<GameObject> m_tableRows = new List<GameObject>();
    /// <summary>
    /// True if this widget is showing.
    /// </summary>
    private bool m_isShowing = true;
    private float m_forcedYPosition;

    //---------------
    // Properties

    public int NumRows
    {
        get
        {
            return m_tableRows.Count;
        }
    }

    //-------------
    // Protected Methods.

    protected override void OnPreShow()
    {
        base.OnPreShow();

        // Without a grid or a row template the table neither populates nor shows the top bar.
        if (m_uiGrid == null || m_tableRowObject == null)
        {
            return;
        }

        // Unity NGUI - When a menu gets initially shown, the widgets do not get set up at the right size.
        // But after they are enabled, they are fine. Hence why we are checking to see if the data source is set
        // and whether or not the number of widgets is 0.

        if (m_tableRows == null || m_tableRows.Count == 0 || m_repopulateOnShow)
            RepopulateTable();

        m_isShowing = true;
        if (m_topBar != null && m_topBar.activeSelf == false)
            m_topBar.SetActive(true);
    }
    protected override void OnShow()
    {
        base.OnShow();

        if (m_draggablePanel != null)
        {
            m_draggablePanel.UpdateScrollbars(false);
            m_draggablePanel.UpdatePosition();
        }

        ShowScrollArrows(true);
    }
    protected override void Start()
    {
        base.Start();

        if (m_tableRowObject != null && m_tableRowObject.activeSelf)
        {
            // The template row is only cloned, so it is hidden to keep it out of the table.
            m_tableRowObject.SetActive(false);
        }

        if (m_topBar != null && m_topBar.activeSelf)
            m_topBar.SetActive(false);

        if (m_tableRowObject != null)
            m_forcedYPosition = m_tableRowObject.transform.localPosition.y;

    }
    protected override void OnHide()
    {
        // Stops Update from refreshing the arrows while hidden; callers passing force still update
        // them.
        m_isShowing = false;

        if (m_scrollUpArrow != null)
        {
            m_scrollUpArrow.gameObject.SetActive(false);
        }

        if (m_scrollDownArrow != null)
        {
            m_scrollDownArrow.gameObject.SetActive(false);
        }

        base.OnHide();
    }
    protected virtual void Update()
    {
        ShowScrollArrows();
    }

    /// <summary>
    /// Use if not UsePopulatedTableRoutine
    /// Populate the table.
    /// </summary>
    /// <param name="dataSource"></param>
    protected virtual void PopulateTable(IEnumerable<T> dataSource)
    {
    }
    /// <summary>
    /// Use if UsePopulatedTableRoutine == true.
    /// Populate the table.
    /// </summary>
    /// <param name="dataSource"></param>
    protected virtual IEnumerator PopulateTableRoutine(IEnumerable<T> dataSource)
    {
        yield break;
    }

    protected virtual void OnPreClearTable() { }

    //-------------
    // Public Methods.

    public void RepopulateTable()
    {
        // The clear is immediate, but with the coroutine the new rows can arrive in later frames.
        ClearTable();
        if (UsePopulateTableRoutine)
            Coroutiner.StartRoutine(PopulateTableRoutine(GetDataSource()));
        else
            PopulateTable(GetDataSource());

    }
    public void ClearTable()
    {
        OnPreClearTable();
        foreach (GameObject go in m_tableRows)
        {
            // Fix for random unity freeze when destroying 40+ game objects linked within a grid.
            go.transform.parent = null;
            Destroy(go);
        }
        m_tableRows.Clear();
    }
    protected virtual void OnPopulateDone()
    {
        m_uiGrid.Reposition();

        if (m_draggablePanel != null)
        {
            m_draggablePanel.ResetPosition();
            m_draggablePanel.UpdateScrollbars(true);
            m_draggablePanel.RestrictWithinBounds(true);
        }
        // Also asks the grid to reposition again on its next update, after the rows added this
        // frame are laid out.
        m_uiGrid.repositionNow = true;
        ShowScrollArrows(true);

        UpdatePosition();
    }

    protected void UpdatePosition()
    {
        if (m_forcePositionToRow == true)
        {
            Vector3 newPosition = m_uiGrid.transform.localPosition;
            newPosition.y = m_forcedYPosition;
            m_uiGrid.transform.localPosition = newPosition;
        }
    }

    protected abstract IEnumerable<T> GetDataSource();
    protected abstract bool UsePopulateTableRoutine { get; }

    protected void ShowScrollArrows(bool force = false)
    {
        if (m_draggablePanel == null)
        {
            if (m_scrollUpArrow != null && m_scrollUpArrow.activeSelf)
                m_scrollUpArrow.SetActive(false);

            if (m_scrollDownArrow != null && m_scrollDownArrow.activeSelf)
                m_scrollDownArrow.SetActive(false);

            return;
        }


        if (m_scrollUpArrow == null || m_scrollDownArrow == null)
        {
            return;
        }

        // A forced call from OnShow or OnPopulateDone runs even before m_isShowing is set.
        if (force == false)
        {
            if (m_isShowing == false)
            {
                return;
            }
        }

        if (m_draggablePanel.shouldMoveVertically)
        {
            Vector2 minBounds = m_draggablePanel.bounds.min;
            Vector2 maxBounds = m_draggablePanel.bounds.max;

            Vector4 drawRegion = m_entriesRowPanel.finalClipRegion;

            float halfDrawBoundsHeight = drawRegion.w * 0.5f;

            // Example: with bounds y from -500 to 0 and a 200-high clip centred at -100, the first
            // length is 300 and the second 0, so percentScrolled is 0 and only the down arrow
            // shows.
            float contentTopToGridTopLength = drawRegion.y - halfDrawBoundsHeight - minBounds.y;
            float contentBottomToGridBottomLength = maxBounds.y - halfDrawBoundsHeight - drawRegion.y;

            float gridSize = maxBounds.y - minBounds.y;

            // Both lengths become fractions of the grid height, clamped to 0..1.
            contentTopToGridTopLength = Mathf.Clamp01(contentTopToGridTopLength / gridSize);
            contentBottomToGridBottomLength = Mathf.Clamp01(contentBottomToGridBottomLength / gridSize);

            float totalOffScreenSize = contentTopToGridTopLength + contentBottomToGridBottomLength;
            // When almost nothing is off screen the division is skipped and percentScrolled counts
            // as 0.
            float percentScrolled = totalOffScreenSize > 0.001f ? 1 - contentTopToGridTopLength / totalOffScreenSize : 0f;

            // Specify Scroll-Up arrow.
            if (percentScrolled > 0.02f)
            {
                if (!m_scrollUpArrow.activeSelf)
                    m_scrollUpArrow.SetActive(true);
            }
            else
            {
                if (m_scrollUpArrow.activeSelf)
                    m_scrollUpArrow.SetActive(false);
            }

            // Specify Scroll-Down arrow.
            if (percentScrolled < 0.98f)
            {
                if (!m_scrollDownArrow.activeSelf)
                    m_scrollDownArrow.SetActive(true);
            }
            else
            {
                if (m_scrollDownArrow.activeSelf)
                    m_scrollDownArrow.SetActive(false);
            }
        }
        else
        {
            if (m_scrollUpArrow.activeSelf)
                m_scrollUpArrow.SetActive(false);

            if (m_scrollDownArrow.activeSelf)
                m_scrollDownArrow.SetActive(false);
        }
    }
}
