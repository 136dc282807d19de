// Stand-in for 2D Toolkit's tk2dTiledSprite: a sprite repeated over its dimensions (in pixels, one unit each on the tk2d camera), placed by its anchor.
using UnityEngine;

public class tk2dTiledSprite : tk2dBaseSprite
{
    [SerializeField] private Vector2 m_dimensions = new Vector2(50f, 50f);
    [SerializeField] private Anchor m_anchor = Anchor.LowerLeft;

    public Vector2 dimensions
    {
        get { return m_dimensions; }
        set { m_dimensions = value; UpdateGeometry(); }
    }

    public Anchor anchor
    {
        get { return m_anchor; }
        set { m_anchor = value; UpdateGeometry(); }
    }

    protected override Bounds LocalBounds()
    {
        int column = (int)m_anchor % 3;
        int row = (int)m_anchor / 3;
        Vector3 center = new Vector3(m_dimensions.x * (1f - column) * 0.5f, m_dimensions.y * (1f - row) * 0.5f, 0f);
        return new Bounds(center, new Vector3(m_dimensions.x, m_dimensions.y, 0f));
    }
}
