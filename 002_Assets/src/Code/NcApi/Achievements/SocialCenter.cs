/*
 * Makes Google Play Games the active Social platform, starts sign-in when the scene starts, and
 * opens the achievements screen on request, signing in first when needed.
 */
using System;
using UnityEngine;
using GooglePlayGames;


    public class SocialCenter : MonoBehaviour
    {
        static Action<bool> cfx;
        private static SocialCenter instance = null;

        public SocialCenter ()
        {

        }

        void Awake ()
        {
            // Each Awake overwrites instance, so the latest SocialCenter is the one stored.
            instance = this;
        }

        void Start ()
        {
            // google play for achievements
            PlayGamesPlatform.Activate ();
            if (!Social.localUser.authenticated)
                Social.localUser.Authenticate (OnAuthenticateResponse);
            else
                OnAuthenticateResponse(true);
        }

        private void OnAuthenticateResponse(bool authed) {
            Debug.Log ("Social auth result: " + authed);
        }

        public void OpenGameCenter ()
        {
            if (!Social.localUser.authenticated) {
                // If sign-in fails, the achievements UI is not shown and nothing else happens.
                Social.localUser.Authenticate ((bool authed) => {
                    if (authed) {
                        Social.ShowAchievementsUI();
                    }
                });
            }
            else {
                Social.ShowAchievementsUI ();
            }
        }
}
