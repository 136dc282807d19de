/// <summary>
/// The start menu: MenuHandler's main menu and the one it falls back to. Its quick match button calls
/// MenuHandler.GotoTeamSelectMenu, its career button GotoCareer.
/// </summary>
public class MainMenu : Menu
{
	// The last loaded save's career, else a new one.
	private void GotoCareer()
	{
		GameSaveInfo lastLoadedGameSave = DatabaseManager.Instance.GetLastLoadedGameSave();
		// A save that fails to load falls through to a new career, as does having no save.
		if (lastLoadedGameSave != null && CareerManager.LoadCareer(lastLoadedGameSave))
		{
			MenuHandler.Instance.GotoCareerMenu();
		}
		else
		{
			MenuHandler.Instance.GotoCareerMenuNew();
		}
	}
}
