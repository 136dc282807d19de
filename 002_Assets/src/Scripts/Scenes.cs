/// <summary>
/// Holds the game and menu scene names as shared static strings.
/// </summary>
public class Scenes
{
    public static readonly string GameSceneName = "Game_XPlatform";
    public static readonly string MenuSceneName = "Menus_XPlatform";
}
