/*
 * Turns incidentNumValue1, a percentage, into a fraction and raises or lowers team energy by it
 * when triggered, then saves all player data. The fraction is the description argument, while the
 * info row shows the whole percentage with its sign.
 */
using UnityEngine;

public class EnergyEventIncident : Incident
{
	public EnergyEventIncident()
	{
	}

	protected override void TriggerEvent(IncidentData.EIncidentResponse response)
	{
		PlayerTeam team = CareerManager.PlayerData.Team;
		float energyModificationFactor = GetEnergyModificationFactor();
		// Zero counts as a decrease.
		bool increase = energyModificationFactor > 0;

		if (increase)
			team.IncreaseTeamEnergy(energyModificationFactor);
		else
			team.DecreaseTeamEnergy(energyModificationFactor);

		CareerManager.PlayerData.Save();
		base.TriggerEvent(response);
	}

	private float GetEnergyModificationFactor()
	{
		// For example, -15 becomes -0.15.
		return IncidentData.incidentNumValue1 / 100f;
	}

	protected override string[] GetStringArgs()
	{
		return new string[] {GetEnergyModificationFactor().ToString()};
	}

	public override string GetInfoRowString()
	{
		// The raw value is cast to int, so 12.7 shows as "+12%".
		int energyModificationFactor = (int)IncidentData.incidentNumValue1;
		string sign = energyModificationFactor < 0 ? "-" : "+";
		return sign + Mathf.Abs(energyModificationFactor) + "%";
	}

	public override string GetIconSpriteName()
	{
		return "CAREER_OVERVIEW_icon_battery";
	}
}
