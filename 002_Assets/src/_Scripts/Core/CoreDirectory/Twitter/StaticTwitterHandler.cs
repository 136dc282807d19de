/*
 * Persistent single-instance component that owns an ITwitterManager and provides static PostStatus
 * calls. Each call chains initialization, login, a confirmation popup and the post itself. Awake
 * keeps the first instance across scene loads and destroys later copies; OnDestroy closes the
 * manager. The static path runs as nested callbacks: CheckAndInitialize, then CheckAndLogin, then
 * a UIShopLoadingPopup under the given parent, whose confirm action posts and whose cancel action
 * reports false. Each early exit along the chain reports false to the caller's callback.
 */
using UnityEngine;

public class StaticTwitterHandler : MonoBehaviour {

    private static StaticTwitterHandler s_instance = null;
    public static bool HasInstance { get { return s_instance != null; } }

    public bool IsInitialized {
        get {
            if (m_twitterManager != null) return m_twitterManager.IsInitialized;
            return false;
        }
    }
    public ITwitterManager TwitterManager { get { return m_twitterManager; } }

    /// <summary>
    /// When set and GameSettings.Current exists, credentials come from game settings; otherwise
    /// they come from the two serialized fields below.
    /// </summary>
    public bool m_useGameSettings = true;
    public string m_twitterConsumerKey;
    public string m_twitterConsumerSecret;
    public GameObject m_popupPrefab;

    private ITwitterManager m_twitterManager;

    private void Awake() {
        if (s_instance != null) {
            // The whole duplicate GameObject is destroyed, not just this component.
            Destroy(gameObject);
        } else {
            s_instance = this;
            // Passing the component keeps its GameObject alive across scene loads.
            DontDestroyOnLoad(s_instance);
        }
    }

    private void OnDestroy() {
        Close();
    }

    private void Close() {
        if (m_twitterManager != null && m_twitterManager.IsInitialized) m_twitterManager.Close(null);
        m_twitterManager = null;
    }

    public void Initalize(System.Action<bool> onDone) {

        // Any existing manager is closed and discarded first, so repeated initialization replaces
        // it instead of stacking event registrations.
        Close();

        if (m_useGameSettings && GameSettings.Current != null) {
            m_twitterManager = new Prime31TwitterManager(GameSettings.Current.twitterConsumerKey, GameSettings.Current.twitterConsumerSecret);
        } else {
            m_twitterManager = new Prime31TwitterManager(m_twitterConsumerKey, m_twitterConsumerSecret);
        }

        if (m_twitterManager != null) {
            m_twitterManager.Initialize(onDone);
        } else {
            if (onDone != null) onDone(false);
        }
    }

    private static void CheckAndInitialize(System.Action<bool> onDone) {
        // Requires s_instance to be set; LoginAndPostStatus checks this before calling.
        if (!s_instance.IsInitialized) {
            s_instance.Initalize(onDone);
        } else {
            if (onDone != null) onDone(true);
        }
    }

    private static void CheckAndLogin(System.Action<bool> onDone) {
        if (!s_instance.IsInitialized) {
            if (onDone != null) onDone(false);
            return;
        }

        // The login dialog is shown only when no user is logged in; otherwise success is reported
        // at once.
        if (!s_instance.TwitterManager.IsLoggedIn) {
            s_instance.TwitterManager.LogIn(onDone);
        } else {
            if (onDone != null) onDone(true);
        }
    }

    private static void LoginAndPostStatus(string status, string pathToImage, System.Action<bool> onDone, Transform parent) {

        if (s_instance != null) {
            CheckAndInitialize((initializationSuccess) => {
                if (initializationSuccess) {
                    CheckAndLogin((loginSuccess) => {
                        if (loginSuccess) {
                            // The popup is created under the given parent, so parent must not be
                            // null on this path.
                            GameObject popupObject = NGUITools.AddChild(parent.gameObject, s_instance.m_popupPrefab);
                            UIShopLoadingPopup popup = popupObject.GetComponent<UIShopLoadingPopup>();

                            // The popup shows the clamped text, while the manager clamps the
                            // unmodified status again when it posts.
                            string replacedStatus = TwitterTools.ClampTwitterStatus(status, pathToImage != null);
                            popup.InitializeAndShow("TWITTER", "Do you want to tweet - \"" + replacedStatus + "\"?", true, () => {

                                if (pathToImage == null) {
                                    s_instance.TwitterManager.PostStatusUpdate(status, onDone);
                                } else {
                                    s_instance.TwitterManager.PostStatusUpdate(status, pathToImage, onDone);
                                }

                                // The popup is destroyed after the post is issued; the cancel
                                // action also destroys it and then reports false.
                                Destroy(popupObject);
                            }, true, () => { Destroy(popupObject); if (onDone != null) onDone(false); });
                        } else {
                            if (onDone != null) onDone(false);
                        }
                    });
                } else {
                    if (onDone != null) onDone(false);
                }
            });
        } else {
            Debug.LogWarning("Cannot tweet! No Twitter Manager present");
            if (onDone != null) onDone(false);
        }
    }

    public static void PostStatus(string status, string pathToImage, System.Action<bool> onDone, Transform parent) {
        LoginAndPostStatus(status, pathToImage, onDone, parent);
    }


    public static void PostStatus(string status, System.Action<bool> onDone, Transform parent) {
        LoginAndPostStatus(status, null, onDone, parent);
    }


}
