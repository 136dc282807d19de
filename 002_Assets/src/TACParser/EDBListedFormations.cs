/// <summary>
/// The positions listed in the formationData column of the player tables (a player's best position).
/// </summary>
public enum EDBListedFormations
{
    /// <summary>
    /// A coarser set than EFormationPosition, with no sweeper, wing backs or split central roles.
    /// </summary>
    GK,
    LB,
    CB,
    RB,
    DM,
    LM,
    CM,
    RM,
    AM,
    LW,
    RW,
    CF
}
