/*
 * Each frame, resizes this label to another label's printed size, or, when there is no other
 * label, pins its width to an override.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class LabelMatchSize : MonoBehaviour
{
    public UILabel m_matchLabel;
    public bool m_onlyMatchHeight;

    private UILabel m_label;

    public bool m_onlyMatchIfSmaller = true;
    public int m_widthOverride = -1;

    private void Awake()
    {
        m_label = GetComponent<UILabel>();
    }

    public void Update()
    {
        if (m_matchLabel != null)
        {
            // With m_onlyMatchIfSmaller on, the resize runs only while this label prints taller
            // than m_matchLabel. Height always comes from m_matchLabel. Width comes from this
            // label when m_onlyMatchHeight is set, else from m_widthOverride if it is 0 or more,
            // else from m_matchLabel's printed width.
            if (!m_onlyMatchIfSmaller || m_label.printedSize.y > m_matchLabel.printedSize.y)
            {
                m_label.SetDimensions(m_onlyMatchHeight ? Mathf.RoundToInt(m_label.printedSize.x) : m_widthOverride > -1 ? m_widthOverride : Mathf.RoundToInt(m_matchLabel.printedSize.x), Mathf.RoundToInt(m_matchLabel.printedSize.y));
                m_label.ProcessText();
            }
        }
        else if (m_matchLabel == null)
        {
            if (m_widthOverride > -1)
            {
                if (m_label.printedSize.x != m_widthOverride)
                {
                    m_label.SetDimensions(m_widthOverride, Mathf.RoundToInt(m_label.printedSize.y));
                    m_label.ProcessText();
                }
            }
        }
    }
}
