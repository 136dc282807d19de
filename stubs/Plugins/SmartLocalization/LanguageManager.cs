// Stand-in for Smart Localization's LanguageManager: the texts of one language at a time, read from the text asset
// Resources/Localization/Language.<code> (.resx: <data name="key"><value>text</value></data>); the system language
// is the process's UI culture.
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using UnityEngine;

public class LanguageManager : MonoBehaviour
{
    public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);

    private static LanguageManager s_instance;

    private readonly Dictionary<string, string> m_texts = new Dictionary<string, string>();

    public string defaultLanguage = "en";
    public string language = string.Empty;

    public event ChangeLanguageEventHandler OnChangeLanguage;

    public static bool HasInstance { get { return s_instance != null; } }

    // Created on first use and kept through scene loads.
    public static LanguageManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                GameObject go = new GameObject("LanguageManager");
                DontDestroyOnLoad(go);
                go.AddComponent<LanguageManager>();
            }
            return s_instance;
        }
    }

    private void Awake()
    {
        s_instance = this;
        ChangeLanguage(defaultLanguage);
    }

    private void OnDestroy()
    {
        if (s_instance == this)
        {
            s_instance = null;
        }
    }

    public void SetDefaultLanguage(string languageCode)
    {
        defaultLanguage = languageCode;
        if (string.IsNullOrEmpty(language))
        {
            ChangeLanguage(languageCode);
        }
    }

    public string GetSystemLanguage()
    {
        return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
    }

    public bool IsLanguageSupported(string languageCode)
    {
        return Load(languageCode) != null;
    }

    public void ChangeLanguage(string languageCode)
    {
        TextAsset asset = Load(languageCode);
        if (asset == null)
        {
            Debug.LogError("LanguageManager: language not supported - " + languageCode);
            return;
        }
        m_texts.Clear();
        foreach (XElement data in XDocument.Parse(asset.text).Root.Elements("data"))
        {
            m_texts[(string)data.Attribute("name")] = (string)data.Element("value");
        }
        language = languageCode;
        if (OnChangeLanguage != null)
        {
            OnChangeLanguage(this);
        }
    }

    // The text of the key in the current language; an unknown key logs an error and gives null.
    public string GetTextValue(string key)
    {
        string text;
        if (key != null && m_texts.TryGetValue(key, out text))
        {
            return text;
        }
        Debug.LogError("LanguageManager: no text for key " + key + " in language " + language);
        return null;
    }

    private static TextAsset Load(string languageCode)
    {
        return string.IsNullOrEmpty(languageCode) ? null : Resources.Load("Localization/Language." + languageCode) as TextAsset;
    }
}
