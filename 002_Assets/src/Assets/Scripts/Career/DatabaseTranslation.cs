/// <summary>
/// Texts of the database's rows in the player's language (the localization's keys).
/// </summary>
public static class DatabaseTranslation
{
    public static string GetIncidentTranslation(string translationKey)
    {
        // The key is looked up in the texts of the current language.
        return LanguageManager.Instance.GetTextValue(translationKey);
    }
}
