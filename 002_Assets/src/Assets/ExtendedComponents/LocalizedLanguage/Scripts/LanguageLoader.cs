using UnityEngine;

/**
 * LANGUAGE LOADER
 * 
 * This class loads a language instantly upon start, mainly by detecting the
 * user's system language.
 * 
 * World: any
 * Player: any
 */
public class LanguageLoader : MonoBehaviour
{
	public bool m_forceLoad = false;

    private LanguageManager m_languageManager = null;

	public string m_originalSupportedLanguage = "en";
	public string m_userSystemLanguage = "en";
	public string m_currentlyLoadedLanguage = "en";
	public string m_forceLoadLanguage = "en";

    private static LanguageLoader instance = null;

	private void Awake()
	{
        // Only allow one instance.

        if(instance != null)
        {
            // A second loader removes itself immediately, so only the first loader's settings
            // apply and persist across scenes.
            DestroyImmediate(gameObject);
            return;
        }

        // Try to detect the user's system language.

        m_languageManager = LanguageManager.Instance;
		
		m_languageManager.defaultLanguage = m_originalSupportedLanguage;
		m_languageManager.SetDefaultLanguage(m_originalSupportedLanguage);
		
		m_userSystemLanguage = m_languageManager.GetSystemLanguage();
		
		if(!m_forceLoad)
        {
            // A language is only loaded instantly if it's found. If not, the
            // defined default language will be used as fallback.

            if(m_languageManager.IsLanguageSupported(m_userSystemLanguage))
            {
                m_languageManager.ChangeLanguage(m_userSystemLanguage);
            }
		}
		else
        {
			// Force load a language instead.
			
			ForceLoadLanguage();
		}
		
		// Reads back the manager's actual language, which stays the default when the system
		// language is unsupported.
		m_currentlyLoadedLanguage = m_languageManager.language;

        // We're done.

        instance = this;

		DontDestroyOnLoad(gameObject);
	}
	
	private void OnEnable()
	{
		// m_languageManager is only set once Awake runs to completion, so a loader that returned
		// early never subscribes.
		if(Application.isPlaying && m_languageManager != null)
		{
			m_languageManager.OnChangeLanguage += OnChangeLanguage;
		}
	}
	
	private void OnDisable() {
		
		// Unsubscribes only while the manager still exists.
		if(m_languageManager != null && LanguageManager.HasInstance)
		{
			m_languageManager.OnChangeLanguage -= OnChangeLanguage;
		}
	}
	
	private void Update()
	{
		// Setting m_forceLoad at runtime forces one load on the next frame; ForceLoadLanguage
		// clears the flag again.
		if(m_forceLoad)
		{
			ForceLoadLanguage();
		}
	}
	
	private void ForceLoadLanguage()
	{
		if(m_languageManager.IsLanguageSupported(m_forceLoadLanguage))
		{
			m_languageManager.ChangeLanguage(m_forceLoadLanguage);
		}
		else
		{
			Debug.LogError("LanguageLoader.cs: Force load language is not supported! - " + m_forceLoadLanguage);
		}
		
		// Cleared even when the language is unsupported, so the error is logged once per request
		// rather than every frame.
		m_forceLoad = false;
	}
	
	/// <summary>
	/// Keeps m_currentlyLoadedLanguage in step with language changes made anywhere else.
	/// </summary>
	private void OnChangeLanguage(LanguageManager thisLanguageManager)
	{
		m_currentlyLoadedLanguage = thisLanguageManager.language;
	}
}
