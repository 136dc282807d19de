/// <summary>
/// A colour as an offset of hue, saturation and brightness from the base colour of a sprite.
/// </summary>
public struct HSBOffset
{
    public int HueOffset;
    public int SaturationOffset;
    public int BrightnessOffset;

    public HSBOffset(int hueOffset, int saturationOffset, int brightnessOffset)
    {
        HueOffset = hueOffset;
        SaturationOffset = saturationOffset;
        BrightnessOffset = brightnessOffset;
    }

    public string ToJSON()
    {
        // Doubled braces give literal JSON braces under string.Format.
        return string.Format("{{\"hueOffset\":{0},\"saturationOffset\":{1},\"brightnessOffset\":{2}}}", HueOffset, SaturationOffset, BrightnessOffset);
    }

    /// <summary>
    /// Moves the colour by the offset: hue in degrees (wrapping round), saturation and brightness in percent.
    /// </summary>
    public void OffsetHSBColor(ref HSBColor color)
    {
        // Adding 360 after % brings negative sums into range: 30 - 50 = -20 gives 340.
        color.HueDegree = ((color.HueDegree + HueOffset) % 360 + 360) % 360;
        color.SaturationPercent += SaturationOffset;
        color.BrightnessPercent += BrightnessOffset;
    }

    public UnityEngine.Color OffsetColor(UnityEngine.Color color)
    {
        // A round trip through HSB and back.
        HSBColor hsb = new HSBColor(color);
        OffsetHSBColor(ref hsb);
        return hsb.ToColor();
    }
}
