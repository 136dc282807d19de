using System;
using UnityEngine;

/// <summary>
/// A formation to pick on the formation screens; locked ones (above the manager's level or unsupported) can't be picked.
/// A tap on an open one raises EventOnClicked.
/// </summary>
public class FormationButton : MonoBehaviour
{
    public static Action<FormationButton> EventOnClicked = null;

    public UILabel m_label;
    public UILabel m_levelLabel;
    public UISprite m_background;
    public GameObject m_lockIcon;
    public Color m_normalColor = Color.white;
    public Color m_selectedColor = Color.yellow;
    public Color m_lockedColor = Color.grey;

    private bool m_isInteractable;

    public EFormationType FormationType { get; private set; }

    public void Setup(FormationData data, bool unlocked)
    {
        Setup(data.FormationType, data.name, unlocked);
        // A locked formation shows the level it needs.
        m_levelLabel.text = unlocked ? string.Empty : data.requiredLevel.ToString();
    }

    public void Setup(EFormationType type, bool supported)
    {
        Setup(type, GetName(type), supported);
        m_levelLabel.text = string.Empty;
    }

    // Shows the (opponent's) formation only.
    public void SetupNotInteractiveButton(string formationName)
    {
        Setup(FormationData.GetTypeFromName(formationName), formationName, false);
        // The lock icon is hidden so the button doesn't look locked. It still takes no taps and
        // keeps the locked colour.
        m_lockIcon.SetActive(false);
        m_levelLabel.text = string.Empty;
    }

    private void Setup(EFormationType type, string name, bool interactable)
    {
        FormationType = type;
        m_isInteractable = interactable;
        m_label.text = name;
        m_lockIcon.SetActive(!interactable);
        MarkAsNormal();
    }

    // T442D is "4-4-2(D)", as the formation data names it.
    private static string GetName(EFormationType type)
    {
        string name = type.ToString().Substring(1);
        bool diamond = name.EndsWith("D");
        // Each remaining character becomes its own group. TrimEnd drops every trailing 'D'.
        return string.Join("-", name.TrimEnd('D').ToCharArray()) + (diamond ? "(D)" : string.Empty);
    }

    public void MarkAsSelected()
    {
        // Stays until MarkAsNormal, which restores the locked colour for a button that can't be
        // picked.
        m_background.color = m_selectedColor;
    }

    public void MarkAsNormal()
    {
        m_background.color = m_isInteractable ? m_normalColor : m_lockedColor;
    }

    private void OnClick()
    {
        // Locked and display-only buttons never raise the event.
        if (m_isInteractable && EventOnClicked != null)
        {
            EventOnClicked(this);
        }
    }
}
