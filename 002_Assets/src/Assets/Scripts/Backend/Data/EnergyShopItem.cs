/// <summary>
/// An energy item: energy for the team, full energy or injury protection for some rounds.
/// </summary>
public class EnergyShopItem : RealShopItem
{
    public float energyGain { get; set; }
    public int fullEnergyBoostNumRounds { get; set; }
    public int injuryProtectionNumRounds { get; set; }

    /// <summary>
    /// Gives the team the item's energy.
    /// </summary>
    public void ApplyTeamModifications(PlayerTeam team)
    {
        // energyGain is in percent: 25 raises team energy by 0.25.
        team.IncreaseTeamEnergy(energyGain * 0.01f);
    }
}
