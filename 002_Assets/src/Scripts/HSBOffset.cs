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
        return string.Format("{{\"hueOffset\":{0},\"saturationOffset\":{1},\"brightnessOffset\":{2}}}", HueOffset, SaturationOffset, BrightnessOffset);
    }
}
