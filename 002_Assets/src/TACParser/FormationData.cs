/*
 * Holds one formation row stored through SimpleSQL and turns it into a Formation. On first access
 * to Indices, the positions string is parsed: semicolons separate pitch indices, and commas
 * separate the position entries within each one. While parsing, MaxColumns records the largest
 * entry count found. BuildFormation walks those indices, loads a role asset for each one's first
 * position, and passes the parsed result to the Formation, while FormationType maps the name text
 * to an enum.
 */
using SimpleSQL;
using UnityEngine;
using System.Collections.Generic;

public class FormationData
{
    [PrimaryKey]
    public int id { get; set; }
    public string name { get; set; }
    public int requiredLevel { get; set; }
    public string positions { get; private set; }

    /// <summary>
    /// Recomputed from name on every read rather than stored, so it always follows the current
    /// name.
    /// </summary>
    public EFormationType FormationType { get { return GetTypeFromName(name); } }

    [Ignore]
    public List<IndexData> Indices
    {
        get
        {
            // Parsing runs on the first read only; later reads return the cached list.
            if (this.m_indices == null)
            {
                this.ReadIndices();
            }
            return this.m_indices;
        }
    }
    [Ignore]
    public int MaxColumns { get; private set; }

    private TextAsset tacticData;

    private List<IndexData> m_indices;

    public class IndexData
    {
        public byte pitchIndex;
        public List<EFormationPosition> positions = new List<EFormationPosition>();

        public IndexData()
        { }

        public IndexData(int pitchIndex, string positions)
        {
            this.pitchIndex = (byte)pitchIndex;
            this.ReadPositions(positions);
        }

        public bool ReadPositions(string positionsString)
        {
            // On empty input nothing is added; the constructor discards the false result, so the
            // entry simply has no positions.
            if (string.IsNullOrEmpty(positionsString))
            {
                Debug.LogError("Role positions can not be null!");
                return false;
            }
            string[] split = System.Convert.ToString(positionsString).Split(new char[]
                         {
                    ','
                         });
            string[] array = split;
            for (int i = 0; i < array.Length; i++)
            {
                string position = array[i];
                this.positions.Add(FormationPositionHelper.ParseFormationPosition(position));
            }
            return true;
        }

        /// <summary>
        /// A column of -1 matches the position anywhere in the list. Otherwise only that exact
        /// column counts, and a column past the end gives false. With positions [a, b], column 1
        /// matches b, but column 2 matches nothing.
        /// </summary>
        public bool Contains(EFormationPosition position, int columnIndex = -1)
        {
            if(columnIndex == -1)
            {
                return positions.Contains(position);
            }
            if(columnIndex >= positions.Count)
            {
                return false;
            }
            return positions[columnIndex] == position;
        }
    }

    public bool ReadIndices()
    {
        this.m_indices = new List<IndexData>();
        // For "a;b,c" this gives two entries: pitch index 0 with one position and pitch index 1
        // with two positions, leaving MaxColumns at 2.
        string[] split = (positions.Split(';'));
        for (int i = 0; i < split.Length; i++)
        {
            string pitchIndex = split[i];
            IndexData newData = new IndexData(i, pitchIndex);
            this.m_indices.Add(newData);
            this.MaxColumns = Mathf.Max(this.MaxColumns, newData.positions.Count);
        }
        return true;
    }

    public static TextAsset GetFormationRoleData(EFormationPosition position)
    {
        // The asset path is the enum member's name under tactics/FormationRoles in Resources; a
        // missing asset is logged and null is returned.
        TextAsset textAsset = Resources.Load("tactics/FormationRoles/" + position.ToString()) as TextAsset;
        if (textAsset == null)
        {
            Debug.LogError("Formation role data could not be loaded! path: tactics/FormationRoles/" + position.ToString());
        }
        return textAsset;
    }

    public Formation BuildFormation()
    {
        Formation formation = new Formation(name);
        foreach (FormationData.IndexData current in Indices)
        {
            // Entries with pitch index 10 get no role data. For every other entry, only its first
            // listed position chooses the asset.
            if (current.pitchIndex != 10)
            {
                TextAsset formationRoleData = GetFormationRoleData(current.positions[0]);
                formation.UpdatePositionData(current.pitchIndex, TACParser.LoadFormationRoleAsset(formationRoleData));
            }
        }
        return formation;
    }

    /// <summary>
    /// Comparisons are exact and case-sensitive, so "4-4-2(d)" would not match. Unknown or null
    /// names log an error and fall back to T442.
    /// </summary>
    public static EFormationType GetTypeFromName(string name)
    {
        if (name == "3-5-2")
        {
            return EFormationType.T352;
        }
        if (name == "3-4-3")
        {
            return EFormationType.T343;
        }
        if (name == "3-4-1-2")
        {
            return EFormationType.T3412;
        }
        if (name == "4-4-2")
        {
            return EFormationType.T442;
        }
        if (name == "4-4-2(D)")
        {
            return EFormationType.T442D;
        }
        if (name == "4-3-3")
        {
            return EFormationType.T433;
        }
        if (name == "4-5-1")
        {
            return EFormationType.T451;
        }
        if(name == "4-2-4")
        {
            return EFormationType.T424;
        }
        if (name == "4-2-3-1")
        {
            return EFormationType.T4231;
        }
        if (name == "5-3-2")
        {
            return EFormationType.T532;
        }
        if (name == "5-2-3")
        {
            return EFormationType.T523;
        }
        if (name == "5-4-1")
        {
            return EFormationType.T541;
        }
        if (name == "1-5-3-1")
        {
            return EFormationType.T1531;
        }
        if (name == "2-3-1-4")
        {
            return EFormationType.T2314;
        }

        Debug.LogError("Failed to parse formation name " + name);
        return EFormationType.T442;
    }

}
