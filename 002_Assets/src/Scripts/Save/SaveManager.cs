using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Named saves: each name gathers the SaveData parts its callers add, and is kept as a string (a JSON object of
/// each part's name and JSON) in a file of that name under the persistent data path.
/// </summary>
public class SaveManager
{
    private static SaveManager s_instance = null;

    /// <summary>
    /// Each save name maps to its parts. Parts of one save sharing a name overwrite each other in
    /// the table: the last written is kept.
    /// </summary>
    private Dictionary<string, List<SaveData>> m_references = new Dictionary<string, List<SaveData>>();

    public static SaveManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new SaveManager();
            }

            return s_instance;
        }
    }

    public void AddReference(string saveName, SaveData data)
    {
        if (!m_references.ContainsKey(saveName))
        {
            m_references[saveName] = new List<SaveData>();
        }

        // The same part added twice is listed, and written, twice.
        m_references[saveName].Add(data);
    }

    public void RemoveReference(string saveName, SaveData data)
    {
        if (m_references.ContainsKey(saveName))
        {
            // Removes the first match only; the name's list stays even when it is empty.
            m_references[saveName].Remove(data);
        }
    }

    /// <summary>
    /// The save string of every part of the save that could write itself.
    /// </summary>
    public string GetSaveData(string saveName)
    {
        Hashtable table = new Hashtable();

        foreach (SaveData data in GetReferences(saveName))
        {
            string json;

            if (data.Write(out json))
            {
                // Each part's JSON goes in as a string inside the outer JSON, so reading decodes
                // twice.
                table[data.Name] = json;
            }
        }

        return MiniJSON.jsonEncode(table);
    }

    /// <summary>
    /// Gives each part of the save its table from the save string; false if the string or a part fails.
    /// </summary>
    public bool ReadSaveData(string saveName, string saveString)
    {
        Hashtable table = MiniJSON.jsonDecode(saveString) as Hashtable;

        if (table == null)
        {
            Debug.LogError("SaveManager: Invalid save data for " + saveName);
            return false;
        }

        foreach (SaveData data in GetReferences(saveName))
        {
            // A part with no entry in the string is left as it is and does not fail the load.
            if (table.ContainsKey(data.Name))
            {
                Hashtable dataTable = MiniJSON.jsonDecode(table[data.Name] as string) as Hashtable;

                if (dataTable == null || !data.Read(dataTable))
                {
                    // Stops at the first failing part; parts before it have already read their
                    // data.
                    return false;
                }
            }
        }

        return true;
    }

    public bool LoadStringFromFile(string saveName, out string saveString)
    {
        string path = GetPath(saveName);
        // A missing file gives null and false; a file that cannot be read throws.
        saveString = File.Exists(path) ? File.ReadAllText(path) : null;
        return saveString != null;
    }

    public void SaveStringToFile(string saveName, string saveString)
    {
        // Overwrites the whole file.
        File.WriteAllText(GetPath(saveName), saveString);
    }

    private List<SaveData> GetReferences(string saveName)
    {
        // A copy, so parts can add or remove references while the save is written or read.
        return m_references.ContainsKey(saveName) ? new List<SaveData>(m_references[saveName]) : new List<SaveData>();
    }

    private string GetPath(string saveName)
    {
        // Save "career" becomes career.sav under the persistent data path.
        return Path.Combine(Application.persistentDataPath, saveName + ".sav");
    }
}
