/*
 * Holds the career's saved row and what is loaded around it. LoadRelatedData fills the manager,
 * the season summary and the three coach slots. The inventory is read from the database on first
 * use and then kept in memory. Buying or using an item writes that item at once. Save writes the
 * row, plus every item if the inventory was ever loaded. Hiring a coach writes his slot's row and
 * rebuilds that slot's view model, so no reload is needed.
 */
using System.Collections.Generic;
using SimpleSQL;

/// <summary>
/// The career of the save: the manager, his team and the season (the save's CareerPlayerData table).
/// </summary>
public class CareerPlayerData
{
    // the Coach table's row of each kind of coach
    private const int c_skillsCoachSlot = 0;
    private const int c_fitnessCoachSlot = 1;
    private const int c_accountantSlot = 2;
    // the games a coach stays hired
    private const int c_gamesHired = 10;

    /// <summary>
    /// Null until the Inventory property first reads it; Save uses that null to skip writing items
    /// that were never loaded.
    /// </summary>
    private List<InventoryItemData> m_inventory;

    [PrimaryKey]
    public int id { get; set; }
    public string name { get; set; }
    public string teamName { get; set; }
    public int teamId { get; set; }
    public int countryId { get; set; }
    public int seasonNumber { get; set; }
    public int currentWeek { get; set; }
    public int currentCompetitionId { get; set; }
    public int fullEnergyBoostCount { get; set; }
    public int injuryProtectionCount { get; set; }
    public string injuryProtectionItemName { get; set; }

    [Ignore]
    public PlayerTeam Team { get; set; }

    [Ignore]
    public ManagerData ManagerData { get; set; }

    [Ignore]
    public SummaryData SummaryData { get; set; }

    [Ignore]
    public SkillsCoach SkillsCoach { get; set; }

    [Ignore]
    public FitnessCoach FitnessCoach { get; set; }

    [Ignore]
    public AccountantCoach Accountant { get; set; }

    [Ignore]
    public int LastMatchMoneyEarn { get; set; }

    [Ignore]
    public int TeamId
    {
        // A loaded Team wins over the stored column, so callers see a team set in memory even
        // before it is saved; with no Team the teamId column is returned.
        get { return Team != null ? Team.id : teamId; }
    }

    [Ignore]
    public bool IsProtectedFromInjury
    {
        get { return injuryProtectionCount > 0; }
    }

    #region Save
    public void Save()
    {
        // The row is written first; items go through InsertOrReplace because an item added since
        // the last save may have no row yet.
        DatabaseManager.Instance.UpdateObject(this);
        if (m_inventory != null)
        {
            foreach (InventoryItemData item in m_inventory)
                DatabaseManager.Instance.InsertOrReplace(item);
        }
    }

    public void SaveManagerData()
    {
        DatabaseManager.Instance.UpdateObject(ManagerData);
    }

    public void SetTeamName(string newName, bool save = false)
    {
        teamName = newName;
        Team.SetTeamName(newName, save);
        if (save)
            Save();
    }

    /// <summary>
    /// Loads the manager, the coaches and the season summary that go with this row.
    /// </summary>
    public void LoadRelatedData()
    {
        ManagerData = DatabaseManager.Instance.LoadManagerData();
        SummaryData = DatabaseManager.Instance.LoadSummaryData(seasonNumber);
        // The as cast gives null when the slot holds no coach (Create returns null for a missing
        // row) or holds a coach of another class.
        SkillsCoach = CoachViewModel.Create(DatabaseManager.Instance.LoadCoach(c_skillsCoachSlot)) as SkillsCoach;
        FitnessCoach = CoachViewModel.Create(DatabaseManager.Instance.LoadCoach(c_fitnessCoachSlot)) as FitnessCoach;
        Accountant = CoachViewModel.Create(DatabaseManager.Instance.LoadCoach(c_accountantSlot)) as AccountantCoach;
    }
    #endregion

    #region Coaches
    /// <summary>
    /// Hires the coach of the shop item, replacing the one of the same kind.
    /// </summary>
    public void AddCoach(CoachShopItem item)
    {
        Coach.ECoachType type = (Coach.ECoachType)item.coachType;
        // Fitness goes to slot 1, Finance to slot 2 and any other type to slot 0; e.g. a Finance
        // item is saved with coachId 2, which is the row LoadRelatedData reads back for the
        // accountant.
        int slot = type == Coach.ECoachType.Fitness ? c_fitnessCoachSlot : type == Coach.ECoachType.Finance ? c_accountantSlot : c_skillsCoachSlot;
        Coach coach = new Coach { coachId = slot, coachDBId = item.id, coachType = type, coachLevel = (Coach.ECoachLevel)item.coachLevel, gamesHired = c_gamesHired };
        DatabaseManager.Instance.InsertOrReplace(coach);

        CoachViewModel model = CoachViewModel.Create(coach);
        // The direct casts hold because Create picks the class from the same coach type that chose
        // the slot.
        if (slot == c_fitnessCoachSlot)
            FitnessCoach = (FitnessCoach)model;
        else if (slot == c_accountantSlot)
            Accountant = (AccountantCoach)model;
        else
            SkillsCoach = (SkillsCoach)model;
    }
    #endregion

    #region Inventory
    private List<InventoryItemData> Inventory
    {
        get
        {
            if (m_inventory == null)
                m_inventory = DatabaseManager.Instance.LoadInventoryData();
            return m_inventory;
        }
    }

    public InventoryItemData FindInventoryItem(int itemId)
    {
        return Inventory.Find(i => i.id == itemId);
    }

    /// <summary>
    /// Adds one of the shop item to the inventory and saves it.
    /// </summary>
    public InventoryItemData AddShopItem(int itemId)
    {
        InventoryItemData item = FindInventoryItem(itemId);
        if (item == null)
        {
            item = new InventoryItemData { id = itemId };
            Inventory.Add(item);
        }
        // A new entry joins the list before it is counted, so later calls find it even before
        // Save.
        item.count++;
        DatabaseManager.Instance.InsertOrReplace(item);
        return item;
    }

    /// <summary>
    /// Uses up one of the item.
    /// </summary>
    public void DeleteShopItem(int itemId)
    {
        InventoryItemData item = FindInventoryItem(itemId);
        if (item == null)
            return;
        item.count--;
        // At zero the item leaves both the list and the database, so a later AddShopItem creates
        // it afresh; an unknown id does nothing.
        if (item.count > 0)
        {
            DatabaseManager.Instance.InsertOrReplace(item);
        }
        else
        {
            Inventory.Remove(item);
            DatabaseManager.Instance.DeleteObject(item);
        }
    }
    #endregion
}
