using System;
using SimpleSQL;
using UnityEngine;

/// <summary>
/// The manager's money, experience and level (the save's ManagerData table).
/// </summary>
public class ManagerData
{
    // the last level with a manager nickname (Manager.NickName.Level1..25)
    public const int MaxLevel = 25;

    [PrimaryKey]
    public int id { get; set; }
    public int money { get; set; }
    public int experience { get; set; }
    public int level { get; set; }
    public string avatarName { get; set; }
    public bool isFemale { get; set; }

    /// <summary>
    /// Raised with the new amount.
    /// </summary>
    [Ignore]
    public Action<int> OnMoneyChanged { get; set; }

    /// <summary>
    /// Raised with the new experience, the level and whether it changed.
    /// </summary>
    [Ignore]
    public Action<int, int, bool> OnExpChanged { get; set; }

    #region Money
    public void IncreaseMoney(int amount)
    {
        // There is no cap, and a negative amount lowers the money.
        money += amount;
        if (OnMoneyChanged != null)
            OnMoneyChanged(money);
    }

    /// <summary>
    /// Takes the amount off (a cost or a negative cash event alike).
    /// </summary>
    public void DecreaseMoney(int amount)
    {
        // Abs makes the sign irrelevant: DecreaseMoney(500) and DecreaseMoney(-500) both take off
        // 500. Money is not floored at zero.
        money -= Mathf.Abs(amount);
        if (OnMoneyChanged != null)
            OnMoneyChanged(money);
    }
    #endregion

    #region Experience
    /// <summary>
    /// Adds experience and raises the level while the next level's experience is reached; true if it rose.
    /// </summary>
    public bool IncreaseExperience(int amount, out bool levelChanged)
    {
        experience += amount;
        levelChanged = false;
        // The loop lets one large gain climb several levels. It stops at MaxLevel, and any
        // experience beyond that is kept.
        while (!IsMaxLevel() && experience >= GetExperienceForLevel(level + 1))
        {
            level++;
            levelChanged = true;
        }
        // Raised once, after all the level changes, even when the level did not change.
        if (OnExpChanged != null)
            OnExpChanged(experience, level, levelChanged);
        return levelChanged;
    }

    public bool IsMaxLevel()
    {
        return level >= MaxLevel;
    }

    /// <summary>
    /// The total experience a level needs: level 1 none, each next step levelUpBase more, grown by levelUpAdd
    /// per level (or by levelUpAdd percent when exponential), from the game settings.
    /// </summary>
    public static int GetExperienceForLevel(int level)
    {
        GameSettings.Settings settings = GameSettings.Current;
        // Linear with levelUpBase 100 and levelUpAdd 50: level 2 needs 100, level 3 needs 250,
        // level 4 needs 450. Exponential with levelUpAdd 10: 100, 210, 331. Level 1 or below needs
        // 0.
        float step = settings.levelUpBase;
        float total = 0f;
        for (int i = 1; i < level; ++i)
        {
            total += step;
            step = settings.levelUpIsExponential ? step * (1f + settings.levelUpAdd * 0.01f) : step + settings.levelUpAdd;
        }
        return Mathf.RoundToInt(total);
    }
    #endregion
}
