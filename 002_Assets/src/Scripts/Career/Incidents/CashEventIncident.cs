/*
 * Applies a one-off money change, read from incidentNumValue1, to the manager when the incident is
 * triggered, and saves manager data before the base trigger runs. The same value feeds the
 * formatted description argument and a signed info-row string.
 */
using UnityEngine;

public class CashEventIncident : Incident
{
	public CashEventIncident()
	{
	}

	protected override void TriggerEvent(IncidentData.EIncidentResponse response)
	{
		int money = GetMoney();

		// A positive value goes to IncreaseMoney. Zero and negative values go to DecreaseMoney and
		// are passed as the raw value, sign included.
		if (money > 0)
			CareerManager.PlayerData.ManagerData.IncreaseMoney(money);
		else
			CareerManager.PlayerData.ManagerData.DecreaseMoney(money);

		CareerManager.PlayerData.SaveManagerData();
		base.TriggerEvent(response);
	}

	public override void GotResponse(IncidentData.EIncidentResponse response)
	{
		base.GotResponse(response);
	}

	private int GetMoney()
	{
		return (int)IncidentData.incidentNumValue1;
	}

	protected override string[] GetStringArgs()
	{
		return new string[] {IngameCurrencyEx.GetFormattedCurrency(GetMoney(), false)};
	}

	public override string GetInfoRowString()
	{
		int moneyChange = GetMoney();

		// The sign is written apart from the magnitude, so -500 gives "- 500" and 0 gives "+ 0".
		return (moneyChange < 0 ? "- " : "+ ") + Mathf.Abs(moneyChange);
	}

	public override string GetIconSpriteName()
	{
		return "CAREER_OVERVIEW_icon_money";
	}
}
