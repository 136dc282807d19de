/*
 * Shows one effect line: Setup sets the label text and picks the icon's sprite from
 * FormationIcons.
 */
using UnityEngine;

public class UIActiveEffectRow : MonoBehaviour
{
    public UISprite m_icon;
    public UILabel m_label;

    public void Setup(FormationIcons.EType icon, string text)
    {
        m_label.text = text;
        m_icon.spriteName = FormationIcons.GetSpriteName(icon);
    }
}
