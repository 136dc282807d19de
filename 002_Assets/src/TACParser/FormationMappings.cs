/*
 * Holds one FormationData per formation type, filled from the database by Populate, and builds
 * handlers and Formation objects from those rows on request.
 */
using System.Collections.Generic;
using UnityEngine;

public class FormationMappings
{
    private Dictionary<EFormationType, FormationData> m_mappings = new Dictionary<EFormationType, FormationData>();

    public int AvailableFormations
    {
        get { return m_mappings.Count; }
    }

    /// <summary>
    /// Dictionary.Add throws on a repeated key. Two rows resolving to the same type, such as any
    /// unknown name falling back to T442, will throw, and so will a second call.
    /// </summary>
    public bool Populate()
    {
        List<FormationData> allFormations = DatabaseManager.Instance.GetFormationData();
        for (int i = 0; i < allFormations.Count; i++)
        {
            m_mappings.Add(allFormations[i].FormationType, allFormations[i]);
        }
        return true;
    }

    public FormationDataHandler CreateHandler(EFormationType type)
    {
        FormationData data = null;
        if(m_mappings.TryGetValue(type, out data))
        {
            return new FormationDataHandler(data);
        }
        Debug.LogError("Could not create FormationDataHandler for type: " + type);
        return null;
    }

    /// <summary>
    /// Linear search by database id; an unknown id yields T442.
    /// </summary>
    public EFormationType GetFormationType(int formationId)
    {
        foreach (FormationData mapping in m_mappings.Values)
        {
            if(mapping.id == formationId)
            {
                return mapping.FormationType;
            }
        }
        return EFormationType.T442;
    }

    public EFormationType[] GetAvailableFormations()
    {
        EFormationType[] retVal = new EFormationType[m_mappings.Count];
        int index = 0;
        // Order follows the dictionary's enumeration, not the enum values.
        foreach (EFormationType type in m_mappings.Keys)
        {
            retVal[index++] = type;
        }
        return retVal;
    }

    public Formation GetFormation(EFormationType formationType)
    {
        FormationData data = null;
        if (m_mappings.TryGetValue(formationType, out data))
        {
            // Builds a new Formation on each call, reloading its role assets; an unmapped type
            // returns null.
            return data.BuildFormation();
        }
        return null;
    }
}
