/// <summary>
/// A club bids for one of the squad's players: on yes he is sold for his value, as a player who wants to leave goes.
/// </summary>
public class SellPlayersIncident : LosePlayerIncident
{
}
