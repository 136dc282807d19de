/// <summary>
/// The coloured parts of a player's sprite kit; those named like a ColorType take their colours from it.
/// </summary>
public enum ESpriteKitColorType
{
    /// <summary>
    /// None, Shirt2 and Ball have no ColorType of the same name.
    /// </summary>
    None,
    Shirt,
    Shirt2,
    ShirtAdditions,
    Shorts,
    Boots,
    Skin,
    Hair,
    GKShirt,
    GKShirtAdditions,
    GKShorts,
    Ball
}
