/*
 * Converts between Unity's RGB Color and a hue/saturation/brightness form whose four channels are
 * all stored as 0..1 fractions. FromColor derives HSB from the largest and smallest RGB
 * components. ToColor rebuilds RGB by working in 0..255 integer steps within one of six hue
 * sectors. The degree and percent properties and the int constructor convert from editor-friendly
 * units into the stored fractions. The static Modify helpers and Lerp all go through FromColor and
 * ToColor.
 */
using UnityEngine;

/// <summary>
/// Serializable HSB color.
/// </summary>
[System.Serializable]
public struct HSBColor
{
	/// <summary>
	/// Hue is a fraction of a full turn, so 0.5 means 180 degrees. HueDegree and ToColor both
	/// depend on this scale.
	/// </summary>
	public float h;		// Hue
	public float s;		// Saturation
	public float b;		// Brigthness
	public float a;		// Alpha

	public HSBColor(float h, float s, float b, float a)
	{
		this.h = h;
		this.s = s;
		this.b = b;
		this.a = a;
	}

	public HSBColor(float h, float s, float b)
	{
		this.h = h;
		this.s = s;
		this.b = b;
		this.a = 1f;
	}

	/// <summary>
	/// Routes through the degree and percent setters, so the hue wraps into one turn and saturation
	/// and brightness are clamped to 0..100.
	/// </summary>
	public HSBColor(int h, int s, int b) : this(0f, 0f, 0f, 1f)
	{
		this.HueDegree	= h;
		this.SaturationPercent	= s;
		this.BrightnessPercent	= b;
	}

	public HSBColor(Color color)
	{
		HSBColor temp	= FromColor(color);
		this.h			= temp.Hue;
		this.s			= temp.Saturation;
		this.b			= temp.Brightness;
		this.a			= temp.Alpha;
	}

	public HSBColor(ref HSBColor temp)
	{
		this.h			= temp.Hue;
		this.s			= temp.Saturation;
		this.b			= temp.Brightness;
		this.a			= temp.Alpha;
	}

	public HSBColor(Color color, float sLerp, float bLerp)
	{
		HSBColor temp	= FromColor(color);
		this.h			= temp.Hue;
		this.s			= temp.Saturation;
		this.b			= temp.Brightness;
		this.a			= temp.Alpha;
	}

	public int HueDegree
	{
		get {
			return Mathf.FloorToInt(h * 360f);
		}

		set {
			float hue	= (float)value;

			// Negative hue
			if (hue < 0f) {
				// A negative angle counts back from 360. For example, -30 becomes 30 and then 330,
				// which stores h as about 0.917.
				hue = Mathf.Abs(hue) % 360f;
				hue = Mathf.FloorToInt(360f - hue);
			} else {
				hue %= 360f;
			}

			h = hue / 360f;
		}
	}

	public float SaturationPercent
	{
		get {
			return (s == 1f)? 100f: s * 100f;
		}

		set {
			float saturation;
			// Clamps to 0..100 before scaling, so a value of 150 stores s = 1.
			saturation	= Mathf.Max(0f, value);
			saturation	= Mathf.Min(100f, saturation);
			s			= saturation / 100f;
		}
	}

	public float BrightnessPercent
	{
		get {
			return (b == 1f)? 100f: b * 100f;
		}

		set {
			float brightness;
			brightness	= Mathf.Max(0f, value);
			brightness	= Mathf.Min(100f, brightness);
			b			= brightness / 100f;
		}
	}

	public float Hue
	{
		get {
			return h;
		}

		set {
			this.h = value;
		}
	}

	public float Saturation
	{
		get {
			return s;
		}

		set {
			this.s = value;
		}
	}

	public float Brightness
	{
		get {
			return b;
		}

		set {
			this.b = value;
		}
	}

	public float Alpha
	{
		get {
			return a;
		}

		set {
			this.a = value;
		}
	}

	public Color ToColor()
	{
		return ToColor(this);
	}

	public override string ToString ()
	{
		return ("H:" + h + " S:" + s + " B:" + b);
	}

	public static Color ModifyHue(Color c, float Hue)
	{
		HSBColor hsbc = FromColor(c);
		hsbc.h *= Hue;
		return hsbc.ToColor();
	}
	
	public static Color ModifySaturation(Color c, float saturation)
	{
		HSBColor hsbc = FromColor(c);
		hsbc.s *= saturation;
		return hsbc.ToColor();
	}
	
	public static Color ModifyBrightness(Color c, float brightness)
	{
		HSBColor hsbc = FromColor(c);
		hsbc.b *= brightness;
		return hsbc.ToColor();
	}

	public static HSBColor FromColor (Color color)
	{
		// Fully transparent input returns all zeros and drops its RGB.
		if (color.a == 0) {
			return new HSBColor(0, 0, 0, 0);
		}
		HSBColor result = new HSBColor ();
		result.a = color.a;
		float max, min;
		
		// Max max Color component
		if (color.r > color.g)
		{
			max = color.r;
			min = color.g;
		} else {
			max = color.g;
			min = color.r;
		}
		
		// After the red/green comparison, blue can only raise the max or lower the min.
		if (color.b > max)
			max = color.b;
		else if (color.b < min)
			min = color.b;
		
		// Example: for (1, 0.5, 0), max = 1, min = 0 and delta = 1. That gives b = 1, s = 1 and a
		// hue of 60 * 0.5 = 30 degrees, so h is about 0.083.
		var delta = max - min;
		
		// Getting Brightness
		result.b = max;
		
		// Getting Saturation
		if (max == 0f) {
			result.s = 0f;
		} else {
			result.s = (delta) / max;
		}
		
		float angHue;
		// A grey input has no spread between components, so its hue is pinned to 0.
		if (delta == 0f) {
			angHue = 0f;
		} else {
			angHue = 60f / (delta);
		}
		
		// Getting Hue
		if (max == color.r) {
			// A negative red-sector angle is shifted up by 360 to keep h within 0..1.
			if (color.g < color.b) {					// Between 300 & 360
				result.h = (360f + angHue * (color.g - color.b)) / 360f;
			} else {									// Between 0 & 60
				result.h = (angHue * (color.g - color.b)) / 360;
			}
		} else if (max == color.g) {					// Between 60 & 180
			result.h = (120f + angHue * (color.b - color.r))/360f;
		} else if (max == color.b) {					// Between 180 & 300
			result.h = (240f + angHue * (color.r - color.g))/360f;
		} else {
			result.h = 0f;
		}
		
		return result;
	}

	public static Color ToColor(HSBColor hsb)
	{
		int v = (int)Mathf.Round(hsb.b * 255);
		int r;
		// v is the largest output channel and p the smallest, both in 0..255. q is their spread
		// rescaled to 0..1.
		int p = (int)Mathf.Round((1 - hsb.s) * (hsb.b / 1) * 255);
		float q = (v - p) / 255f;
		
		if (hsb.h >= 0 && hsb.h <= (1f / 6f)) {
			// 1530 is 6 * 255, so across one sixth of the hue range the moving channel runs from p
			// to v. For example, h = 0.5 with s = b = 1 gives (0, 1, 1).
			r = (int)Mathf.RoundToInt(hsb.h * q * 1530 + p);
			return new Color(v / 255f, r / 255f, p / 255f, hsb.a);
		} else if (hsb.h <= (1f / 3f)) {
			r = (int)Mathf.RoundToInt(-((hsb.h - 1f / 6f) * q) * 1530 + v);
			return new Color(r / 255f, v / 255f, p / 255f, hsb.a);
		} else if (hsb.h <= (1f / 2f)) {
			r = (int)Mathf.RoundToInt((hsb.h - 1f / 3f) * q * 1530 + p);
			return new Color(p / 255f, v / 255f, r / 255f, hsb.a);
		} else if (hsb.h <= (2f / 3f)) {
			r = (int)Mathf.RoundToInt(-((hsb.h - 1f / 2f) * q) * 1530 + v);
			return new Color(p / 255f, r / 255f, v / 255f, hsb.a);
		} else if (hsb.h <= (5f / 6f)) {
			r = (int)Mathf.RoundToInt((hsb.h - 2f / 3f) * q * 1530 + p);
			return new Color(r / 255f, p / 255f, v / 255f, hsb.a);
		} else if (hsb.h <= 1f) {
			r = (int)Mathf.RoundToInt(-((hsb.h - 5f / 6f) * q) * 1530 + v);
			return new Color(v / 255f, p / 255f, r / 255f, hsb.a);
		}
		// Only a hue above 1 reaches this line, and it returns transparent black.
		return new Color(0f, 0f, 0f, 0f);
	}


	/// <summary>
	/// Wraps t once into 0..1. The result rises from p to q over the first sixth, holds at q until
	/// 0.5, falls back to p by two thirds, and then stays at p.
	/// </summary>
	public static float hue2rgb(float p, float q, float t) {
		if(t < 0f){
			t += 1;
		}
		if(t > 1f){
			t -= 1;
		}
		if(t < 1f/6f){
			return p + (q - p) * 6 * t;
		}
		if(t < 0.5f){
			return q;
		}
		if(t < 2f/3f){
			return p + (q - p) * (2f/3f - t) * 6;
		}
		return p;
	}

	public static HSBColor Lerp (HSBColor from, HSBColor to, float t)
	{
		float h;
		float s;
		// Against a black or grey endpoint, hue and saturation come from the other endpoint, so
		// the blend does not sweep through unrelated hues.
		if(from.b == 0){
			h = to.h;
			s = to.s;
		} else if(to.b == 0){
			h = from.h;
			s = from.s;
		} else {
			if(from.s == 0){
				h = to.h;
			} else if(to.s == 0){
				h = from.h;
			} else {
				// Takes the shorter way round the circle. For example, 350 to 10 degrees at t =
				// 0.5 gives 360, so h = 1.
				float angle = Mathf.LerpAngle(from.h * 360, to.h * 360, t);
				while(angle < 0f) {
					angle += 360;
				}
				while(angle > 360){
					angle -= 360;
				}
				h = angle / 360f;
			}
			s = Mathf.Lerp(from.s, to.s, t);
		}
		return new HSBColor(h, s, Mathf.Lerp(from.b, to.b, t), 
			Mathf.Lerp(from.a, to.a, t));
	}
}
