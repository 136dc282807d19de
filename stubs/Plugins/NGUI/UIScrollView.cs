// Stand-in for NGUI's UIScrollView: moves its content (its own transform) against its panel's clip offset and keeps
// it within the clip region; no touches drag it and no scroll bars are drawn.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
    public enum Movement
    {
        Horizontal,
        Vertical,
        Unrestricted
    }

    public Movement movement = Movement.Vertical;

    private bool m_hasStart;
    private Vector3 m_startPosition;
    private Vector2 m_startOffset;

    public UIPanel panel { get { return GetComponent<UIPanel>(); } }

    // The content's widgets in the panel's space.
    public Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); } }

    public bool shouldMoveVertically
    {
        get { return movement != Movement.Horizontal && bounds.size.y > panel.finalClipRegion.w; }
    }

    private void Awake()
    {
        StoreStart();
    }

    private void StoreStart()
    {
        if (!m_hasStart)
        {
            m_hasStart = true;
            m_startPosition = transform.localPosition;
            m_startOffset = panel.clipOffset;
        }
    }

    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        panel.clipOffset -= new Vector2(relative.x, relative.y);
    }

    // Back to where the content started (its top).
    public void ResetPosition()
    {
        StoreStart();
        transform.localPosition = m_startPosition;
        panel.clipOffset = m_startOffset;
    }

    // Moves the clip region back over the content (its top if the content fits), at once in the stand-in.
    public bool RestrictWithinBounds(bool instant)
    {
        Bounds b = bounds;
        Vector4 clip = panel.finalClipRegion;
        float top = clip.y + clip.w * 0.5f;
        float bottom = clip.y - clip.w * 0.5f;
        float move = 0f;
        if (b.size.y <= clip.w || b.max.y < top)
        {
            move = top - b.max.y;
        }
        else if (b.min.y > bottom)
        {
            move = bottom - b.min.y;
        }
        if (Mathf.Approximately(move, 0f))
        {
            return false;
        }
        MoveRelative(new Vector3(0f, move));
        return true;
    }

    // No scroll bars in the stand-in; the content's place is already its transform.
    public void UpdateScrollbars(bool recalculateBounds)
    {
    }

    public void UpdatePosition()
    {
    }
}
