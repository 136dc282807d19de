/*
 * Shows a timed goal banner with the scorer's name and a season-record line. StartPopup fills the
 * labels and starts ShowPopup, which replays the alpha and scale tweens, waits, then hides the
 * object. Calls made while the banner is showing are ignored. Update re-centres the banner each
 * frame from the main camera position, using the resolution cached in Awake.
 */
using System.Collections;
using UnityEngine;

public class UIGoalPopup : MonoBehaviour
{
	#region Public properties

	public TweenAlpha m_tweenAlpha;

	public TweenScale m_tweenScale;

	public UILabel m_goalScorerLabel;

	public UILabel m_infoLabel;

	/// <summary>
	/// Overwritten by the duration passed to each StartPopup.
	/// </summary>
	public float m_duration = 5.0f;

	#endregion

	#region Privated properties

	bool m_isShowing;

	AspectRatioResolution m_currentResolution;

	#endregion

	#region MonoBehaviors

	void Awake()
	{
		m_tweenScale.enabled = false;
		m_tweenAlpha.enabled = false;
		gameObject.SetActive(false);
		m_currentResolution = AspectRatioResolution.GetAspectResolution(AspectRatios.GetAspectRatio());
	}

	void Update()
	{
		if (m_isShowing) {
			CenterPopup();
		}
	}

	#endregion

	#region Public methods

	public void StartPopup(Vector2 centerPosition, Player goalScorePlayer, Player goalAssistPlayer, float duration)
	{
		// Only one popup runs at a time; a goal scored while one is showing gets no popup.
		if (!m_isShowing) {
			gameObject.SetActive(true);
			CenterPopup();

			m_goalScorerLabel.text = goalScorePlayer.Info.GetFullName(true);

			if (goalScorePlayer.DynamicInfo.Records != null)
			{
				string strOtherInfo = string.Empty;
				// Assist text is added only for a different player who is also a PC player.
				if (goalAssistPlayer != null && goalAssistPlayer!= goalScorePlayer && goalAssistPlayer.IsPCPlayer)
				{
					strOtherInfo = string.Format(LanguageManager.Instance.GetTextValue("Ingame.Goal.InfoAssistFormat"), goalAssistPlayer.Info.GetFullName(true));
				}
				
				var recordData = goalScorePlayer.DynamicInfo.Records;
				// A first goal shows the first-of-season text, which omits any assist line. With 3
				// goals in 2 matches, the format gets 3, 2, "s" and the assist on a new line.
				if (recordData.goalsScored <= 1)
				{
					m_infoLabel.text = LanguageManager.Instance.GetTextValue("Ingame.Goal.FirstOfSeason");
				}
				else
				{
					m_infoLabel.text = string.Format(LanguageManager.Instance.GetTextValue("Ingame.Goal.InfoFormat"), 
				                                recordData.goalsScored,
				                                recordData.matchesPlayed,
				                                recordData.matchesPlayed > 1 ? "s" : string.Empty,
				                                (strOtherInfo.Length > 0 ? "\n" + strOtherInfo : string.Empty));
				}
			}
			else
			{
				m_infoLabel.text = string.Empty;
			}
			

			m_duration = duration;
			m_isShowing = true;

			StartCoroutine(ShowPopup());
		}
	}

	IEnumerator ShowPopup()
	{
		m_tweenAlpha.ResetToBeginning();
		m_tweenScale.ResetToBeginning();
		m_tweenAlpha.enabled = true;
		m_tweenScale.enabled = true;
		// WaitForSeconds counts scaled game time.
		yield return new WaitForSeconds(m_duration);
		m_isShowing = false;
		m_tweenAlpha.enabled = false;
		m_tweenScale.enabled = false;
		gameObject.SetActive(false);
	}

	private void CenterPopup()
	{
		var screenPosNGUICoord = MathHelper.Convert2DTkToNGUIPosition(Camera.main.transform.localPosition, 0, m_currentResolution);
		transform.localPosition = new Vector2(screenPosNGUICoord.y, -screenPosNGUICoord.x);
	} 

	#endregion
}
