/*
 * Holds one player's database row plus values derived from it. SimpleSQL maps the public
 * properties to columns. The [Ignore] properties StartPosition, FormationPosition and DynamicInfo
 * are parsed or built from those columns on first read and cached in private fields. Names, the
 * skill sum and scaling work only on the column values.
 */
using SimpleSQL;
using UnityEngine;

/// <summary>
/// A player as the database holds him (PlayerData, UserPlayerData, YouthPlayerData and the filler tables),
/// with his dynamic info (energy, cards, injuries) once loaded.
/// </summary>
public class PlayerData
{
    #region Database columns
    [PrimaryKey]
    public int id { get; set; }
    public int teamId { get; set; }
    public string firstName { get; set; }
    public string lastName { get; set; }
    public string shirtName { get; set; }
    public int shirtNumber { get; set; }
    public int age { get; set; }
    public int value { get; set; }
    public int levelNeeded { get; set; }

    public int speed { get; set; }
    public int strength { get; set; }
    public int stamina { get; set; }
    public int tackling { get; set; }
    public int technique { get; set; }
    public int passing { get; set; }
    public int shooting { get; set; }
    public int heading { get; set; }
    public int mentality { get; set; }
    public int flair { get; set; }

    /// <summary>
    /// The player's own position (one of EDBListedFormations).
    /// </summary>
    public string formationData { get; set; }
    /// <summary>
    /// The position he starts in; empty when he starts on the bench.
    /// </summary>
    public string startPosition { get; set; }

    public string skinColor { get; set; }
    public string hairColor { get; set; }
    public string bootsColor { get; set; }

    public bool isYouthPlayer { get; set; }
    #endregion

    /// <summary>
    /// These stay null until first read or set. After that, the cached value is returned even if
    /// the string column changes, until ParseStartPosition or SetFormations is called again.
    /// </summary>
    private EFormationPosition? m_startPosition;
    private EFormationPosition? m_formationPosition;
    private PlayerDynamicInfo m_dynamicInfo;

    public PlayerData()
    {
    }

    /// <summary>
    /// Copies only the column properties. The copy's cached positions and dynamic info start empty,
    /// so they are re-derived from its own strings and save data.
    /// </summary>
    public PlayerData(PlayerData source)
    {
        id = source.id;
        teamId = source.teamId;
        firstName = source.firstName;
        lastName = source.lastName;
        shirtName = source.shirtName;
        shirtNumber = source.shirtNumber;
        age = source.age;
        value = source.value;
        levelNeeded = source.levelNeeded;
        speed = source.speed;
        strength = source.strength;
        stamina = source.stamina;
        tackling = source.tackling;
        technique = source.technique;
        passing = source.passing;
        shooting = source.shooting;
        heading = source.heading;
        mentality = source.mentality;
        flair = source.flair;
        formationData = source.formationData;
        startPosition = source.startPosition;
        skinColor = source.skinColor;
        hairColor = source.hairColor;
        bootsColor = source.bootsColor;
        isYouthPlayer = source.isYouthPlayer;
    }

    #region Positions
    /// <summary>
    /// [Ignore] keeps SimpleSQL from treating the property as a column.
    /// </summary>
    [Ignore]
    public EFormationPosition StartPosition
    {
        get
        {
            if (!m_startPosition.HasValue)
            {
                ParseStartPosition();
            }
            return m_startPosition.Value;
        }
        set { m_startPosition = value; }
    }

    [Ignore]
    public EFormationPosition FormationPosition
    {
        get
        {
            if (!m_formationPosition.HasValue)
            {
                SetFormations();
            }
            return m_formationPosition.Value;
        }
        // Setting this overrides the parsed value without touching formationData, so the column
        // and the property can disagree until SetFormations runs again.
        set { m_formationPosition = value; }
    }

    [Ignore]
    public EFormationPosition BestPosition
    {
        // BestPosition always equals FormationPosition, including NONE when formationData is
        // empty.
        get { return FormationPosition; }
    }

    /// <summary>
    /// Reads StartPosition from startPosition: a substitute when it is empty.
    /// </summary>
    public void ParseStartPosition()
    {
        m_startPosition = string.IsNullOrEmpty(startPosition) ? EFormationPosition.Substitute : FormationPositionHelper.ParseFormationPosition(startPosition);
    }

    /// <summary>
    /// Reads FormationPosition (the player's best position) from formationData.
    /// </summary>
    public void SetFormations()
    {
        m_formationPosition = string.IsNullOrEmpty(formationData) ? EFormationPosition.NONE : FormationPositionHelper.ParseFormationPosition(formationData);
    }
    #endregion

    #region Dynamic info
    [Ignore]
    public PlayerDynamicInfo DynamicInfo
    {
        get
        {
            // A read before LoadOrCreateDynamicInfo gives an empty info with no save data. A later
            // load replaces it.
            if (m_dynamicInfo == null)
            {
                CreateEmptyDynamicInfo();
            }
            return m_dynamicInfo;
        }
    }

    /// <summary>
    /// Loads the player's saved dynamic info (a new one when none is saved).
    /// </summary>
    public void LoadOrCreateDynamicInfo(bool useRecordData)
    {
        // Queries the database on every call and replaces any existing info, including one created
        // empty by an earlier read.
        m_dynamicInfo = new PlayerDynamicInfo(this, DatabaseManager.Instance.LoadPlayerDynamicSaveData(id), useRecordData);
    }

    public void CreateEmptyDynamicInfo()
    {
        m_dynamicInfo = new PlayerDynamicInfo(this, null, false);
    }
    #endregion

    public string GetFullName(bool shortenFirstname = true, bool useShirtName = false)
    {
        // A non-empty shirt name is used only when asked for and takes precedence over both name
        // columns.
        if (useShirtName && !string.IsNullOrEmpty(shirtName))
        {
            return shirtName;
        }
        if (string.IsNullOrEmpty(firstName))
        {
            // With no first name, the last name is used alone, and with neither name the result is
            // "NO NAME".
            return string.IsNullOrEmpty(lastName) ? "NO NAME" : lastName;
        }
        if (string.IsNullOrEmpty(lastName))
        {
            return firstName;
        }
        // When shortened, the result is the first initial, a dot and the last name, for example
        // "J.Doe". Otherwise the full first name is used in place of the initial.
        return string.Format("{0}.{1}", shortenFirstname ? firstName[0].ToString() : firstName + " ", lastName);
    }

    public int GetSkillSum()
    {
        // The sum covers all ten skills, including stamina, mentality and flair, which the details
        // panel does not list.
        return speed + strength + stamina + tackling + technique + passing + shooting + heading + mentality + flair;
    }

    /// <summary>
    /// Scales every skill by the factor, keeping each at least 1.
    /// </summary>
    public void ScaleSkill(float factor)
    {
        // Rounding is to the nearest even integer on halves. For example, factor 0.5 turns 7 into
        // 4, and turns 1 into 0, which the floor of 1 lifts back to 1.
        speed = Mathf.Max(1, Mathf.RoundToInt(speed * factor));
        strength = Mathf.Max(1, Mathf.RoundToInt(strength * factor));
        stamina = Mathf.Max(1, Mathf.RoundToInt(stamina * factor));
        tackling = Mathf.Max(1, Mathf.RoundToInt(tackling * factor));
        technique = Mathf.Max(1, Mathf.RoundToInt(technique * factor));
        passing = Mathf.Max(1, Mathf.RoundToInt(passing * factor));
        shooting = Mathf.Max(1, Mathf.RoundToInt(shooting * factor));
        heading = Mathf.Max(1, Mathf.RoundToInt(heading * factor));
        mentality = Mathf.Max(1, Mathf.RoundToInt(mentality * factor));
        flair = Mathf.Max(1, Mathf.RoundToInt(flair * factor));
    }

    public override string ToString()
    {
        // Reading BestPosition here parses formationData if it has not been cached yet.
        return string.Format("{0} - {1}", GetFullName(), BestPosition);
    }
}
