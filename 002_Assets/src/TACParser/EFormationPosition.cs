/// <summary>
/// The positions of a formation. A player off the pitch (benched, substitute, no position) has the one value NONE.
/// </summary>
public enum EFormationPosition
{
    /// <summary>
    /// The off-pitch aliases all equal NONE (0), so they compare equal; GK starts at 1.
    /// </summary>
    NONE = 0,
    Benched = NONE,
    Substitute = NONE,
    SUB = NONE,
    Unknown = NONE,
    GK,
    SW,
    LB, LCB, CB, RCB, RB,
    LWB, RWB,
    LDM, DM, RDM,
    LM, LCM, CM, RCM, RM,
    LAM, AM, RAM,
    LW, RW,
    LSS, SS, RSS,
    LF, LCF, CF, RCF, RF
}
