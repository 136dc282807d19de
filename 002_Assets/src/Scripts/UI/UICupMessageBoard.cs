using System.Xml.Serialization;
using UnityEngine;

[ConsiderRemovingClass]
public class UICupMessageBoard : MonoBehaviour
{
	/// <summary>
	/// Winning message key
	/// </summary>
	public string				m_cupWinMessageKey = "CupFinalMessage.CupWin";

	/// <summary>
	/// Team unlock message key
	/// </summary>
	public string				m_unlockTeamFormatKey = "CupFinalMessage.TeamUnlockedFormat";

	/// <summary>
	/// Title label
	/// </summary>
	public UILabel				m_titleLabel;

	/// <summary>
	/// Unlock message label
	/// </summary>
	public UILabel				m_unlockMessageLabel;

	/// <summary>
	/// Scaler for win animation
	/// </summary>
	public UIPingPongTweener	m_winScaler;

	/// <summary>
	/// Win sound
	/// </summary>
	public PlayableSoundObject	m_winnerSound;

	private void OnEnable()
	{
		// Both labels start hidden every time the board is enabled.
		m_unlockMessageLabel.gameObject.SetActive(false);
		m_titleLabel.gameObject.SetActive(false);
	}
	
	private void OnDisable()
	{
		// StopBouncing also restores the scaler's original scale.
		m_winScaler.StopBouncing();
	}
}
