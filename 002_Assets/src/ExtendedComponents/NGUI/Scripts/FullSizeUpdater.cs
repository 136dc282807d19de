/*
 * Sizes the widget to the screen's pixel width and height each time it is enabled, so later
 * resolution changes apply only after re-enabling.
 */
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
public class FullSizeUpdater : MonoBehaviour
{
    private UIWidget m_widget = null;

    private void Awake()
    {
        m_widget = GetComponent<UIWidget>();
    }

    private void OnEnable()
    {
        m_widget.SetDimensions(Screen.width, Screen.height);
    }
}
