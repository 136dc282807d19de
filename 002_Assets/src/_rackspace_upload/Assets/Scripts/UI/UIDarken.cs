/*
 * Dims the screen around a rectangular hole, with a center sprite over the target and four strips
 * around it. SetTarget moves m_target and either snaps the hole to it at once or lets Update
 * spring toward it each frame. Once within m_threshold, it snaps. Positions are rounded to whole
 * units and sizes to even numbers, and UpdateVisuals rebuilds all five sprites from m_position and
 * m_size.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIDarken : MonoBehaviour 
{
    public float m_moveSpeed = 100;
    public int m_threshold = 2;

    public UISprite m_center;
    public UISprite m_top;
    public UISprite m_bottom;
    public UISprite m_left;
    public UISprite m_right;

    public Transform m_target;
    private bool m_updatePosition = false;

    private Vector2 m_targetSize = Vector2.one;
    /// <summary>
    /// Drawn hole size and position, which trail m_targetSize and m_target during an animated move.
    /// </summary>
    private Vector2 m_size = Vector2.one;
    private Vector3 m_position = Vector3.zero;

    private void OnEnable()
    {
        // Enabling starts the hole at zero size at the origin, so the next animated SetTarget
        // grows it out from there.
        m_size = Vector2.zero;
        m_position = Vector3.zero;
    }

    public void SetTarget(Vector3 worldPosition, Vector2 size, bool instantUpdate)
    {
        // The world position is written to m_target and read back as localPosition, so the hole is
        // placed in m_target's parent space.
        m_target.position = worldPosition;
        m_targetSize = size;

        if (instantUpdate)
        {
            m_position.x = Mathf.Round(m_target.localPosition.x);
            m_position.y = Mathf.Round(m_target.localPosition.y);

            // An odd rounded size gets one added to make it even: 7 becomes 8 and 8 stays 8. This
            // keeps the half size that UpdateVisuals uses a whole number.
            m_size.x = Mathf.Round(m_targetSize.x) + ((int)(Mathf.RoundToInt(m_targetSize.x)) != (int)(Mathf.RoundToInt(m_targetSize.x * 0.5f) * 2) ? 1 : 0);
            m_size.y = Mathf.Round(m_targetSize.y) + ((int)(Mathf.RoundToInt(m_targetSize.y)) != (int)(Mathf.RoundToInt(m_targetSize.y * 0.5f) * 2) ? 1 : 0);

            UpdateVisuals();
        }
        else
        {
            m_updatePosition = true;
        }
    }
	
	private void Update()
    {
	    if (m_updatePosition)
        {
            if ((m_target.localPosition - m_position).magnitude <= m_threshold)
            {
                m_position.x = Mathf.Round(m_target.localPosition.x);
                m_position.y = Mathf.Round(m_target.localPosition.y);

                m_size.x = Mathf.Round(m_targetSize.x) + ((int)(Mathf.RoundToInt(m_targetSize.x)) != (int)(Mathf.RoundToInt(m_targetSize.x * 0.5f) * 2) ? 1 : 0);
                m_size.y = Mathf.Round(m_targetSize.y) + ((int)(Mathf.RoundToInt(m_targetSize.y)) != (int)(Mathf.RoundToInt(m_targetSize.y * 0.5f) * 2) ? 1 : 0);

                m_updatePosition = false;
            }
            else
            {
                m_position = NGUIMath.SpringLerp(m_position, m_target.localPosition, m_moveSpeed, Time.deltaTime);
                m_position.x = Mathf.Round(m_position.x);
                m_position.y = Mathf.Round(m_position.y);

                m_size = NGUIMath.SpringLerp(m_size, m_targetSize, m_moveSpeed, Time.deltaTime);

                // Same even rounding while animating, with a floor of 1 so a shrinking hole never
                // scales to zero.
                m_size.x = Mathf.Max(1, Mathf.Round(m_size.x) + ((int)(Mathf.RoundToInt(m_size.x)) != (int)(Mathf.RoundToInt(m_size.x * 0.5f) * 2) ? 1 : 0));
                m_size.y = Mathf.Max(1, Mathf.Round(m_size.y) + ((int)(Mathf.RoundToInt(m_size.y)) != (int)(Mathf.RoundToInt(m_size.y * 0.5f) * 2) ? 1 : 0));
            }

            UpdateVisuals();
        }
	}

    private void UpdateVisuals()
    {
        int width = Application.isEditor ? 960 : Screen.width;
        int height = Application.isEditor ? 640 : Screen.height;

        int halfWidth = width / 2;
        int halfHeight = height / 2;

        float halfSizeX = Mathf.Ceil(m_size.x * 0.5f);
        float halfSizeY = Mathf.Ceil(m_size.y * 0.5f);

        float overlap = 1;
        m_center.transform.localPosition = m_position;
        m_center.transform.localScale = m_size;

        // In the editor the screen is taken as 960 by 640. With a 100 by 50 hole at the center,
        // left and right each get width 431 and top and bottom height 296. So each pair plus the
        // hole spans the screen plus 2, and the strips overlap the hole by one unit.
        Vector3 targetPos = m_position + new Vector3(halfWidth, halfHeight, 0);

        m_left.transform.localPosition = new Vector3(-halfWidth - overlap, m_position.y);
        m_left.transform.localScale = new Vector3(Mathf.Max(0.1f, targetPos.x - halfSizeX + overlap), m_size.y);

        m_right.transform.localPosition = new Vector3(halfWidth + overlap, m_position.y);
        m_right.transform.localScale = new Vector3(Mathf.Max(0.1f, width - m_left.transform.localScale.x - m_size.x + overlap * 2), m_size.y);

        m_top.transform.localPosition = new Vector3(0, halfHeight + overlap);
        m_top.transform.localScale = new Vector3(width + 2, Mathf.Max(0.1f, height - targetPos.y - halfSizeY + overlap));

        m_bottom.transform.localPosition = new Vector3(0, -halfHeight - overlap);    
        m_bottom.transform.localScale = new Vector3(width + 2, Mathf.Max(0.1f, height - m_top.transform.localScale.y - m_size.y + overlap * 2));
    }
}
