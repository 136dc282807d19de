/// <summary>
/// How many players of a position the shop offers.
/// </summary>
public class PlayerShopIndex
{
    public string formationData { get; set; }
    public int numPlayers { get; set; }
}
