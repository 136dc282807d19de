using UnityEngine;

/// <summary>
/// A tab of the career hub's tables (league table or fixtures), lit while its tab is shown.
/// </summary>
public class UICareerTabButton : MonoBehaviour
{
    public enum ECareerTabButtonType
    {
        LeagueTable,
        Fixtures
    }

    public ECareerTabButtonType m_buttonType;
    public UISprite m_background;
    public Color m_activeColor = Color.white;
    public Color m_inactiveColor = Color.grey;

    /// <summary>
    /// Only the background's tint marks the shown tab; m_background must be assigned or both
    /// methods throw.
    /// </summary>
    public void SetActive()
    {
        m_background.color = m_activeColor;
    }

    public void SetInactive()
    {
        m_background.color = m_inactiveColor;
    }
}
