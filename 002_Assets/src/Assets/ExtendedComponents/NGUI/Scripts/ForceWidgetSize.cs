using UnityEngine;

/**
 * FORCE WIDGET SIZE
 * 
 * This script forces a UI widget's size by keeping changing it manually
 * every update.
 * 
 * World: UI
 * Player: UI
 * 
 */
[RequireComponent(typeof(UIWidget))]
public class ForceWidgetSize : MonoBehaviour
{
    private UIWidget widget;
    public Vector2 size = Vector2.one;

    private void Awake()
    {
        widget = GetComponent<UIWidget>();
    }

    /// <summary>
    /// Runs in LateUpdate so it overrides size changes made during Update. Size is truncated to
    /// int, so 10.7 becomes 10.
    /// </summary>
    private void LateUpdate()
    {
        if(widget.width != size.x || widget.height != size.y)
        {
            widget.SetDimensions((int)size.x, (int)size.y);
        }
    }
}
