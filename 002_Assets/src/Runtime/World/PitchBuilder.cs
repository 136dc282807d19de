/*
 * When it wakes, chooses a pitch type and sets the grass sprite from the matching mapping. It then
 * hands the pitch collider's bounds to the pitch UI. Finally it gives every billboard slot in
 * every row a random name from the list for that slot's size. Names are drawn from per-size pools
 * shared across rows, so a name repeats only after its pool runs dry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PitchBuilder : MonoBehaviour
{
    public enum EPitchType
    {
        A,
        A1,
        A2,
        B,
        B1,
        B2,
        C,
        C1,
        C2,
        TypeCount
    }

    [Serializable]
    public class PitchTypeMapping
    {
        public EPitchType type;
        public string grassSpriteName = string.Empty;
    }

    public List<PitchTypeMapping> m_pitchMappings = new List<PitchTypeMapping>();

    public BoxCollider m_pitchBounds;
    public tk2dTiledSprite m_grassSprite;
    public UIPitch m_uiPitch;

    public List<string> m_smallBillboards = new List<string>();
    public List<string> m_mediumBillboards = new List<string>();
    public List<string> m_largeBillboards = new List<string>();
    public List<string> m_extraLargeBillboards = new List<string>();
    public List<PitchBillboardRow> m_billboardRows = new List<PitchBillboardRow>();

    // Use this for initialization
    void Awake()
    {
        // Without a team manager, the grass sprite is left as it is.
        if(TeamManager.HasInstance)
        {
            // An int Random.Range excludes its maximum, so the random pick covers A through C1.
            EPitchType currentPitchType = EPitchType.A;
            //Check for stadium overrides first
            if (TeamManager.HasInstance && TeamManager.Instance.m_useStadiumOverrides)
            {
                currentPitchType = TeamManager.Instance.PitchType;
            }
            else
            {
                //Not, just pick one at random
                currentPitchType = (EPitchType) UnityEngine.Random.Range(0, (int)EPitchType.C2);
            }

            // With no mapping for the chosen type, the grass sprite keeps its current sprite.
            PitchTypeMapping mapping = m_pitchMappings.Find(p => p.type == currentPitchType);
            if (mapping != null)
            {
                this.m_grassSprite.SetSprite(mapping.grassSpriteName);
            }
        }

		if(m_uiPitch != null)
		{
            // The bounds are read from the collider before it is disabled.
            m_uiPitch.SetPitchBounds(this.m_pitchBounds.bounds);
            //Disable the pitch box collider after it has been used
            m_pitchBounds.enabled = false;
		}

		//Setup billboards:
		List<string> availableSmallBillboards = new List<string>();
		List<string> availableMediumBillboards = new List<string>();
		List<string> availableLargeBillboards = new List<string>();
		List<string> availableExtraLargeBillboards = new List<string>();

		// The four pools live outside the loop, so draws in one row affect the next. For example,
		// with three small names and five small slots, the first three slots get distinct names,
		// the pool refills, and slots four and five get two different names from the fresh pool.
		foreach (PitchBillboardRow row in m_billboardRows)
		{
			foreach (PitchBillboardRow.BillboardMapping mapping in row.m_mappings)
			{
				if (mapping.size == PitchBillboardRow.EPitchBillboardSize.Small)
				{
					if (availableSmallBillboards.Count == 0)
					{
						availableSmallBillboards.AddRange(m_smallBillboards);
					}
					string billboardName = GetRandomBillboardName(availableSmallBillboards);
					// Remove drops only the first matching entry, so a name listed twice can be
					// drawn twice per pass; when the configured list is empty, the empty string is
					// drawn and nothing is removed.
					availableSmallBillboards.Remove(billboardName);
					mapping.sprite.SetSprite(billboardName);
				}
				else if (mapping.size == PitchBillboardRow.EPitchBillboardSize.Medium)
				{
					if (availableMediumBillboards.Count == 0)
					{
						availableMediumBillboards.AddRange(m_mediumBillboards);
					}
					string billboardName = GetRandomBillboardName(availableMediumBillboards);
					availableMediumBillboards.Remove(billboardName);
					mapping.sprite.SetSprite(billboardName);
				}
				else if (mapping.size == PitchBillboardRow.EPitchBillboardSize.Large)
				{
					if (availableLargeBillboards.Count == 0)
					{
						availableLargeBillboards.AddRange(m_largeBillboards);
					}
					string billboardName = GetRandomBillboardName(availableLargeBillboards);
					availableLargeBillboards.Remove(billboardName);
					mapping.sprite.SetSprite(billboardName);
				}
				else if (mapping.size == PitchBillboardRow.EPitchBillboardSize.ExtraLarge)
				{
					if (availableExtraLargeBillboards.Count == 0)
					{
						availableExtraLargeBillboards.AddRange(m_extraLargeBillboards);
					}
					string billboardName = GetRandomBillboardName(availableExtraLargeBillboards);
					availableExtraLargeBillboards.Remove(billboardName);
					mapping.sprite.SetSprite(billboardName);
				}
			}
		}
    }

    private string GetRandomBillboardName(List<string> billboardNames)
    {
        // Returns string.Empty for a null or empty list; otherwise it uses an int Range index,
        // which is always below Count.
        if (billboardNames == null || billboardNames.Count == 0)
        {
            return string.Empty;
        }

        return billboardNames[UnityEngine.Random.Range(0, billboardNames.Count)];
    }
}
