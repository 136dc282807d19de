/*
 * Setup caches the cup and queues a sound one second later. It succeeds only if the cup exists and
 * the base setup passes. Triggering pays the cup-win amount from the database and saves manager
 * data.
 */
using UnityEngine;

public class CupWonInfoIncident : Incident
{
	private Competition cupCompetition;

	public CupWonInfoIncident()
	{
	}

	public override bool Setup()
	{
		cupCompetition = CareerManager.GetCompetition(RelevantCompetitionId);
		// The sound is queued before the null check, so it plays even when Setup returns false.
		Delayer.Delay(1.0f, () => MenuSounds.Play(MenuSounds.ESound.ShopPurchasePlayer));
		// Because of the short-circuit, base.Setup runs only when the cup was found.
		return cupCompetition != null && base.Setup();
	}

	protected override void TriggerEvent(IncidentData.EIncidentResponse response)
	{
		CareerManager.PlayerData.ManagerData.IncreaseMoney(GetEarnings());
		CareerManager.PlayerData.SaveManagerData();
		base.TriggerEvent(response);
	}

	private int GetEarnings()
	{
		return DatabaseManager.Instance.GetCupWinAmount(RelevantCompetitionId);
	}

	protected override string[] GetStringArgs()
	{
		if (cupCompetition != null)
			return new string[] {cupCompetition.CompetitionData.FormattedName, IngameCurrencyEx.GetFormattedCurrency(GetEarnings(), false)};

		return new string[0];
	}
}
