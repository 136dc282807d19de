using UnityEngine;

/// <summary>
/// A club bids for one of the squad's players: on yes he is sold for his value.
/// </summary>
public class SellPlayersIncident : Incident
{
	private PlayerData m_player;

	public SellPlayersIncident()
	{
	}

	public override bool Setup()
	{
		var players = CareerManager.PlayerData.Team.Players.FindAll(p => !p.isYouthPlayer);
		m_player = players.Count > 0 ? players[Random.Range(0, players.Count)] : null;
		return m_player != null;
	}

	protected override void TriggerEvent(IncidentData.EIncidentResponse response)
	{
		if (m_player == null)
			Setup();

		if (m_player != null) {
			CareerManager.PlayerData.ManagerData.IncreaseMoney(m_player.value);
			CareerManager.PlayerData.Team.RemoveTeamPlayer(m_player);
			CareerManager.PlayerData.SaveManagerData();
		}
		base.TriggerEvent(response);
	}

	protected override string[] GetStringArgs()
	{
		return new string[] {m_player != null ? m_player.GetFullName() : string.Empty};
	}
}
