using SimpleSQL;

/// <summary>
/// The stadium of a division: tiers, crowd fullness and banners.
/// </summary>
public class StadiumData
{
    [System.Flags]
    public enum EVisualChanges
    {
        None = 0,
        Floodlights = 1,
        Roof = 2,
        Scoreboard = 4
    }

    [PrimaryKey]
    public int id { get; set; }
    public int tierMin { get; set; }
    public int tierMax { get; set; }
    public float crowdFullnessMin { get; set; }
    public float crowdFullnessMax { get; set; }
    public int bannerAmount { get; set; }
    public EVisualChanges visualChanges { get; set; }

    public int GetNumTiers()
    {
        return UnityEngine.Random.Range(tierMin, tierMax + 1);
    }

    public float GetCrowdFullness()
    {
        return UnityEngine.Random.Range(crowdFullnessMin, crowdFullnessMax);
    }

    public int GetBannerAmount()
    {
        return bannerAmount;
    }
}
