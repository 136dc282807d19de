/*
 * Shows the results of the last played career round as a scrollable list of rows, then hands off
 * to an incident popup when any listed incident type is pending. Start builds one row per matchup,
 * and Update keeps the scroll arrows and row label sizes in step every frame. Every way of
 * dismissing the screen ends in OnDismiss. OnDismiss spawns the popup with CustomIncidentCycle as
 * its source of types, clears IsShowing and destroys this object. Destroying the object runs
 * OnDisable, which releases the background dimmer requested in OnEnable.
 */
using System;
using UnityEngine;

using System.Collections.Generic;
using System.Linq;

public class UIWeeklyStandings : UIClickableBackground
{
	public GameObject m_nextButton;
	public GameObject m_scrollUpArrow;
	public GameObject m_scrollDownArrow;
	public GameObject m_incidentsPopup;
	public UIScrollView m_draggablePanel;
	public UIPanel m_entriesRowPanel;
	public UILabel m_headerLabel;
	public UIGrid m_standingsGrid;
	public UIStandingResultRow m_standingsPrefabObject;
	private List<UIStandingResultRow> m_standingRows = new List<UIStandingResultRow>();

	/// <summary>
	/// Order matters here, because CustomIncidentCycle walks this list by index.
	/// </summary>
	private readonly List<IncidentData.EIncidentType> s_incidentTypes = new List<IncidentData.EIncidentType>()
	{
		IncidentData.EIncidentType.PreseasonEndInfo,
		IncidentData.EIncidentType.CupWonInfo,
		IncidentData.EIncidentType.SeasonSummary,
		IncidentData.EIncidentType.PlayerStatsChange,
		IncidentData.EIncidentType.Ageing,
		IncidentData.EIncidentType.SellPlayers,
		IncidentData.EIncidentType.WeekSummary,
		IncidentData.EIncidentType.TaskResult,
		IncidentData.EIncidentType.LevelUpInfo,
		IncidentData.EIncidentType.LeagueEndInfo,
		IncidentData.EIncidentType.LeaguePromotionInfo,
		IncidentData.EIncidentType.LeagueRelegationInfo,
		IncidentData.EIncidentType.CupKnockedOutInfo,
		IncidentData.EIncidentType.CupEndInfo,
		IncidentData.EIncidentType.LeagueStartInfo,
		IncidentData.EIncidentType.CupStartInfo
	};

	/// <summary>
	/// Set to true in OnEnable and to false in OnDismiss.
	/// </summary>
	public static bool IsShowing { get; private set; }

	bool m_resizeDone = false;
	int m_incidentIndex = 0;

	#region Overrides

	protected override void OnEnable()
	{
		IsShowing = true;
		base.OnEnable();

		UIEventListener.Get(m_nextButton).onClick += OnNextClick;
		// Paired with BackgroundDimmer.Dispose in OnDisable.
		Delayer.Delay(1, () =>
		{
			BackgroundDimmer.Request(transform.parent);
		} );
	}

	void Start()
	{
		Initialize();
	}

	void Update()
	{
		ShowScrollArrows();

		// Sorting a copy keeps m_standingRows in layout order; the row with the smallest label
		// height becomes the reference row, and the other rows adapt to its minimum label.
		List<UIStandingResultRow> unadapted = new List<UIStandingResultRow>(m_standingRows);
		unadapted.Sort((r1, r2) => r1.GetLabelHeight().CompareTo(r2.GetLabelHeight()));

		if (unadapted.Count > 0)
		{
			var defaultRow = unadapted[0];
			foreach (var row in unadapted)
			{
				if (defaultRow != row)
				{
					row.AdaptToLabelSize(defaultRow.GetMinLabel());
				}
			}
			// The reference row itself stops adapting.
			defaultRow.StopAdapting();
		}

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			OnDismiss();
		}
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		UIEventListener.Get(m_nextButton).onClick -= OnNextClick;
		
		BackgroundDimmer.Dispose();
	}

	#endregion

	private void Initialize()
	{
		foreach(UIStandingResultRow row in m_standingRows)
		{
			// The row is unparented before Destroy, which Unity defers to the end of the frame, so
			// the grid Reposition below does not still lay out the old rows.
			row.transform.parent = null;
			Destroy(row.gameObject);
		}
		m_standingRows.Clear();

		Fixtures fixtureCopy = CareerManager.GetLastPlayedRound();
		
		if(fixtureCopy != null)
		{
			m_headerLabel.text = CareerManager.GetCompetition(fixtureCopy.competitionId).Name;
			int i = 0;
			foreach(var matchup in fixtureCopy.MatchUps)
			{
				// Matchups with a team id of 0 get no row.
				if( matchup.homeTeamId == 0 ||
				   matchup.awayTeamId == 0 )
				{
					continue;
				}

				GameObject go = NGUITools.AddChild(m_standingsGrid.gameObject, m_standingsPrefabObject.gameObject);
				go.SetActive(true);
				var standingRow = go.GetComponent<UIStandingResultRow>();
				standingRow.Initialize(matchup);
				m_standingRows.Add(standingRow);
				i++;

				// Rows are placed one unit apart, going down in creation order, before the grid
				// repositions them.
				go.transform.localPosition = new Vector3(0, -i);
			}
		}

		m_standingsGrid.Reposition();
	}

	protected void ShowScrollArrows(bool force = false)
	{
		//Not asked for, so check we have have what we need first!
		if (force == false)
		{
			if (m_scrollUpArrow == null || m_scrollDownArrow == null)
				return;
		}
		
		// Arrow visibility is computed only when the content is taller than the view; otherwise
		// both arrows are hidden.
		if(m_draggablePanel.shouldMoveVertically)
		{
			Vector2 boundsMin = m_draggablePanel.bounds.min;
			Vector2 boundsMax = m_draggablePanel.bounds.max;
			Vector4 clip = m_entriesRowPanel.finalClipRegion;

			float halfHeight = 0.5f * clip.w;
			// topMargin is how far the content reaches below the clip's bottom edge, and
			// bottomMargin is how far it reaches above the clip's top edge; both become fractions
			// of the content height.
			float topMargin = clip.y - halfHeight - boundsMin.y;
			float bottomMargin = boundsMax.y - halfHeight - clip.y;
			float boundHeight = boundsMax.y - boundsMin.y;

			topMargin = Mathf.Clamp01(topMargin / boundHeight);
			bottomMargin = Mathf.Clamp01(bottomMargin / boundHeight);

			float margin = topMargin + bottomMargin;
			// position is 0 when hidden content lies only below and 1 when it lies only above:
			// clip y 0 and height 100 with bounds from -150 to 50 give margins 0.5 and 0, so
			// position is 0 and only the down arrow shows.
			float position = margin > 0.001f ? 1f - topMargin / margin : 0f;

			//top
			if(position  > 0.02f)
			{
				// SetActive is called only when the arrow's state would change.
				if(m_scrollUpArrow.activeSelf == false)
				{
					m_scrollUpArrow.SetActive(true);
				}
			}
			else
			{
				if(m_scrollUpArrow.activeSelf == true)
				{
					m_scrollUpArrow.SetActive(false);
				}
			}

			//bottom
			if(position < 0.98f)
			{
				if(m_scrollDownArrow.activeSelf == false)
				{
					m_scrollDownArrow.SetActive(true);
				}
			}
			else
			{
				if(m_scrollDownArrow.activeSelf == true)
				{
					m_scrollDownArrow.SetActive(false);
				}
			}
		}
		else
		{
			//top and bottom
			if(m_scrollUpArrow.activeSelf == true)
			{
				m_scrollUpArrow.SetActive(false);
			}
			if(m_scrollDownArrow.activeSelf == true)
			{
				m_scrollDownArrow.SetActive(false);
			}
		}		
	}

	#region Unity Event Handlers

	void OnNextClick(GameObject button)
	{
		OnDismiss();
	}

	protected override void OnBackgroundClick(GameObject background)
	{
		OnDismiss();
	}

	void OnDismiss()
	{
		// One pending type from s_incidentTypes is enough to open the popup.
		bool hasIncidents = false;
		foreach (var incidentType in s_incidentTypes)
		{
			if (CareerManager.HasIncidentOfType(incidentType))
			{
				hasIncidents = true;
				break;
			}
		}

		if (hasIncidents)
		{
			// The popup is attached to this object's parent, because this object is destroyed
			// right after.
			var popup = NGUITools.AddChild(this.transform.parent != null ? this.transform.parent.gameObject : null, m_incidentsPopup);
			UIIncidentPopup incidentPopup = popup.GetComponent<UIIncidentPopup>();
			// The index restarts at 0 for each popup, so CustomIncidentCycle begins from the top
			// of the list.
			m_incidentIndex = 0;
			incidentPopup.DoCustomCycle(CustomIncidentCycle);
		}

		IsShowing = false;

		Destroy(gameObject);
	}

	bool CustomIncidentCycle(out IncidentData.EIncidentType type)
	{
		// C# requires type to be assigned before every return; LeagueStartInfo is only the value
		// left when the method returns false.
		type = IncidentData.EIncidentType.LeagueStartInfo;		
		if (m_incidentIndex >= s_incidentTypes.Count)
		{
			return false;
		}

		// Steps back one entry while the previous type still has an incident, otherwise steps
		// forward one. Starting from 0, the first call moves to 1 and yields CupWonInfo; a later
		// call at 1 goes back to PreseasonEndInfo while incidents of that type remain.
		if (m_incidentIndex > 0 && CareerManager.HasIncidentOfType(s_incidentTypes[m_incidentIndex - 1]))
		{
			m_incidentIndex--;
		}
		else
		{
			m_incidentIndex++;
		}

		// Returns false once the index has moved past the end of the list.
		if (m_incidentIndex < 0 || m_incidentIndex >= s_incidentTypes.Count)
		{
			return false;
		}

		type = s_incidentTypes[m_incidentIndex];
		return true;
	}

	#endregion
}
