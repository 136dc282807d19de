/*
 * Displays one match result row and lets its two team-name labels size themselves against another
 * label through their LabelMatchSize components. Score labels are optional; the team-name labels
 * are not.
 */
using UnityEngine;

public class UIStandingResultRow : MonoBehaviour
{
	public UILabel m_homeTeamLabel;
	public UILabel m_awayTeamLabel;
	public UILabel m_homeTeamScoreLabel;
	public UILabel m_awayTeamScoreLabel;
	public UILabel m_scoreLabel;

	/**
	 * Initializes a row in the table with home- and away Team and scores.
	 */
	public void Initialize( MatchUp match )
	{
		m_homeTeamLabel.text = match.HomeTeam.name;
		m_awayTeamLabel.text = match.AwayTeam.name;
		if( m_homeTeamScoreLabel != null )
		{
			m_homeTeamScoreLabel.text = match.homeTeamScore.ToString();
		}
		if( m_awayTeamScoreLabel != null )
		{
			m_awayTeamScoreLabel.text = match.awayTeamScore.ToString();
		}
		if( m_scoreLabel != null )
		{
			// Produces the combined form, so scores 2 and 1 give "2-1".
			m_scoreLabel.text = match.homeTeamScore + "-" + match.awayTeamScore;
		}
	}

	public float GetLabelHeight( )
	{
		return GetMinLabel( ).printedSize.y;
	}

	public UILabel GetMinLabel()
	{
		// Picks the label with the smaller printed height; on a tie the away label is returned.
		if( m_homeTeamLabel.printedSize.y < m_awayTeamLabel.printedSize.y )
		{
			return m_homeTeamLabel;
		} else 
		{
			return m_awayTeamLabel;
		}
	}

	public void AdaptToLabelSize( UILabel label )
	{
		LabelMatchSize labelMatchSize = m_homeTeamLabel.GetComponent<LabelMatchSize>();
		if( labelMatchSize != null )
		{
			// Points both team-name labels at the given label and calls Update directly, so the
			// match runs now rather than waiting for the next frame.
			labelMatchSize.m_matchLabel = label;
			labelMatchSize.Update();
		} else
		{
			Debug.LogError( "Label is missing LabelMatchSize component!");
		}
		labelMatchSize = m_awayTeamLabel.GetComponent<LabelMatchSize>();
		if( labelMatchSize != null )
		{
			labelMatchSize.m_matchLabel = label;
			labelMatchSize.Update();
		} else
		{
			Debug.LogError( "Label is missing LabelMatchSize component!");
		}
	}

	public void StopAdapting()
	{
		LabelMatchSize labelMatchSize;
		// Only the currently shorter label stops matching; the other keeps its m_matchLabel.
		UILabel minLabel = GetMinLabel();
		if( minLabel == m_homeTeamLabel )
		{
			labelMatchSize = m_homeTeamLabel.GetComponent<LabelMatchSize>();
			if( labelMatchSize != null )
			{
				labelMatchSize.m_matchLabel = null;
			}
		} else
		{
			labelMatchSize = m_awayTeamLabel.GetComponent<LabelMatchSize>();
			if( labelMatchSize != null )
			{
				labelMatchSize.m_matchLabel = null;
			}
		}
	}
}
