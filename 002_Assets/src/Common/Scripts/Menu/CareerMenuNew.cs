/*
 * Starts a new career from the settings screen, asking for confirmation first when the current
 * slot is to be replaced. A coroutine shows the loading screen and waits for it. It then deletes
 * or saves the last loaded save, creates the career, and, when replacing, copies the manager's
 * money, experience and level from the previous data. It registers a new save as the last loaded
 * one and opens the career menu. An overlay and optional collider block input while this runs.
 */
using Velverix.Utilities;
using System.Collections;
using UnityEngine;

public class CareerMenuNew : Menu
{
    public UIShopLoadingPopup m_popup;

    // EDITOR
    public UINewCareerSettings m_careerSettings;
    public GameObject m_loadingOverlay;
    public BoxCollider m_overlayCollider;

    // PUBLIC
    public bool ReplaceCurrentSlot { get; set; }

    void Update()
    {
        // Escape is ignored while a menu change is already in progress.
        if (!MenuHandler.Instance.IsChangingMenu && Input.GetKeyDown(KeyCode.Escape))
        {
            MenuHandler.Instance.GotoPreviousMenu();
        }
    }

    protected override void OnPreShow()
    {
        m_careerSettings.SetPlayerNameInputEnabled(!ReplaceCurrentSlot);
        base.OnPreShow();
        DisableOverlay();
    }

    // MENU FUNCTIONS
    private void GotoCareerMenu()
    {
        if (ReplaceCurrentSlot)
        {
            m_popup.InitializeAndShow(LanguageManager.Instance.GetTextValue("Career.NewCareer.Confirm.ReplaceTeam.Header"),
                                      LanguageManager.Instance.GetTextValue("Career.NewCareer.Confirm.ReplaceTeam.Body"),
                                      true,
                                      () =>
                                      {
                                          // The current PlayerData is captured here, before
                                          // NewCareer replaces it, so its manager progress can be
                                          // copied over.
                                          Coroutiner.StartRoutine(GenerateNewCareer(CareerManager.PlayerData));
                                      },
                                      true);
        }
        else
        {
            Coroutiner.StartRoutine(GenerateNewCareer());
        }
    }

    private IEnumerator GenerateNewCareer(CareerPlayerData previousData = null)
    {
        EnableOverlay();

        bool loadingSceneIsShowing = false;
        LoadingScene.Show(LanguageManager.Instance.GetTextValue("Career.NewCareer.Loading"), () => { loadingSceneIsShowing = true; });

        // The career work waits until the loading screen's callback fires, so it happens behind a
        // visible loading screen.
        while (!loadingSceneIsShowing)
        {
            yield return new WaitForEndOfFrame(); // wait until screen is not empty
        }

        yield return new WaitForSeconds(0.5f);

        GameSaveInfo lastLoadedGameSave = DatabaseManager.Instance.GetLastLoadedGameSave();
        if (lastLoadedGameSave != null)
        {
            if (ReplaceCurrentSlot)
            {
                DatabaseManager.Instance.RemoveGameSave(lastLoadedGameSave);
            }
            else
            {
                DatabaseManager.Instance.SaveGameSaveDB(lastLoadedGameSave, false);
            }
        }

        // generate new career
        CareerManager.NewCareer(m_careerSettings.PlayerName, m_careerSettings.TeamName,
                                m_careerSettings.SelectedAvatar.m_largeSpriteName, m_careerSettings.IsFemale,
                                m_careerSettings.SelectedCountry, m_careerSettings.PlayerColorChoices, m_careerSettings.StartCompetitionId);

        if (previousData != null)
        {
            CareerPlayerData data = CareerManager.PlayerData;
            data.ManagerData.money = previousData.ManagerData.money;
            data.ManagerData.experience = previousData.ManagerData.experience;
            data.ManagerData.level = previousData.ManagerData.level;

            CareerManager.PlayerData.SaveManagerData();
        }

        // create new gamesave
        GameSaveInfo saveInfo = new GameSaveInfo() { teamName = m_careerSettings.TeamName, year = 1, week = 0, competitionName = CareerManager.PlayerLeague.ShortName };
        DatabaseManager.Instance.AddGameSave(saveInfo);
        DatabaseManager.Instance.MarkGameSaveAsLastLoaded(saveInfo);

        DisableOverlay();

        MenuHandler.Instance.GotoCareerMenu();

        // Waits half a second after switching menus before the loading screen starts to hide.
        yield return new WaitForSeconds(0.5f);

        LoadingScene.Hide(false, 0.25f);
    }

    private void EnableOverlay()
    {
        m_loadingOverlay.gameObject.SetActive(true);

        if (m_overlayCollider != null)
            m_overlayCollider.enabled = true;
    }

    private void DisableOverlay()
    {
        m_loadingOverlay.gameObject.SetActive(false);

        if (m_overlayCollider != null)
            m_overlayCollider.enabled = false;
    }
}
