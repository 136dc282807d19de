using SimpleSQL;

/// <summary>
/// The stadium of a division: tiers, crowd fullness and banners.
/// </summary>
public class StadiumData
{
    /// <summary>
    /// How the home team's shirt colour dyes the stadium.
    /// </summary>
    public enum EVisualChanges
    {
        None,
        StadiumColor,
        StadiumColorAndSeatColor
    }

    [PrimaryKey]
    public int id { get; set; }
    public int tierMin { get; set; }
    public int tierMax { get; set; }
    public float crowdFullnessMin { get; set; }
    public float crowdFullnessMax { get; set; }
    public float bannerAmount { get; set; }
    public EVisualChanges visualChanges { get; set; }

    public int GetNumTiers()
    {
        // Max keeps the range valid if tierMax is below tierMin. The +1 is needed because the int
        // Random.Range excludes its top: 2 and 4 give 2, 3 or 4.
        return UnityEngine.Random.Range(tierMin, UnityEngine.Mathf.Max(tierMin, tierMax) + 1);
    }

    public float GetCrowdFullness()
    {
        // The float Random.Range includes both ends.
        return UnityEngine.Random.Range(crowdFullnessMin, crowdFullnessMax);
    }

    public float GetBannerAmount()
    {
        return bannerAmount;
    }
}
