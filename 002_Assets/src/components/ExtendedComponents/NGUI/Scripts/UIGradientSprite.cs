using UnityEngine;

/// <summary>
/// A sprite drawn with a horizontal gradient: its left side's colour fades into its own colour on the right.
/// </summary>
public class UIGradientSprite : UISprite
{
    public Color m_leftColor = Color.white;

    public void SetLeftSideColors(Color color)
    {
        // Only stores the colour; the right side keeps the sprite's own colour.
        m_leftColor = color;
    }
}
