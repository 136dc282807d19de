/*
 * Only on a Yes response does triggering set the team's home colour to the incident's text value,
 * pay incidentNumValue1 and save manager data. Any other response only runs the base trigger. The
 * colour text and the formatted money are the two description arguments.
 */
using UnityEngine;

public class ChangeColorIncident : Incident
{
	public ChangeColorIncident()
	{
	}

	protected override void TriggerEvent(IncidentData.EIncidentResponse response)
	{
		if (response == IncidentData.EIncidentResponse.Yes) {
			CareerManager.PlayerData.Team.SetTeamHomeColor(GetNewTeamColor(), true);
			CareerManager.PlayerData.ManagerData.IncreaseMoney(GetMoney());
			CareerManager.PlayerData.SaveManagerData();
		}

		base.TriggerEvent(response);
	}

	private string GetNewTeamColor()
	{
		return IncidentData.incidentTextValue;
	}

	private int GetMoney()
	{
		return (int)IncidentData.incidentNumValue1;
	}

	protected override string[] GetStringArgs()
	{
		return new string[] {GetNewTeamColor(), IngameCurrencyEx.GetFormattedCurrency(GetMoney(), false)};
	}

	public override string GetInfoRowString()
	{
		// The localized prefix and the colour are joined with no separator between them.
		return LanguageManager.Instance.GetTextValue("Incident.ChangeTeamColorTo") + GetNewTeamColor();
	}
}
