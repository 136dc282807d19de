/*
 * Builds a grid of formation buttons by reusing one scene button and cloning it, marks the team's
 * formation as selected, and reports clicks through the static EventOnFormationTypeSelected. Setup
 * destroys earlier clones and rebuilds the grid. In career mode it uses database formations gated
 * by manager level; otherwise it lists every enum type, with supported ones first. CreateButton
 * lays buttons out in rows of m_numCells, and m_currentSelection tracks the highlighted button.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FormationSelection : MenuComponent
{
    /// <summary>
    /// Raised with the clicked button's formation type. FormationMenu subscribes to it.
    /// </summary>
    public static Action<EFormationType> EventOnFormationTypeSelected = null;

    public FormationButton              m_firstButton;
    private FormationButton             m_currentSelection;
    /// <summary>
    /// Buttons per grid row. m_width and m_height are the horizontal and vertical steps between
    /// buttons.
    /// </summary>
    public uint                         m_numCells = 4;
    public int                          m_width = 64;
    public int                          m_height = 32;

    /// <summary>
    /// The first button followed by clones. An entry's index matches the buttonIndex passed to
    /// CreateButton.
    /// </summary>
    private List<FormationButton>       m_buttons = new List<FormationButton>();

    protected override void Start()
    {
        base.Start();
        m_buttons.Add(m_firstButton);
    }

    /// <summary>
    /// Every clone is destroyed and the list reset to the first button, so CreateButton clones
    /// fresh ones. notInteractable matters only in career mode.
    /// </summary>
    public void Setup(EFormationType[] supportedTypes, Team team, bool notInteractable = false)
    {
        foreach (FormationButton button in m_buttons)
        {
            if (button == m_firstButton)
            {
                continue;
            }
            Destroy(button.gameObject);
        }
        m_buttons.Clear();
        m_buttons.Add(m_firstButton);

        if (CareerManager.InCareer)
        {
            SetupCareerFormations(CareerManager.PlayerData.ManagerData.level, notInteractable, team);
        }
        else
        {
            SetupFormations(supportedTypes, team.Formation.Type);
        }
    }

    /// <summary>
    /// Formations with requiredLevel 0 are skipped. The rest are unlocked when requiredLevel is at
    /// most managerLevel: a level 3 manager sees a level 5 formation locked.
    /// </summary>
    private void SetupCareerFormations(int managerLevel, bool notInteractable, Team team)
    {
        List<FormationData> formationList = DatabaseManager.Instance.GetFormationData();

        if (m_currentSelection != null)
        {
            m_currentSelection.MarkAsNormal();
            m_currentSelection = null;
        }

        bool firstIsSetup = false;
        Vector3 pos = Vector3.zero;
            
        if (!notInteractable)
        {
            int buttonIndex = 0;

            EFormationType teamFormationType = team.Info.defaultFormation;

            foreach (FormationData data in formationList)
            {
                if (data.requiredLevel == 0)
                {
                    continue;
                }

                FormationButton button = CreateButton(buttonIndex, ref pos, ref firstIsSetup);
                button.Setup(data, data.requiredLevel <= managerLevel);

                if (data.FormationType == teamFormationType)
                {
                    button.MarkAsSelected();
                    m_currentSelection = button;
                }

                ++buttonIndex;
            }
        }
        else
        {
            // Shows a single button with the team's formation name. CreateButton returns
            // m_firstButton here because firstIsSetup is still false.
            string teamFormation = Formation.GetFormationNameFromTeam(team);
            FormationButton button = CreateButton(0, ref pos, ref firstIsSetup);
            button.SetupNotInteractiveButton(teamFormation);

            if (button == m_firstButton)
            {
                button.MarkAsSelected();
                m_currentSelection = button;
            }
        }

    }

    /// <summary>
    /// Walks every type from T352 up to NUM_TYPES. Supported types become enabled buttons first,
    /// and unsupported types follow as disabled buttons.
    /// </summary>
    private void SetupFormations(EFormationType[] supportedTypes, EFormationType selectedType)
    {
        if(m_currentSelection != null)
        {
            m_currentSelection.MarkAsNormal();
            m_currentSelection = null;
        }

        bool firstIsSetup = false;
        Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(m_firstButton.transform);
        Vector3 pos = Vector3.zero;

        List<EFormationType> supportedList = new List<EFormationType>();
        List<EFormationType> unsupportedList = new List<EFormationType>();

        for (EFormationType type = EFormationType.T352; type < EFormationType.NUM_TYPES; ++type)
        {
            bool isSupported = false;
            foreach (EFormationType supportedType in supportedTypes)
            {
                if (supportedType == type)
                {
                    supportedList.Add(type);
                    isSupported = true;
                    break;
                }
            }

            if (!isSupported)
            {
                unsupportedList.Add(type);
            }
        }

        int buttonIndex = 0;

        foreach (EFormationType type in supportedList)
        {
            FormationButton button = CreateButton(buttonIndex, ref pos, ref firstIsSetup);
            button.Setup(type, true);

            if (type == selectedType)
            {
                button.MarkAsSelected();
                m_currentSelection = button;
            }

            ++buttonIndex;
        }

        foreach (EFormationType type in unsupportedList)
        {
            FormationButton button = CreateButton(buttonIndex, ref pos, ref firstIsSetup);
            button.Setup(type, false);

            ++buttonIndex;
        }
    }

    private void OnEnable()
    {
        FormationButton.EventOnClicked += OnFormationClicked;
    }

    private void OnDisable()
    {
        FormationButton.EventOnClicked -= OnFormationClicked;
    }

    /// <summary>
    /// Raises the selection event, highlights the clicked button and un-highlights the previous
    /// one.
    /// </summary>
    private void OnFormationClicked(FormationButton button)
    {
        if (EventOnFormationTypeSelected != null && button != null)
        {
            EventOnFormationTypeSelected(button.FormationType);
        }

        button.MarkAsSelected();

        if (m_currentSelection != null)
        {
            m_currentSelection.MarkAsNormal();
        }

        m_currentSelection = button;
    }

    /// <summary>
    /// The first call returns the scene button at its own position. Later calls reuse or clone by
    /// index and place it: with 4 cells, width 64 and height 32, indices 1..3 land at x 64, 128,
    /// 192, and index 4 starts a new row at (0, -32).
    /// </summary>
    private FormationButton CreateButton(int count, ref Vector3 pos, ref bool firstButtonIsSetup)
    {        
        FormationButton button = null;

        if (!firstButtonIsSetup)
        {
            button = m_firstButton;
            firstButtonIsSetup = true;
        }
        else
        {
            if (m_buttons.Count <= count)
            {
                button = NGUITools.AddChild(gameObject, m_firstButton.gameObject).GetComponent<FormationButton>();
                m_buttons.Add(button);
            }
            else
            {
                button = m_buttons[count];
            }

            if (count % m_numCells == 0)
            {
                pos.x = 0f;
                pos.y -= m_height;
            }
            else
            {
                pos.x += m_width;
            }
            button.transform.localPosition = pos;
        }
        return button;
    }
		
}
