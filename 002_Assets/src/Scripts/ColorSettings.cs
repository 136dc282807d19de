/*
 * Loads color rows from the database into name-keyed dictionaries, one per color type, and saves
 * them back to the server as JSON. LoadSettings turns each ColorDataDB row into a ColorDefinition
 * and passes it to AddColorDefinition on a fresh Settings. That Settings then replaces both the
 * instance field and the static Current, which every lookup reads. Start creates an empty Current
 * only if none exists. Save serializes the instance field, which only LoadSettings assigns, so it
 * depends on an earlier load on the same component.
 */
using UnityEngine;
using System.Collections.Generic;
using Velverix.Utilities.MiniJSON;

/// <summary>
/// DB entry for color data.
/// </summary>
public class ColorDataDB
{
    /// <summary>
    /// Marks id as the SimpleSQL table key; the value becomes ColorDefinition.id unchanged.
    /// </summary>
    [SimpleSQL.PrimaryKey]
    public int id { get; set; }
    public string name { get; set; }
    /// <summary>
    /// Holds a ColorType member name as text, which LoadSettings parses with Enum.Parse; a string
    /// that fails to parse makes the row fall back to Skin.
    /// </summary>
    public string type { get; set; }
    public int hueOffset { get; set; }
    public int saturationOffset { get; set; }
    public int brightnessOffset { get; set; }
    /// <summary>
    /// Cast straight to ECareerColorType and only used when the row is a Shirt color, to place it
    /// in the home or away career list.
    /// </summary>
    public int careerColorType { get; set; }
    /// <summary>
    /// Comma-separated integers, for example "3,7,12", which the ColorDefinition constructor turns
    /// into matchingColorIds [3, 7, 12].
    /// </summary>
    public string matchingColorData { get; set; }
}

/// <summary>
/// A single color definition.
/// </summary>
public class ColorDefinition
{
    public int id = -1;
    public ColorType colorType = ColorType.Shirt;
    public string name;
    public HSBOffset colorOffset;
    /// <summary>
    /// Stays null when the matching data is null or empty, so readers must handle null as well as a
    /// list.
    /// </summary>
    public List<int> matchingColorIds = null;

    public ColorDefinition()
    {
    }

    public ColorDefinition(int id, ColorType type, string name, HSBOffset colorOffset, string matchingColorData)
    {
        this.id = id;
        this.colorType = type;
        this.name = name;
        this.colorOffset = colorOffset;

        // A bad entry stops the loop but not construction: "3,x,7" adds 3, then
        // Convert.ToInt32("x") throws. The error is logged and the list keeps only [3]; an empty
        // segment as in "3,,7" fails the same way.
        try
        {
            if (!string.IsNullOrEmpty(matchingColorData))
            {
                matchingColorIds = new List<int>();
                string[] idList = matchingColorData.Split(',');

                foreach (string s in idList)
                {
                    matchingColorIds.Add(System.Convert.ToInt32(s));
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Failed to extract matching color ids! Error: " + e.ToString());
        }
    }

    /// <summary>
    /// Writes JSON-shaped text by hand with the offset's own ToJSON output embedded unquoted, e.g.
    /// {"colorType":"Hair","name":"brown","colorOffset":...}; id and matching ids are left out.
    /// </summary>
    public override string ToString()
    {
        return "{" +
                    string.Format("\"colorType\":\"{0}\",\"name\":\"{1}\",\"colorOffset\":{2}", colorType.ToString(), name, colorOffset.ToJSON()) + 
                "}";
    }
}

/// <summary>
/// Holds all color types used by the game. Used for colorization of materials.
/// </summary>
public class ColorSettings : MonoBehaviour
{
    /// <summary>
    /// Shared by every ColorSettings component; the last successful LoadSettings on any of them
    /// decides what all lookups see.
    /// </summary>
    public static Settings Current { get; private set; }

    private Settings m_settings;

    /// <summary>
    /// The null check keeps Start from wiping settings already loaded before it ran; without it,
    /// lookups before a load would hit a null Current.
    /// </summary>
    void Start()
    {
        if(Current == null)
        {
            Current = new Settings();
        }
    }

    /// <summary>
    /// Runs synchronously despite the callback: the rows are fetched and onDone is invoked before
    /// this method returns, with false only when the row list is null.
    /// </summary>
    public void LoadSettings(System.Action<bool> onDone)
    {
        onDone(LoadSettings(DatabaseManager.Instance.GetColorSettings()));
    }

    /// <summary>
    /// Fills a new Settings and swaps it in at the end, so Current never exposes a half-built set;
    /// an empty list still succeeds and leaves every dictionary empty.
    /// </summary>
    bool LoadSettings(List<ColorDataDB> dataList)
    {
        if (dataList == null)
        {
            Debug.LogError("Can not load settings from null!");
            return false;
        }

        Settings newSettings = new Settings();

        foreach( ColorDataDB data in dataList)
        {
            // A null, empty or unknown type string makes Enum.Parse throw, so the row is kept
            // under Skin instead of being dropped.
            var colorType = ColorType.Skin;
            try
            {
                colorType = (ColorType)System.Enum.Parse(typeof(ColorType), data.type);
            }
            catch
            {
                Debug.LogError("Failed to cast color type string to correct enum value! Type: " + data.type);
            }

            ColorDefinition definition = new ColorDefinition(data.id, colorType, data.name, new HSBOffset(){HueOffset = data.hueOffset, BrightnessOffset = data.brightnessOffset, SaturationOffset = data.saturationOffset},data.matchingColorData);
            // Rows of the same type with the same name collapse into one entry, and the later row
            // wins.
            newSettings.AddColorDefinition(definition, (ECareerColorType)data.careerColorType);
        }

        m_settings = newSettings;
        Current = newSettings;
        return true;
    }

    /// <summary>
    /// onDone is passed straight to AskServer as the success callback; the error path logs and
    /// reports false through the same callback.
    /// </summary>
    public void Save(System.Action<bool> onDone)
    {
        Velverix.Utilities.AskServer.SetColorSettings(m_settings.ToJSON(),
            onDone,
            (string error) => { 
                Debug.LogError("Failed to save settings!");
                onDone(false);
            }
        );
    }

    /// <summary>
    /// Reads the static Current rather than this component's own settings; ShirtAdditions maps to
    /// KitAdditionsColors, which is the same dictionary as ShirtAdditionsColors. Any ColorType
    /// value not listed throws.
    /// </summary>
    public Dictionary<string, ColorDefinition> GetColors(ColorType type)
    {
        switch (type)
        {
            case ColorType.Shirt:           return ColorSettings.Current.ShirtColors;
            case ColorType.Boots:           return ColorSettings.Current.BootColors;
            case ColorType.Skin:            return ColorSettings.Current.SkinColors;
            case ColorType.Hair:            return ColorSettings.Current.HairColors;
            case ColorType.Shorts:          return ColorSettings.Current.ShortsColors;
            case ColorType.ShirtAdditions:  return ColorSettings.Current.KitAdditionsColors;
            case ColorType.GKShirt:         return ColorSettings.Current.GKShirtColors;
            case ColorType.GKShirtAdditions:return ColorSettings.Current.GKShirtAdditionsColors;
            case ColorType.GKShorts:        return ColorSettings.Current.GKShortsColors;
            default:
                throw new UnityException("Unkown type: " + type.ToString());
        }
    }

    /// <summary>
    /// Contains a collection of color lists. Access via types.
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// A single shared sentinel returned by every failed lookup, so a change made to it through
        /// one caller shows up for all later misses.
        /// </summary>
        private static readonly ColorDefinition InvalidColor = new ColorDefinition(-1, ColorType.Skin, "invalid", new HSBOffset(-100, -100, 100), string.Empty);


        #region Colors
        /// <summary>
        /// Each property indexes m_colors by the enum's integer value, which lines up with the
        /// constructor's slots only while ColorType values run 0, 1, 2 and so on in declaration
        /// order.
        /// </summary>
        public Dictionary<string, ColorDefinition> ShirtColors { get { return m_colors[(int)ColorType.Shirt]; } }
        public Dictionary<string, ColorDefinition> ShirtAdditionsColors { get { return m_colors[(int)ColorType.ShirtAdditions]; } }
        public Dictionary<string, ColorDefinition> BootColors { get { return m_colors[(int)ColorType.Boots]; } }
        public Dictionary<string, ColorDefinition> SkinColors { get { return m_colors[(int)ColorType.Skin]; } }
        public Dictionary<string, ColorDefinition> HairColors { get { return m_colors[(int)ColorType.Hair]; } }
        public Dictionary<string, ColorDefinition> ShortsColors { get { return m_colors[(int)ColorType.Shorts]; } }
        /// <summary>
        /// Same slot as ShirtAdditionsColors; both names return one dictionary.
        /// </summary>
        public Dictionary<string, ColorDefinition> KitAdditionsColors { get { return m_colors[(int)ColorType.ShirtAdditions]; } }
        public Dictionary<string, ColorDefinition> GKShirtColors { get { return m_colors[(int)ColorType.GKShirt]; } }
        public Dictionary<string, ColorDefinition> GKShirtAdditionsColors { get { return m_colors[(int)ColorType.GKShirtAdditions]; } }
        public Dictionary<string, ColorDefinition> GKShortsColors { get { return m_colors[(int)ColorType.GKShorts]; } }
        /// <summary>
        /// Holds only Shirt definitions, in the order they were first added.
        /// </summary>
        public List<ColorDefinition> CareerHomeColors { get { return m_careerHomeColors; } }
        public List<ColorDefinition> CareerAwayColors { get { return m_careerAwayColors; } }
        #endregion

        /// <summary>
        /// Slot i holds the dictionary for the ColorType whose integer value is i, keyed by color
        /// name.
        /// </summary>
        private List<Dictionary<string, ColorDefinition>> m_colors = new List<Dictionary<string, ColorDefinition>>();
        private List<ColorDefinition> m_careerHomeColors = new List<ColorDefinition>();
        private List<ColorDefinition> m_careerAwayColors = new List<ColorDefinition>();


        /// <summary>
        /// Constructs the structure allocating space for all available ColorTypes.
        /// </summary>
        public Settings()
        {
            // Adds one empty dictionary per enum member in declaration order; an enum of five
            // members yields slots 0 to 4.
            var values = System.Enum.GetValues(typeof(ColorType));

            foreach (ColorType ct in values)
            {
                m_colors.Add(new Dictionary<string,ColorDefinition>());
            }
        }

        /// <summary>
        /// Compares names exactly as stored; the Get...Color lookups lower-case their argument, so
        /// "Red" counts as unique next to "red".
        /// </summary>
        public bool IsNameUnique(string name, ColorType colorType)
        {
            var colors = m_colors[(int)colorType];

            if(colors== null)
            {
                throw new UnityException("No color list found for type: " + colorType);
            }

            return !colors.ContainsKey(name);
        }

        /// <summary>
        /// Adds a new color definition to the structure.
        /// </summary>
        public void AddColorDefinition(ColorDefinition definition,  ECareerColorType careerColorType)
        {
            // A null definition is logged and ignored rather than thrown.
            if(definition == null)
            {
                Debug.Log("Cannot add a color definition that's null!");
                return;
            }
            
            var colors = m_colors[(int)definition.colorType];

            if(colors== null )
            {
                throw new UnityException("No color list found for type: " + definition.colorType);
            }

            // A duplicate replaces the dictionary entry but skips the career step below. The
            // earlier definition stays in a career list, and the new one is not added to either
            // list.
            if (colors.ContainsKey(definition.name))
            {
                Debug.LogWarning("Duplicate of name:" + definition.name + " in color list: " + definition.colorType);
                colors[definition.name] = definition;
            }
            else
            {
                colors.Add(definition.name, definition);

                // Add color to career team definitions
                if (definition.colorType == ColorType.Shirt && careerColorType != ECareerColorType.Undefined)
                {
                    if (careerColorType == ECareerColorType.Home)
                    {
                        m_careerHomeColors.Add(definition);
                    }
                    else
                    {
                        m_careerAwayColors.Add(definition);
                    }
                }
            }
        }

        /// <summary>
        /// Fetch the color dictionary matching the given color type. Will return null if no matching found.
        /// </summary>
        public Dictionary<string, ColorDefinition> GetColors(ESpriteKitColorType kitColorType)
        {
            // Maps by member name: the kit type's ToString must equal a ColorType name for the
            // parse to succeed. Otherwise the error is logged and null is returned.
            ColorType type = ColorType.Shirt;
            try
            {
                type = (ColorType)System.Enum.Parse(typeof(ColorType), kitColorType.ToString());
                return m_colors[(int)type];
            }
            catch (System.Exception)
            {
                Debug.LogError("Failed to get colors for kit type: " + kitColorType);
            }

            return null;
        }

        /// <summary>
        /// Returns a random shirt color name, differing from the given exclusion.
        /// </summary>
        public string GetRandomShirtColorName(string exclude)
        {
            // Exact-case comparison against exclude; with a single shirt color equal to exclude,
            // the list handed to RandomElement is empty.
            List<string> shirtColors = new List<string>();
            foreach (var pair in ShirtColors)
            {
                if (pair.Key != exclude)
                {
                    shirtColors.Add(pair.Key);
                }
            }
            return shirtColors.RandomElement();
        }

        /// <summary>
        /// Fetch a specific shirt color.
        /// </summary>
        public ColorDefinition GetShirtColor(string color)
        {
            // Null returns the sentinel silently, while an unknown name also logs an error.
            if (color == null) return InvalidColor;
            var shirtColors = ShirtColors;
            // The key is lower-cased first, so only names stored in lower case can be found; "Red"
            // matches a stored "red" but never a stored "Red".
            if(shirtColors.ContainsKey(color.ToLower()))
            {
                return shirtColors[color.ToLower()];
            }
            Debug.LogError("Invalid shirt color:" + color.ToLower());
            return InvalidColor;
        }

        /// <summary>
        /// Fetch a specific additions color.
        /// </summary>
        public ColorDefinition GetShirtAdditionsColor(string color)
        {
            if (color == null) return InvalidColor;
            var colors = ShirtAdditionsColors;
            if (colors.ContainsKey(color.ToLower()))
            {
                return colors[color.ToLower()];
            }
            Debug.LogError("Invalid shirt color:" + color.ToLower());
            return InvalidColor;
        }

        /// <summary>
        /// Fetch a specific boot color.
        /// </summary>
        public ColorDefinition GetBootColor(string color)
        {
            return InvalidColor;
        }

        /// <summary>
        /// Fetch a specific hair color.
        /// </summary>
        public ColorDefinition GetHairColor(string color)
        {
            // No null guard here, unlike the shirt getters, so color must be non-null or ToLower
            // throws.
            var hairColors = HairColors;
            if (hairColors.ContainsKey(color.ToLower()))
            {
                return hairColors[color.ToLower()];
            }
            Debug.LogError("Invalid hair color:" + color.ToLower());
            return InvalidColor;
        }

        /// <summary>
        /// Fetch a specific skin color.
        /// </summary>
        public ColorDefinition GetSkinColor(string color)
        {
            var skinColors = SkinColors;
            if (skinColors.ContainsKey(color.ToLower()))
            {
                return skinColors[color.ToLower()];
            }
            Debug.LogError("Invalid skin color:" + color.ToLower());
            return InvalidColor;
        }

        /// <summary>
        /// Fetch a specific shorts color.
        /// </summary>
        public ColorDefinition GetShortsColor(string color)
        {
            var shortsColors = ShortsColors;
            if (shortsColors.ContainsKey(color.ToLower()))
            {
                return shortsColors[color.ToLower()];
            }
            // A missing shorts color is only a warning, where the other getters log errors.
            Debug.LogWarning("Invalid shorts color:" + color.ToLower());
            return InvalidColor;
        }

        /// <summary>
        /// Fetch the kit additions color.
        /// </summary>
        public ColorDefinition GetKitAdditionsColor(string color)
        {
            // Reads the same dictionary as GetShirtAdditionsColor, so both return the same
            // definition for a name.
            if (color == null) return InvalidColor;
            var additionsColors = KitAdditionsColors;
            if (additionsColors.ContainsKey(color.ToLower()))
            {
                return additionsColors[color.ToLower()];
            }
            Debug.LogError("Invalid kit addition color:" + color.ToLower());
            return InvalidColor;
        }

        public ColorDefinition GetGKShirtColor(string color)
        {
            // The local copy hides the property of the same name, so this. is needed to read the
            // property.
            var GKShirtColors = this.GKShirtColors;
            if (GKShirtColors.ContainsKey(color.ToLower()))
            {
                return GKShirtColors[color.ToLower()];
            }
            Debug.LogError("Invalid GKShirt color:" + color.ToLower());
            return InvalidColor;
        }

        public ColorDefinition GetGKShirtAdditionsColor(string color)
        {
            var GKShirtAdditionsColors = this.GKShirtAdditionsColors;
            if (GKShirtAdditionsColors.ContainsKey(color.ToLower()))
            {
                return GKShirtAdditionsColors[color.ToLower()];
            }
            Debug.LogError("Invalid GKShirtAdditions color:" + color.ToLower());
            return InvalidColor;
        }

        public ColorDefinition GetGKShortsColor(string color)
        {
            var GKShortsColors = this.GKShortsColors;
            if (GKShortsColors.ContainsKey(color.ToLower()))
            {
                return GKShortsColors[color.ToLower()];
            }
            Debug.LogError("Invalid GKShorts color:" + color.ToLower());
            return InvalidColor;
        }

        /// <summary>
        /// Flattens every per-type dictionary, in slot order, into one list before serializing, so
        /// the output is a single array with no grouping by type.
        /// </summary>
        public string ToJSON()
        {
            List<ColorDefinition> colors = new List<ColorDefinition>();
            foreach (var kv in m_colors )
            {
                colors.AddRange(kv.Values);
            }
            return Json.Serialize(colors);
        }

       
    }
    
}
