/*
 * Fills the career overview's team panel: the name, a recent win-loss record placed just after the
 * name, money, the offence, defence and overall ratings with stars, and the starting eleven's
 * energy bar. Setup draws everything once from the given player data and team. While the panel is
 * enabled, its handlers keep the money current and replay the energy bar after an energy incident.
 * GetRecordString reads CareerManager.CompleteFixtures directly rather than the data passed to
 * Setup.
 */
using System.Collections.Generic;
using System.Text;

using UnityEngine;

/// <summary>
/// Specific overview for a player career
/// which gives general information about their team
/// </summary>
public class UIPlayerOverview : MonoBehaviour
{
    public UILabel m_teamNameLabel;
    public UILabel m_recordLabel;
    public UILabel m_moneyLabel;
    public UILabel m_ovrSkillLabel;
    public UILabel m_offSkillLabel;
    public UILabel m_defSkillLabel;

    public string m_defenceKey = "TeamDisplay.Defence";
    public string m_offenceKey = "TeamDisplay.Offence";
    public string m_overallKey = "TeamDisplay.Overall";
    public string m_filledStarSpriteName = "CAREER_OVERVIEW_star";
    public string m_emptyStarSpriteName = "CAREER_OVERVIEW_star_black";

    public float m_recordLabelPadding = 20.0f;

    public List<UISprite> m_ratingStars;

    /// <summary>
    /// The number of results GetRecordString shows; missing results are padded with "-".
    /// </summary>
    public int m_recordLength = 5;

    public UIEnergyBar m_energyBar;

    private void OnEnable()
    {
        if (CareerManager.PlayerData != null && CareerManager.PlayerData.ManagerData != null)
        {
            CareerManager.PlayerData.ManagerData.OnMoneyChanged += OnMoneyChanged;
        }
		Incident.OnIncidentTriggered += OnIncidentTriggered;
    }

    private void OnDisable()
    {
        if (CareerManager.PlayerData != null && CareerManager.PlayerData.ManagerData != null)
        {
            CareerManager.PlayerData.ManagerData.OnMoneyChanged -= OnMoneyChanged;
        }
		Incident.OnIncidentTriggered -= OnIncidentTriggered;
    }

    public void Setup(CareerPlayerData playerData, PlayerTeam team)
    {
        m_teamNameLabel.text = playerData.teamName;
		m_moneyLabel.text = IngameCurrencyEx.GetFormattedCurrency(playerData.ManagerData.money, playerData.ManagerData.money < 100000000);

		m_recordLabel.text = GetRecordString(); 
		// The record sits m_recordLabelPadding after the team name's printed width: a name at x 0
		// printed 180 wide with padding 20 puts the record at x 200.
		float recordLabelX = m_teamNameLabel.transform.localPosition.x + m_teamNameLabel.printedSize.x + m_recordLabelPadding;
		m_recordLabel.transform.localPosition = new Vector3(recordLabelX, m_recordLabel.transform.localPosition.y, m_recordLabel.transform.localPosition.z);

        LanguageManager languageManager = LanguageManager.Instance;

        SetupRatingStars(team, languageManager);
        m_energyBar.SetLevel(team.GetTeamStart11EnergyLevel(), true);
    }

    private void SetupRatingStars(PlayerTeam team, LanguageManager languageManager)
    {
        // Integer division spreads the stars over 0..70. With 5 stars the tick is 14 and star i
        // fills when the skill exceeds 14*i, so skill 30 fills stars 0, 1 and 2 (thresholds 0, 14
        // and 28). Any skill above 0 fills the first star.
        int teamSkillLevel = team.GetTeamSkillLevel(true);

        // setup text
        m_offSkillLabel.text = languageManager.GetTextValue(m_offenceKey) + ": [" + NGUIText.EncodeColor(Color.yellow) + "]" + team.GetTeamOffenseLevel(true) + "[-] ";
        m_defSkillLabel.text = languageManager.GetTextValue(m_defenceKey) + ": [" + NGUIText.EncodeColor(Color.yellow) + "]" + team.GetTeamDefenseLevel(true) + "[-] ";
        m_ovrSkillLabel.text = languageManager.GetTextValue(m_overallKey) + ": [" + NGUIText.EncodeColor(Color.yellow) + "]" + teamSkillLevel + "[-]";
    
        // setup stars
        int starTick = 70 / m_ratingStars.Count;
        for (int i = 0; i < m_ratingStars.Count; i++)
        {
            if (teamSkillLevel > (starTick * i))
                m_ratingStars[i].spriteName = m_filledStarSpriteName;
            else
                m_ratingStars[i].spriteName = m_emptyStarSpriteName;
        }
    }

    public string GetRecordString()
    {
        StringBuilder recordString = new StringBuilder();

        Fixtures fixture;
        int recordChanged = 0;
        // Walks from the end of the list toward the start, counting only finished rounds that have
        // a player match; Insert(0) keeps the oldest result on the left.
        for (int i = CareerManager.CompleteFixtures.Count - 1; i >= 0; i--)
        {
            fixture = CareerManager.CompleteFixtures[i];

            if (fixture.roundOver && fixture.PlayerMatch != null)
            {
                MatchUp match = fixture.PlayerMatch;

                // Level goals together with level penalty scores make a draw. Otherwise the
                // player's side wins if it leads on goals or on penalties, whether it plays home
                // or away, and anything else counts as a loss.
                if (match.homeTeamScore == match.awayTeamScore && match.homeTeamPenaltyScore == match.awayTeamPenaltyScore)
                {
                    recordString.Insert(0, "D");
                }
                else if (fixture.PlayerMatch.MatchUpType == MatchUp.EMatchUpType.HomeTeamPC &&
                    (fixture.PlayerMatch.homeTeamScore > fixture.PlayerMatch.awayTeamScore || fixture.PlayerMatch.homeTeamPenaltyScore > fixture.PlayerMatch.awayTeamPenaltyScore) ||
                    fixture.PlayerMatch.MatchUpType == MatchUp.EMatchUpType.AwayTeamPC &&
                    (fixture.PlayerMatch.awayTeamScore > fixture.PlayerMatch.homeTeamScore || fixture.PlayerMatch.awayTeamPenaltyScore > fixture.PlayerMatch.homeTeamPenaltyScore))
                {
                    recordString.Insert(0, "[00FF00]W[-]");
                }
                else
                {
                    recordString.Insert(0, "[FF0000]L[-]");
                }

                recordChanged++;
                // Stops as soon as m_recordLength results are collected, skipping the padding.
                if (recordChanged >= m_recordLength) return recordString.ToString();
            }
        }

        // Example: m_recordLength 5 with an older win and a newer loss gives "---" followed by the
        // green W and then the red L.
        for (int i = 0; i < (m_recordLength - recordChanged); i++)
        {
            recordString.Insert(0, "-");
        }

        return recordString.ToString();
    }

    #region ForceEvents
    private void OnMoneyChanged(int currentAmount)
    {
		m_moneyLabel.text = IngameCurrencyEx.GetFormattedCurrency(currentAmount, currentAmount < 100000000);
    }

    private void OnIncidentTriggered(IncidentData.EIncidentType type)
    {
        // Only energy incidents refresh the bar, resetting and replaying its animation toward the
        // starting eleven's new level.
        if (type == IncidentData.EIncidentType.EnergyEvent && CareerManager.PlayerData != null)
        {
            m_energyBar.SetLevel(CareerManager.PlayerData.Team.GetTeamStart11EnergyLevel(), false);
            m_energyBar.ResetAnimation();
            m_energyBar.Play();
        }
    }
    #endregion
}
