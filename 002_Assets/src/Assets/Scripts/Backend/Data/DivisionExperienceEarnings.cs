using SimpleSQL;

/// <summary>
/// The manager experience a division gives per match played, per goal scored and for a clean sheet.
/// </summary>
public class DivisionExperienceEarnings
{
    [PrimaryKey]
    public int id { get; set; }
    public int matchExp { get; set; }
    /// <summary>
    /// Paid per goal, so three goals give three times this.
    /// </summary>
    public int goalBonusExp { get; set; }
    public int cleanSheetBonusExp { get; set; }
}
