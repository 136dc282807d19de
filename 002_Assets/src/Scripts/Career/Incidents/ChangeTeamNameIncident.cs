/*
 * Only on a Yes response does triggering rename the team to the incident's text value, pay
 * incidentNumValue1 and save manager data. Any other response only runs the base trigger. The new
 * name and the formatted money are the two description arguments.
 */
using UnityEngine;

public class ChangeTeamNameIncident : Incident
{
	public ChangeTeamNameIncident()
	{
	}

	protected override void TriggerEvent(IncidentData.EIncidentResponse response)
	{
		if (response == IncidentData.EIncidentResponse.Yes) {
			CareerManager.PlayerData.SetTeamName(GetNewTeamName(), true);
			CareerManager.PlayerData.ManagerData.IncreaseMoney(GetMoney());
			CareerManager.PlayerData.SaveManagerData();
		}

		base.TriggerEvent(response);
	}

	private string GetNewTeamName()
	{
		return IncidentData.incidentTextValue;
	}

	private int GetMoney()
	{
		return (int)IncidentData.incidentNumValue1;
	}

	protected override string[] GetStringArgs()
	{
		return new string[] {GetNewTeamName(), IngameCurrencyEx.GetFormattedCurrency(GetMoney(), false)};
	}

	public override string GetInfoRowString()
	{
		// The localized prefix and the name are joined with no separator between them.
		return LanguageManager.Instance.GetTextValue("Incident.ChangeTeamNameTo") + GetNewTeamName();
	}
}
