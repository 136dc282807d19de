using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stacks tier prefabs upward from m_bottomCenterTransform, each one placed at the previous tier's
/// CenterTop.
/// </summary>
public class StadiumBuilder : MonoBehaviour
{
    public bool m_usePavement = true;
    public Transform m_bottomCenterTransform;
    public Transform m_pavementTransform;

    public StadiumTier m_regularTierSection;
    public StadiumTier m_bottomTierSection;
    public StadiumTier m_entryTierSection;
    public StadiumTier m_entrySeatSection;
    public StadiumTier m_connectionTierSection;
    public StadiumTier m_topTierSection;
    public StadiumPavement m_pavementPrefab;
    public StadiumPavement m_entryPavementPrefab;

    public bool m_isEntry;
    public StadiumSection.ESide m_side;

    private List<StadiumTier> m_builtTiers = new List<StadiumTier>();
    private StadiumPavement m_builtPavement;
    /// <summary>
    /// Overwritten by every Build call.
    /// </summary>
    private int m_numberOfTiers = 2;
    private Bounds m_bounds;

    public Bounds Bounds { get { return m_bounds; } }

    /// <summary>
    /// Clears out the stadium, removing all sections.
    /// </summary>
    private void Clear()
    {
        //Remove all tiers
        foreach (StadiumTier builtTier in m_builtTiers)
        {
            Destroy(builtTier.gameObject);
        }
        m_builtTiers.Clear();
        //Remove pavement
        if (m_builtPavement != null)
        {
            Destroy(m_builtPavement.gameObject);
            m_builtPavement = null;
        }
    }

    /// <summary>
    /// Builds the stadium with specified tiers. 
    /// </summary>
    /// <param name="numberOfTiers">Center tier sections are built until numberOfTiers is reached. Setting this value to 0 will ignore bottom sections, using the top section as bottom.</param>
    public void Build(int numberOfTiers)
    {
        // Clear runs first, so rebuilding never leaves tiers from an earlier Build behind.
        Clear();
        // The West side is forced to at least one tier. Other sides keep 0 or negative values,
        // which build no bottom, center or top tier.
        m_numberOfTiers = (numberOfTiers < 1 && m_side == StadiumSection.ESide.West) ? 1 : numberOfTiers;
        //We have to calculate the pavement size ourselves, since this geometry will dynamically be built
        m_bounds = new Bounds(Vector3.zero, Vector3.one); ;

        // Example, non-entry with 3 tiers: bottom, center, connection, center, connection, center,
        // top.
        Vector3 connectPoint = m_bottomCenterTransform.position;
        int currentTier = 0;
        // An entry stand uses the entry and entry-seat pieces in place of the bottom and first
        // center tier, so it counts as tier 0.
        if (m_isEntry)
        {
            connectPoint = BuildEntryTier(connectPoint);
            connectPoint = BuildEntrySeatTier(connectPoint);
            if (currentTier != m_numberOfTiers - 1)
            {
                connectPoint = BuildConnectionTier(connectPoint);
            }

            currentTier++;
        }
        else if (m_numberOfTiers > 0)
        {
            connectPoint = BuildBottomTier(connectPoint);
        }
        // A connection goes between center tiers but not after the last one.
        for (; currentTier < m_numberOfTiers; currentTier++)
        {
            connectPoint = BuildCenterTier(connectPoint);
            //Add a connection if we are not building the last tier
            if (currentTier != m_numberOfTiers - 1)
            {
                connectPoint = BuildConnectionTier(connectPoint);
            }
        }
        if (m_numberOfTiers > 0)
        {
            connectPoint = BuildTopTier(connectPoint);
        }

        //Build pavement
        if (m_usePavement)
        {
            // Pavement is placed but not sized here. ArenaBuilder stretches it later.
            BuildPavement();
        }

        //Prepare the stadiums with sides
        foreach (var section in m_builtTiers)
        {
            // Sides are applied after all tiers exist, so every built tier receives the side.
            section.SetSide(this.m_side);
        }
    }

    private void BuildPavement()
    {
        // Entry stands use their own pavement prefab.
        GameObject go = NGUITools.AddChild(gameObject, m_isEntry ? m_entryPavementPrefab.gameObject : m_pavementPrefab.gameObject);
        go.SetActive(true);
        m_builtPavement = go.GetComponent<StadiumPavement>();
        //Pavements get stretched in arena builder to a uniform look throughout the arena
        go.transform.position = m_pavementTransform.position;
    }

    private Vector3 BuildBottomTier(Vector3 connectionPoint)
    {
        return BuildTier(connectionPoint, m_bottomTierSection);
    }

    private Vector3 BuildEntryTier(Vector3 connectionPoint)
    {
        return BuildTier(connectionPoint, m_entryTierSection);
    }

    private Vector3 BuildEntrySeatTier(Vector3 connectionPoint)
    {
        return BuildTier(connectionPoint, m_entrySeatSection);
    }

    private Vector3 BuildCenterTier(Vector3 connectionPoint)
    {
        return BuildTier(connectionPoint, m_regularTierSection);
    }

    private Vector3 BuildConnectionTier(Vector3 connectionPoint)
    {
        return BuildTier(connectionPoint, m_connectionTierSection);
    }

    private Vector3 BuildTopTier(Vector3 connectionPoint)
    {
        return BuildTier(connectionPoint, m_topTierSection);
    }

    /// <summary>
    /// Instantiates the prefab as a child, records it, positions it and adds it to the bounds.
    /// Returns its top as the next connection point.
    /// </summary>
    private Vector3 BuildTier(Vector3 connectionPoint, StadiumTier prefabObject)
    {
        GameObject go = NGUITools.AddChild(gameObject, prefabObject.gameObject);
        // Activated explicitly, since the prefab may be stored inactive.
        go.SetActive(true);
        StadiumTier builtTier = go.GetComponent<StadiumTier>();
        m_builtTiers.Add(builtTier);
        builtTier.transform.position = connectionPoint;
        // Build runs before CheckBounds, so the tier's anchor points are read after it is built.
        builtTier.Build();
        CheckBounds(builtTier);
        return builtTier.CenterTop.position;
    }

    /// <summary>
    /// Checks bounds of provided tier. Adds it to inner bounds.
    /// </summary>
    /// <param name="newStadiumTier"></param>
    private void CheckBounds(StadiumTier newStadiumTier)
    {
        //Get the bounds of this section
        m_bounds.Encapsulate(newStadiumTier.CenterBottom.position);
        // Only the four center anchor points are encapsulated, so geometry beyond them is not
        // included in the bounds.
        m_bounds.Encapsulate(newStadiumTier.CenterLeft.position);
        m_bounds.Encapsulate(newStadiumTier.CenterRight.position);
        m_bounds.Encapsulate(newStadiumTier.CenterTop.position);
    }

    /// <summary>
    /// Collects all created seat sections into one list.
    /// </summary>
    /// <returns></returns>
    public List<StadiumSection> GetSeatSections()
    {
        List<StadiumSection> sectionList = new List<StadiumSection>();
        foreach (StadiumTier stadiumTier in m_builtTiers)
        {
            sectionList.AddRange(stadiumTier.SeatSections);
        }
        return sectionList;
    }

    /// <summary>
    /// Collects all created billboard sections into one list.
    /// </summary>
    /// <returns></returns>
    public List<StadiumBillboardSection> GetBillboardSections()
    {
        List<StadiumBillboardSection> sectionList = new List<StadiumBillboardSection>();
        foreach (StadiumTier stadiumTier in m_builtTiers)
        {
            sectionList.AddRange(stadiumTier.BillboardSections);
        }
        return sectionList;
    }

    /// <summary>
    /// Collects all created pavement sections into one list
    /// </summary>
    /// <returns></returns>
    public List<StadiumPavement> GetPavementSections()
    {
        List<StadiumPavement> sectionList = new List<StadiumPavement>();
        // The stand's own pavement comes first, followed by any pavements inside the tiers.
        if (m_builtPavement != null)
        {
            sectionList.Add(m_builtPavement);
        }
        foreach (StadiumTier stadiumTier in m_builtTiers)
        {
            sectionList.AddRange(stadiumTier.PavementSections);
        }
        return sectionList;
    }

    /// <summary>
    /// Collects all created colored sections into one list.
    /// </summary>
    /// <returns></returns>
    public List<StadiumColoredSection> GetColoredSections()
    {
        List<StadiumColoredSection> sectionList = new List<StadiumColoredSection>();
        foreach (StadiumTier stadiumTier in m_builtTiers)
        {
            sectionList.AddRange(stadiumTier.ColoredSections);
        }
        return sectionList;
    }
}
