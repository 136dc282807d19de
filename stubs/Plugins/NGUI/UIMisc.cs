// Stand-in for NGUI's UITexture, UIButton, UIAnchor and NGUIText: they keep their values and draw nothing; an enabled
// UIButton calls its onClick delegates on a tap (the OnClick message).
using System.Collections.Generic;
using UnityEngine;

public class UITexture : UIWidget
{
    public Texture mainTexture;
}

public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    private void OnClick()
    {
        if (enabled)
        {
            EventDelegate.Execute(onClick);
        }
    }
}

public class UIAnchor : MonoBehaviour
{
    public enum Side
    {
        BottomLeft,
        Left,
        TopLeft,
        Top,
        TopRight,
        Right,
        BottomRight,
        Bottom,
        Center
    }
}

public static class NGUIText
{
    // A colour as NGUI's [RRGGBB] markup writes it.
    public static string EncodeColor(Color c)
    {
        return Byte(c.r) + Byte(c.g) + Byte(c.b);
    }

    private static string Byte(float value)
    {
        return Mathf.RoundToInt(Mathf.Clamp01(value) * 255f).ToString("X2");
    }
}
