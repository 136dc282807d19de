/// <summary>
/// The game's additions to the LanguageManager.
/// </summary>
public static class LanguageManagerEx
{
    /// <summary>
    /// "game" or "games" in the current language, to follow a number of games.
    /// </summary>
    public static string GetGamesValue(this LanguageManager languageManager, int games)
    {
        // Only exactly 1 takes the singular; 0 and negative counts take the plural.
        return languageManager.GetTextValue(games == 1 ? "General.Game" : "General.Games");
    }
}
