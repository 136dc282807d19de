/// <summary>
/// The start menu: MenuHandler's main menu and the one it falls back to.
/// </summary>
public class MainMenu : Menu
{
}
