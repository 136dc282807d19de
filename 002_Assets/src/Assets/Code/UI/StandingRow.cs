/*
 * Fills one standings table row: the team name plus played, win, draw, loss and point counts as
 * text, with all six labels in the given color.
 */
using UnityEngine;

public class UIStandingRow : MonoBehaviour
{
	public UILabel m_teamLabel;
	public UILabel m_playedLabel;
	public UILabel m_winsLabel;
	public UILabel m_drawLabel;
	public UILabel m_lossesLabel;
	public UILabel m_pointsLabel;

	/**
	 * Initializes a row in the table with team name and stats.
	 */
	public void Initialize( string teamName, int played, int wins, int draws,
							int losses, int points, Color textColor)
	{
		// All six labels must be assigned; none is null-checked.
		m_teamLabel.text = teamName;
		m_playedLabel.text = played.ToString();
		m_winsLabel.text = wins.ToString();
		m_drawLabel.text = draws.ToString();
		m_lossesLabel.text = losses.ToString();
		m_pointsLabel.text = points.ToString();

		m_teamLabel.color = textColor;
		m_playedLabel.color = textColor;
		m_winsLabel.color = textColor;
		m_drawLabel.color = textColor;
		m_lossesLabel.color = textColor;
		m_pointsLabel.color = textColor;
	}
}
