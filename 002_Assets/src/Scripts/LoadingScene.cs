using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// The loading screen: a panel that fades in over everything with a text, loads a level behind it and fades out
/// once the level is loaded. It is kept through scene loads, made on first use if no scene holds one, and runs on
/// real time, so it works while the game is paused.
/// </summary>
public class LoadingScene : MonoBehaviour
{
    public UILabel m_label = null;
    public float m_fadeTime = 0.25f;

    private UIPanel m_panel = null;
    private bool m_isLoading = false;

    private static LoadingScene s_instance = null;

    private static LoadingScene Instance
    {
        get
        {
            if (s_instance == null)
            {
                // Awake runs inside AddComponent and sets s_instance, so the getter returns the
                // new object.
                new GameObject("LoadingScene").AddComponent<LoadingScene>();
            }

            return s_instance;
        }
    }

    private void Awake()
    {
        // A second copy, such as one held by a loaded scene, removes itself so the first stays.
        if (s_instance != null && s_instance != this)
        {
            Destroy(gameObject);
            return;
        }

        s_instance = this;
        DontDestroyOnLoad(gameObject);

        m_panel = GetComponent<UIPanel>();

        if (m_panel == null)
        {
            m_panel = gameObject.AddComponent<UIPanel>();
        }

        m_panel.alpha = 0.0f;
    }

    /// <summary>
    /// Fades the screen in with the text; onShown is called once it covers everything.
    /// </summary>
    public static void Show(string text, Action onShown = null)
    {
        LoadingScene instance = Instance;
        // Stopping running fades lets the latest Show or Hide win; an interrupted Show never calls
        // its onShown, so a load waiting on it does not start.
        instance.StopAllCoroutines();
        instance.StartCoroutine(instance.FadeRoutine(text, 1.0f, 0.0f, onShown));
    }

    public static void Hide(bool instant = false, float delay = 0.0f)
    {
        LoadingScene instance = Instance;
        instance.StopAllCoroutines();
        // instant passes -1, which skips both the wait and the fade.
        instance.StartCoroutine(instance.FadeRoutine(null, 0.0f, instant ? -1.0f : delay, null));
    }

    /// <summary>
    /// Shows the screen, waits the delay, lets onLoad clean up (it calls the action it is given when done)
    /// and loads the level; the screen hides when the level is loaded.
    /// </summary>
    public static void LoadLevel(string levelName, string text = "", float delay = 0.0f, Action<Action> onLoad = null)
    {
        Show(text, delegate
        {
            // Started only once the screen covers everything, so the level swap is not seen.
            Instance.StartCoroutine(Instance.LoadRoutine(levelName, delay, onLoad));
        });
    }

    private IEnumerator LoadRoutine(string levelName, float delay, Action<Action> onLoad)
    {
        yield return WaitRealTime(delay);

        Action load = delegate
        {
            // Set before loading, so OnLevelWasLoaded hides only after loads started here.
            m_isLoading = true;
            Application.LoadLevel(levelName);
        };

        if (onLoad != null)
        {
            onLoad(load);
        }
        else
        {
            load();
        }
    }

    private void OnLevelWasLoaded(int level)
    {
        if (m_isLoading)
        {
            m_isLoading = false;
            Hide();
        }
    }

    // A negative delay fades at once.
    private IEnumerator FadeRoutine(string text, float targetAlpha, float delay, Action onDone)
    {
        if (text != null && m_label != null)
        {
            m_label.text = text;
        }

        yield return WaitRealTime(delay);

        // Fades from the current alpha, so a fade cut short goes on without a jump.
        float startAlpha = m_panel.alpha;
        float time = 0.0f;

        while (delay >= 0.0f && time < m_fadeTime)
        {
            m_panel.alpha = Mathf.Lerp(startAlpha, targetAlpha, time / m_fadeTime);
            // Unscaled time, so the fade runs at time scale 0.
            time += Time.unscaledDeltaTime;
            yield return null;
        }

        // The exact target is set after the loop, since the last lerp step stops short of it.
        m_panel.alpha = targetAlpha;

        if (onDone != null)
        {
            onDone();
        }
    }

    private IEnumerator WaitRealTime(float seconds)
    {
        // realtimeSinceStartup ignores the time scale; with zero or fewer seconds the loop ends
        // without waiting.
        float end = Time.realtimeSinceStartup + seconds;

        while (Time.realtimeSinceStartup < end)
        {
            yield return null;
        }
    }
}
