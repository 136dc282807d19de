using System;
using System.Collections;

/// <summary>
/// One part of a named save: it writes the object it refers to as JSON and reads it back from the decoded table.
/// The reference is weak so the save does not keep its object alive.
/// </summary>
public abstract class SaveData
{
    private string m_name;
    /// <summary>
    /// The object can be collected, so Write and Read may find the reference dead.
    /// </summary>
    private WeakReference m_dataReference;

    public SaveData(string saveDataName, WeakReference dataReference)
    {
        m_name = saveDataName;
        m_dataReference = dataReference;
    }

    public string Name
    {
        get { return m_name; }
    }

    public WeakReference DataReference
    {
        get { return m_dataReference; }
    }

    /// <summary>
    /// False leaves this part out of the save.
    /// </summary>
    public abstract bool Write(out string json);

    public abstract bool Read(Hashtable dataTable);
}
