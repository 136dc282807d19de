/*
 * Runs the menu flow through a single scene-wide instance. On Start it goes through the active
 * child menus one frame at a time. Each menu other than the start menu is parked far off screen
 * for that frame, then put back and deactivated, and only then does the start menu open. GotoMenu
 * begins a change only when none is pending. Its routine runs the target menu's SetupRoutine,
 * makes that menu current, shows it and swaps the shared background sprite; a frame later it hides
 * the old menu, which is the one GotoPreviousMenu returns to.
 */
using UnityEngine;
using System;
using System.Collections;

public class MenuHandler : MonoBehaviour
{
	/// <summary>
	/// Raised by OnMenuShown, the callback that DoShowMenu passes to the new menu's Show.
	/// </summary>
	public static Action<Menu> OnMenuChange						= null;

	public Menu m_startAtMenu									= null;
	public MainMenu m_mainMenu									= null;
	public TeamSelectMenu m_teamSelectMenu						= null;
	public FormationMenu m_formationMenu						= null;
	public CareerMenu m_careerMenu								= null;
	public CareerShopMenu m_careerShopMenu						= null;
	public CareerManagerMenu m_careerManagerMenu				= null;
	public CareerSquadMenu m_careerSquadMenu					= null;
	public CareerMenuNew m_careerMenuNew						= null;
	public CareerFormationMenu m_careerFormationMenu			= null;

	public UISprite m_mainBackground							= null;

	private Menu m_nextMenu										= null;
	private Menu m_currentMenu									= null;
	private Menu m_previousMenu									= null;

	private static MenuHandler s_instance						= null;

	// Public
	/////////////////////////////////////////////////////

	public static bool HasInstance
	{
		get { return s_instance != null; }
	}

	public static MenuHandler Instance
	{
		get
		{
			// Throws instead of returning null, so check HasInstance first.
			if (s_instance == null)
			{
				throw new UnityException("MenuHandler: Missing instance!");
			}

			return s_instance;
		}
	}

	public Menu CurrentMenu
	{
		get { return m_currentMenu; }
	}

	public Menu NextMenu
	{
		get { return m_nextMenu; }
	}

	public bool IsChangingMenu { get; private set; }

	public void GotoPreviousMenu()
	{
		// With no previous menu, logs an error and falls back to the main menu. Calling this twice
		// in a row toggles between the last two menus, since each change stores the menu it
		// leaves.
		if (m_previousMenu == null)
		{
			Debug.LogError("Can not go to previous menu!");
			GotoMainMenu();
			return;
		}

		GotoMenu(m_previousMenu);
	}

	public void GotoMainMenu()
	{
		GotoMenu(m_mainMenu);
	}

	public void GotoTeamSelectMenu()
	{
		GotoMenu(m_teamSelectMenu);
	}

	public void GotoFormationMenu()
	{
		GotoMenu(m_formationMenu);
	}

	public void GotoCareerFormationMenu(CareerFormationMenu.EState state = default(CareerFormationMenu.EState))
	{
		m_careerFormationMenu.State = state;
		GotoMenu(m_careerFormationMenu);
	}

	public void GotoCareerMenu()
	{
		GotoCareerMenu(false);
	}

	public void GotoCareerMenu(bool fromGame)
	{
		// Returns before Initialize when the career menu is already the pending target, so a
		// repeated request does not reinitialize it.
		if (m_nextMenu == m_careerMenu)
		{
			return;
		}

		m_careerMenu.Initialize(fromGame);
		GotoMenu(m_careerMenu);
	}

	public void GotoCareerManagerMenu(int competitionId)
	{
		if (m_nextMenu == m_careerManagerMenu)
		{
			return;
		}

		m_careerManagerMenu.StartAtCompetition(competitionId);
		GotoMenu(m_careerManagerMenu);
	}

	public void GotoCareerManagerMenu()
	{
		GotoCareerManagerMenu(CareerManager.PlayerLeague.CompetitionData.id);
	}

	public void GotoCareerSquadMenu()
	{
		GotoMenu(m_careerSquadMenu);
	}

	public void GotoCareerShopMenu(int shopIndex = 0)
	{
		// The page index is always set, but the menu only changes when the shop is not already
		// current, so this also switches pages inside an open shop.
		m_careerShopMenu.GotoMenuIndex(shopIndex);

		if (m_currentMenu != m_careerShopMenu)
		{
			GotoMenu(m_careerShopMenu);
		}
	}

	public void GotoCareerMenuNew(bool replaceCurrentSlot = false)
	{
		m_careerMenuNew.ReplaceCurrentSlot = replaceCurrentSlot;
		GotoMenu(m_careerMenuNew);
	}

	// Mono
	/////////////////////////////////////////////////////

	private void Awake()
	{
		// A second MenuHandler throws here and the first stays as the instance.
		if (s_instance != null)
		{
			throw new UnityException("MenuHandler: Only one instance allowed!");
		}

		s_instance = this;
		IsChangingMenu = false;
	}

	private void Start()
	{
		StartCoroutine(InitializeRoutine());
	}

	private IEnumerator InitializeRoutine()
	{
		// GetComponentsInChildren without includeInactive skips menus that are already inactive.
		Menu[] menus = gameObject.GetComponentsInChildren<Menu>();

		foreach (Menu menu in menus)
		{
			if (menu == m_startAtMenu)
			{
				yield return new WaitForEndOfFrame();
			}
			else
			{
				// Move out of view for a frame so it gets set up before being hidden
				Vector3 startPos = menu.transform.localPosition;
				menu.transform.localPosition = new Vector3(5000.0f, 5000.0f, 5000.0f);

				yield return new WaitForEndOfFrame();

				menu.transform.localPosition = startPos;
				NGUITools.SetActive(menu.gameObject, false);
			}
		}

		if (m_startAtMenu != null)
		{
			GotoMenu(m_startAtMenu, false);
		}
	}

	// Menu change
	/////////////////////////////////////////////////////

	public void GotoMenu(Menu menu, bool storeInOrder = true)
	{
		// m_nextMenu stays set from the start of the routine until DoShowMenu, so a request in
		// that window is dropped with a warning, not queued.
		if (m_nextMenu != null)
		{
			Debug.LogWarning("Already changing menu!");
			return;
		}

		StartCoroutine(GotoMenuRoutine(menu, storeInOrder));
	}

	private IEnumerator GotoMenuRoutine(Menu menu, bool storeInOrder = true)
	{
		IsChangingMenu = true;
		m_nextMenu = menu;

		yield return new WaitForEndOfFrame();

		// Waits for the target menu's setup to finish before any menu is shown or hidden.
		yield return StartCoroutine(menu.SetupRoutine());

		m_previousMenu = m_currentMenu;

		DoShowMenu();

		yield return new WaitForEndOfFrame();

		if (m_previousMenu != null)
		{
			m_previousMenu.Hide(null);
		}

		IsChangingMenu = false;
	}

	private void DoShowMenu()
	{
		if (m_nextMenu == null)
		{
			Debug.LogError("NO NEXT MENU!");
			return;
		}

		m_currentMenu = m_nextMenu;
		m_nextMenu = null;

		m_currentMenu.Show(OnMenuShown);

		if (m_mainBackground != null)
		{
			string spriteName = m_currentMenu.BackgroundSpriteName;

			// An empty sprite name keeps the current background.
			if (spriteName.Length > 0)
			{
				m_mainBackground.spriteName = spriteName;
			}
		}
	}

	private void OnMenuShown(Menu menu)
	{
		if (OnMenuChange != null)
		{
			OnMenuChange(menu);
		}
	}
}
