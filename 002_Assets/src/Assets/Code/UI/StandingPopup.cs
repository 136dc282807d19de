/*
 * Controls a popup whose next button, while enabled, ends the game, and whose Twitter button stays
 * hidden. Disabling it destroys every row object held in its two lists and removes the click
 * handler, so handlers do not pile up across repeated openings.
 */
using System.Collections.Generic;
using UnityEngine;

[ConsiderRemovingClass]
public class UIStandingPopup : MonoBehaviour
{
		public UILabel m_subHeader;
		public UIGrid m_resultsGrid;
		public UIGrid m_rowGrid;
		public GameObject m_nextButton;
		public GameObject m_uiStandingRowPrefab;
		public GameObject m_standingResultPrefab;
		public UITwitterButton m_twitterButton;

		private List<GameObject> m_resultRows = new List<GameObject>( );
		private List<GameObject> m_standingRows = new List<GameObject>( );

		public string m_roundResultTitleFormatKey = "StandingPopup.RoundResultTitleFormat";
		public string m_finalRoundTitleKey = "StandingPopup.FinalRoundTitle";
		public string m_matchResultKey = "StandingPopup.MatchResult";
		public string m_tweetOverrideFormatKey = "Tweet.WinCupFormat";

		private void OnEnable()
		{
				m_twitterButton.gameObject.SetActive(false);
				UIEventListener.Get(m_nextButton).onClick += OnNextButtonClick;
		}

		private void OnDisable()
		{
				// Rows are destroyed and the lists cleared so a later enable starts empty.
				foreach (GameObject go in m_standingRows)
				{
						Destroy(go);
				}
				m_standingRows.Clear();
				foreach (GameObject go in m_resultRows)
				{
						Destroy(go);
				}
				m_resultRows.Clear();
				UIEventListener.Get(m_nextButton).onClick -= OnNextButtonClick;
		}

		private void OnNextButtonClick(GameObject go)
		{
				GameManager.Instance.EndGame(false);
		}
}
