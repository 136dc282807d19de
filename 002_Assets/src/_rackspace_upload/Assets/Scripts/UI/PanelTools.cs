/*
 * Adds Fade and StopFade extensions to UIPanel, running the alpha change as a coroutine through
 * Coroutiner.
 */
using UnityEngine;
using System.Collections;
using Velverix.Utilities;

public static class PanelTools
{
    public static void Fade(this UIPanel self, float from, float to, float speed)
    {
        Coroutiner.StartRoutine(FadeRoutine(self, from, to, speed));
    }

    public static void StopFade(this UIPanel self)
    {
        Coroutiner.StopRoutine("FadeRoutine");
    }

    private static IEnumerator FadeRoutine(UIPanel panel, float from, float to, float speed)
    {
        float delta = 0;

        // delta grows by speed times frame time, so speed 2 takes about half a second and a speed
        // of zero or less never ends. Afterwards, alpha is set to the end value exactly, since the
        // last lerp stops short of it.
        while (delta <= 1.0f)
        {
            panel.alpha = NGUIMath.Lerp(from, to, delta);

            yield return new WaitForEndOfFrame();

            delta += speed * Time.deltaTime;
        }

        panel.alpha = to;
    }
}
