/*
 * Adds Fade and StopFade extensions to UIWidget, running the alpha change as a coroutine through
 * Coroutiner.
 */
using UnityEngine;
using System.Collections;
using Velverix.Utilities;

public static class WidgetTools
{
    public static void Fade(this UIWidget self, float from, float to, float speed)
    {
        Coroutiner.StartRoutine(FadeRoutine(self, from, to, speed));
    }

    public static void StopFade(this UIWidget self)
    {
        Coroutiner.StopRoutine("FadeRoutine");
    }

    private static IEnumerator FadeRoutine(UIWidget widget, float from, float to, float speed)
    {
        float delta = 0;

        // delta rises by speed times frame time, so speed 4 takes about a quarter second and zero
        // or negative speed never ends. The end value is then set exactly, because the last lerp
        // falls short of it.
        while (delta <= 1.0f)
        {
            widget.alpha = NGUIMath.Lerp(from, to, delta);

            yield return new WaitForEndOfFrame();

            delta += speed * Time.deltaTime;
        }

        widget.alpha = to;
    }
}
