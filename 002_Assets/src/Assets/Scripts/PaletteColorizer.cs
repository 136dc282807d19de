/*
 * Builds recoloured copies of a palette texture. The first overload converts each pixel to HSB,
 * classifies it by hue band with GetColorType, and shifts it by the matching offset from a
 * per-type dictionary. The second overload applies one offset to every pixel. Each call allocates
 * a new texture that the caller owns.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Changes the colors on a palette.
/// </summary>
public static class PaletteColorizer
{
    public static Texture2D CreatePalette(Texture2D originalPalette, Dictionary<ESpriteKitColorType, ColorDefinition> colors)
    {
        // The copy has the same size and format as the source, no mipmaps, and linear colour
        // space. The filter mode is copied so sampling matches.
        Texture2D palette = new Texture2D(originalPalette.width, originalPalette.height, originalPalette.format, false, true);
        palette.filterMode = originalPalette.filterMode;
        Color[] colorsFromPalette = originalPalette.GetPixels();
        Color[] newColors = new Color[colorsFromPalette.Length];

        for (int i = 0; i < colorsFromPalette.Length; i++)
        {
            HSBColor currentColor = new HSBColor(colorsFromPalette[i]);
            // A pixel whose hue fits no band, or whose type has no entry, is written back apart
            // from the HSB round trip.
            newColors[i] = GetPaletteColor(colors, GetColorType(currentColor), currentColor);
        }

        palette.SetPixels(newColors);
        // Apply uploads the pixel array; without it rendering would not see the new colours.
        palette.Apply();

        return palette;
    }

    public static Texture2D CreatePalette(Texture2D originalPalette, ColorDefinition newColor)
    {
        Texture2D palette = new Texture2D(originalPalette.width, originalPalette.height, originalPalette.format, false, true);
        palette.filterMode = originalPalette.filterMode;
        Color[] colorsFromPalette = originalPalette.GetPixels();
        Color[] newColors = new Color[colorsFromPalette.Length];

        for (int i = 0; i < colorsFromPalette.Length; i++)
        {
            HSBColor currentColor = new HSBColor(colorsFromPalette[i]);

            // Every pixel gets the same offset whatever its hue, so the whole palette is
            // recoloured uniformly.
            newColor.colorOffset.OffsetHSBColor(ref currentColor);
            newColors[i] = currentColor.ToColor();
        }

        palette.SetPixels(newColors);
        palette.Apply();

        return palette;
    }

    /// <summary>
    /// Gives each kit part a reference colour with hue in degrees and saturation and brightness in
    /// percent; Shirt's hue 40, for instance, lies in Shirt's 35 to 44 band in GetColorType. None
    /// or any unlisted type throws.
    /// </summary>
    public static HSBColor GetColorFromType(ESpriteKitColorType type)
    {
        if (type == ESpriteKitColorType.Shirt)
            return new HSBColor(40, 100, 100);
        else if (type == ESpriteKitColorType.GKShirt)
            return new HSBColor(10, 100, 100);
        else if (type == ESpriteKitColorType.ShirtAdditions)
            return new HSBColor(300, 100, 100);
        else if (type == ESpriteKitColorType.GKShirtAdditions)
            return new HSBColor(190, 100, 100);
        else if (type == ESpriteKitColorType.Shorts)
            return new HSBColor(210, 89, 33);
        else if (type == ESpriteKitColorType.GKShorts)
            return new HSBColor(60, 100, 100);
        else if (type == ESpriteKitColorType.Boots)
            return new HSBColor(280, 100, 100);
        else if (type == ESpriteKitColorType.Skin)
            return new HSBColor(240, 30, 90);
        else if (type == ESpriteKitColorType.Ball)
            return new HSBColor(200, 100, 100);
        else if (type == ESpriteKitColorType.Hair)
            return new HSBColor(150, 100, 100);
        throw new UnityException("Unknown sprite kit color type: " + type.ToString());
    }

    /// <summary>
    /// Bands are tested in order and the first match wins. Hue 195 is GKShirtAdditions rather than
    /// Ball and hue 205 is Shorts rather than Ball, because those checks come earlier. The Shirt
    /// band excludes 45, and hues between bands give None.
    /// </summary>
    public static ESpriteKitColorType GetColorType(HSBColor color)
    {
        int hue = color.HueDegree;
        //Colors in the palette
        if (hue >= 35 && hue < 45)
            return ESpriteKitColorType.Shirt;
        else if (hue >= 5 && hue <= 15)
            return ESpriteKitColorType.GKShirt;
        else if (hue >= 185 && hue <= 195)
            return ESpriteKitColorType.GKShirtAdditions;
        else if (hue >= 65 && hue <= 75)
            return ESpriteKitColorType.GKShorts;
        else if (hue >= 295 && hue <= 305)
            return ESpriteKitColorType.ShirtAdditions;
        else if (hue >= 205 && hue <= 215)
            return ESpriteKitColorType.Shorts;
        else if (hue >= 275 && hue <= 285)
            return ESpriteKitColorType.Boots;
        else if (hue >= 235 && hue <= 245)
            return ESpriteKitColorType.Skin;
        else if (hue >= 195 && hue <= 205)
            return ESpriteKitColorType.Ball;
        else if (hue >= 145 && hue <= 155)
            return ESpriteKitColorType.Hair;

        return ESpriteKitColorType.None;
    }

    private static Color GetPaletteColor(Dictionary<ESpriteKitColorType, ColorDefinition> colors, ESpriteKitColorType type, HSBColor currentColor)
    {
        // Types without an entry keep their colour.
        if (colors.ContainsKey(type))
        {
            ColorDefinition colorDef = colors[type];
            switch (type)
            {
                case ESpriteKitColorType.Shirt:
                    return SetShirtColor(ref currentColor, ref colorDef.colorOffset);
                case ESpriteKitColorType.GKShirt:
                    return SetShirtColor(ref currentColor, ref colorDef.colorOffset);
                case ESpriteKitColorType.ShirtAdditions:
                    return SetShirtAdditionColor(ref currentColor, ref colorDef.colorOffset);
                case ESpriteKitColorType.GKShirtAdditions:
                    return SetShirtAdditionColor(ref currentColor, ref colorDef.colorOffset);
                case ESpriteKitColorType.Shorts:
                    return SetShortsColor(ref currentColor, ref colorDef.colorOffset);
                case ESpriteKitColorType.GKShorts:
                    return SetShortsColor(ref currentColor, ref colorDef.colorOffset);
                case ESpriteKitColorType.Boots:
                    return SetBootsColor(ref currentColor, ref colorDef.colorOffset);
                case ESpriteKitColorType.Skin:
                    return SetSkinColor(ref currentColor, ref colorDef.colorOffset);
                case ESpriteKitColorType.Ball:
                    return SetBallColor(ref currentColor, ref colorDef.colorOffset);
                case ESpriteKitColorType.Hair:
                    colorDef.colorOffset.OffsetHSBColor(ref currentColor);
                    return currentColor.ToColor();
            }
        }
        return currentColor.ToColor();
    }

    /// <summary>
    /// Applies the offset to currentColor in place and converts back to RGB; the shirt-addition,
    /// shorts, ball and skin setters do the same.
    /// </summary>
    private static Color SetShirtColor(ref HSBColor currentColor, ref HSBOffset newColor)
    {
        newColor.OffsetHSBColor(ref currentColor);
        return currentColor.ToColor();
    }

    private static Color SetShirtAdditionColor(ref HSBColor currentColor, ref HSBOffset newColor)
    {
        newColor.OffsetHSBColor(ref currentColor);
        return currentColor.ToColor();
    }

    private static Color SetShortsColor(ref HSBColor currentColor, ref HSBOffset newColor)
    {
        newColor.OffsetHSBColor(ref currentColor);
        return currentColor.ToColor();
    }

    /// <summary>
    /// The result depends only on saturation. Below 50% gives pure white (saturation 0, brightness
    /// 100); otherwise the colour is pure black.
    /// </summary>
    private static Color SetBootsColor(ref HSBColor currentColor, ref HSBOffset newColor)
    {
        if (currentColor.SaturationPercent < 50)
        {
            currentColor.SaturationPercent = 0;
            currentColor.BrightnessPercent = 100;
        }
        else
        {
            currentColor.SaturationPercent = 0;
            currentColor.BrightnessPercent = 0;
        }
        return currentColor.ToColor();
    }

    private static Color SetBallColor(ref HSBColor currentColor, ref HSBOffset newColor)
    {
        newColor.OffsetHSBColor(ref currentColor);
        return currentColor.ToColor();
    }

    private static Color SetSkinColor(ref HSBColor currentColor, ref HSBOffset newColor)
    {
        newColor.OffsetHSBColor(ref currentColor);
        return currentColor.ToColor();
    }
}
