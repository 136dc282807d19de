using UnityEngine;

/**
 * LOCALIZED UI LABEL
 * 
 * This class refreshes the UILabel text whenever the language is being changed.
 * No perfomance issues will arise, as the connection is being established
 * through a event callback.
 * 
 * World: 2D menu
 * Player: 2D menu
 * 
 */

[RequireComponent(typeof(UILabel))]
public class LocalizedUILabel : MonoBehaviour
{
    private UILabel m_label;

    /// <summary>
    /// The key to look up in the .csv list of keys.
    /// </summary>
    public string m_localizedKey = "Insert_Key_Here";

	private void Awake()
	{
        m_label = GetComponent<UILabel>();
	}

	private void OnEnable()
	{
		if(Application.isPlaying)
		{
            LanguageManager languageManager = LanguageManager.Instance; // Guarantee access to it when needed
            languageManager.OnChangeLanguage += OnChangeLanguage;
            // Applies the current language immediately, since the label missed any change made
            // while it was disabled.
            OnChangeLanguage(languageManager);	
        }
	}

	private void OnDisable()
	{
        // Checks HasInstance first so that disabling does not depend on the manager still
        // existing.
        if(LanguageManager.HasInstance)
        {
            LanguageManager languageManager = LanguageManager.Instance;

            if(languageManager != null)
            {
                languageManager.OnChangeLanguage -= OnChangeLanguage;
            }
        }
	}
	
	private void OnChangeLanguage(LanguageManager thisLanguageManager)
	{
        if(m_label != null)
        {
            m_label.text = LanguageManager.Instance.GetTextValue(m_localizedKey);
        }
	}
}
