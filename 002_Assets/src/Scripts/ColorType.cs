/// <summary>
/// The kinds of colour in the game_colors table (its type column holds these names).
/// </summary>
public enum ColorType
{
    /// <summary>
    /// Members are matched to the table by name, so keep them in step with it.
    /// </summary>
    Shirt,
    ShirtAdditions,
    Shorts,
    Boots,
    Skin,
    Hair,
    GKShirt,
    GKShirtAdditions,
    GKShorts
}
