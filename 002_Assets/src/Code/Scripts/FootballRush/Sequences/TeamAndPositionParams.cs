using UnityEngine;

/// <summary>
/// sequence parameters naming a team (the one taking the restart) and a position on the pitch
/// </summary>
public class TeamAndPositionParams : SequenceParams
{
    public TeamAndPositionParams(Team team, Vector2 position)
    {
        Team = team;
        Position = position;
    }

    /// <summary>
    /// Public setters, so the values may change after construction.
    /// </summary>
    public Team Team { get; set; }

    public Vector2 Position { get; set; }
}
