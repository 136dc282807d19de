// The menu scene's outside services: the main-thread runner, sign-in and achievements, Twitter (with its
// confirmation popup), ads and analytics; each keeps itself across scenes.
using UnityEngine;

namespace Host
{
    public static partial class SceneBuilders
    {
        /// <summary>
        /// Builds the menu scene's outside services as scene objects: the hook only calls
        /// BuildServices, which first starts the Threader, then creates one object for each of the
        /// social, achievement, ad and analytics components, and finally builds the Twitter handler
        /// with its confirmation popup.
        /// </summary>
        static partial void CreateServices()
        {
            BuildServices();
        }

        public static void BuildServices()
        {
            Threader.ForceInitialize();
            new GameObject("SocialCenter").AddComponent<SocialCenter>();
            new GameObject("AchievementHandler").AddComponent<AchievementHandler>();
            new GameObject("StaticAdHandler").AddComponent<StaticAdHandler>();
            new GameObject("StaticAnalyticsHandler").AddComponent<StaticAnalyticsHandler>();

            GameObject twitter = new GameObject("StaticTwitterHandler");
            GameObject popup = AddChild(twitter, "TwitterPopup");
            // The popup is deactivated before its dialog is added, so the dialog's Awake and
            // OnEnable wait until the popup is activated, after its labels and buttons are set.
            popup.SetActive(false);
            UIShopLoadingPopup dialog = popup.AddComponent<UIShopLoadingPopup>();
            dialog.m_titleLabel = AddChild(popup, "Title").AddComponent<UILabel>();
            dialog.m_messageLabel = AddChild(popup, "Message").AddComponent<UILabel>();
            dialog.m_okButton = AddChild(popup, "Ok");
            dialog.m_cancelButton = AddChild(popup, "Cancel");
            dialog.m_backArrowButton = AddChild(popup, "Back");
            dialog.m_largeMiddleShopLink = AddChild(popup, "ShopLink");
            // The popup stays an inactive child of the handler, given to it as its prefab.
            twitter.AddComponent<StaticTwitterHandler>().m_popupPrefab = popup;
        }
    }
}
