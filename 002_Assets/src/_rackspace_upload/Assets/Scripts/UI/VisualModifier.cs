/*
 * Tweens the color or alpha of every UIWidget under a GameObject, inactive ones included.
 */
using UnityEngine;

public class VisualModifier
{
    public static void FadeColor(GameObject go, Color fromColor, Color toColor, float duration, float delay = 0)
    {
        UIWidget[] widgets = go.GetComponentsInChildren<UIWidget>(true);

        foreach (UIWidget widget in widgets)
        {
            // A duration of zero or less sets the end color at once, with no tween.
            if (duration <= 0)
            {
                widget.color = toColor;
            }
            else
            {
                widget.color = fromColor;
                TweenColor.Begin(widget.gameObject, duration, toColor);
            }
        }
    }

    public static void FadeAlpha(GameObject go, float fromAlpha, float toAlpha, float duration, float delay = 0)
    {
        UIWidget[] widgets = go.GetComponentsInChildren<UIWidget>(true);
        
        foreach (UIWidget widget in widgets)
        {
            // The alpha tween always runs, and its from and delay are set after Begin.
            TweenAlpha alpha = TweenAlpha.Begin(widget.gameObject, duration, toAlpha);
            alpha.delay = delay;
            alpha.from = fromAlpha;
        }
    }
}
