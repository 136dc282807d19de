// Stand-in for Multi-Platform ToolKit's AspectRatio and AspectRatios: the listed screen ratio nearest the Screen's.
using System;
using UnityEngine;

public enum AspectRatio
{
    Aspect4by3,
    Aspect5by4,
    Aspect3by2,
    Aspect16by10,
    Aspect16by9
}

public static class AspectRatios
{
    private static readonly float[] s_ratios = { 4f / 3f, 5f / 4f, 3f / 2f, 16f / 10f, 16f / 9f };

    // Long side over short side, so a turned screen has the same ratio.
    public static AspectRatio GetAspectRatio()
    {
        float ratio = (float)Math.Max(Screen.width, Screen.height) / Math.Min(Screen.width, Screen.height);
        int best = 0;
        for (int i = 1; i < s_ratios.Length; i++)
        {
            if (Math.Abs(s_ratios[i] - ratio) < Math.Abs(s_ratios[best] - ratio))
            {
                best = i;
            }
        }
        return (AspectRatio)best;
    }
}
