/*
 * Fills a spin selector with the names of one country's ranked competitions from the static
 * database, highest leagueRank first, and maps the selected entry back to its competition id.
 * Refresh must run before GetCompetitionId, since that lookup uses the active item's name.
 */
using UnityEngine;
using System;
using SimpleSQL;

public class DevDivisionSelectSpin : UISpinSelect
{
	public Transform m_parent;
	public UILabel m_prefab;

	protected override void Awake ()
	{
		Destroy (gameObject);
	}
	
	public void Refresh (int countryId)
	{
		foreach (GameObject item in m_items) {
			Destroy (item);
		}
		m_items.Clear ();

		SimpleDataTable rows = DatabaseManager.Instance.m_staticDatabase.QueryGeneric ("SELECT name FROM CompetitionData WHERE countryId=? AND leagueRank > 0 ORDER BY leagueRank DESC", countryId);

		foreach (SimpleDataRow row in rows.rows) 
		{
			GameObject item = NGUITools.AddChild (m_parent.gameObject, m_prefab.gameObject);
			item.name = row.fields [0].ToString ();

			UILabel label = item.GetComponent<UILabel> ();
			label.text = item.name;

			m_items.Add (item);
		}

		OnPreShow ();
		SetActiveRow (0);
	}

	public int GetCompetitionId ()
	{
		// The id is found by name, so this relies on Refresh having stored each competition's name
		// as its item name.
		SimpleDataTable idTable = DatabaseManager.Instance.m_staticDatabase.QueryGeneric ("SELECT id FROM CompetitionData WHERE name=?", ActiveRow.name);
		return Convert.ToInt32(idTable.rows [0].fields [0]);
	}
}
