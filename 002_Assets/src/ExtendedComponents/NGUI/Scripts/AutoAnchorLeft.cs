using UnityEngine;
using System.Collections.Generic;

/**
 * AUTO ANCHOR LEFT
 * 
 * Connects a UI widget to another one by setting its anchor to left side of
 * another referenced component.
 * 
 * 
 * World: 2D
 * Player: 2D menu
 * 
 */

[RequireComponent(typeof(UIWidget))]
public class AutoAnchorLeft : MonoBehaviour
{
    public List<UIWidget> m_targets = new List<UIWidget>();

    public UIWidget m_subWidget = null;

    public int m_offset = 0;

    private UIWidget m_widget = null;

    private void Awake()
    {
        m_widget = GetComponent<UIWidget>();
    }

    private void Update()
    {
        // The first active target in list order wins. An empty list, or no active target, logs a
        // warning every frame.
        foreach(UIWidget connection in m_targets)
        {
            if(connection.gameObject.activeSelf)
            {
                Connect(connection);
                return;
            }
        }

        Debug.LogWarning("Nothing to connect to!");
    }

    private void Connect(UIWidget target)
    {
        m_widget.SetDimensions(0, 0);

        Vector3 parentPos = target.cachedTransform.parent.localPosition;
        // x = parent x + target width / 2 + sub width / 2 + offset, using integer halves. A
        // 201-wide target, a 100-wide sub widget, an offset of 10 and a parent at 0 give 160.
        m_widget.cachedTransform.localPosition = new Vector3(
            parentPos.x + target.width / 2 + (m_subWidget != null ? m_subWidget.width / 2 : 0) + m_offset,
            parentPos.y
        );
    }
}
