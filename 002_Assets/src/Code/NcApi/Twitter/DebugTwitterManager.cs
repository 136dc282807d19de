/*
 * Implements ITwitterManager with no network traffic. Initialization and login are two in-memory
 * flags, every callback runs immediately on the calling thread, and status posts are only written
 * to the Unity log after clamping with TwitterTools.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DebugTwitterManager : ITwitterManager
{
        private bool m_isInitialized = false;
        private bool m_isLoggedIn = false;

        public bool IsInitialized { get { return m_isInitialized; } }
        public bool IsLoggedIn { get { return m_isLoggedIn; } }
        /// <summary>
        /// Returns the same fixed name whether or not anyone is logged in.
        /// </summary>
        public string LoggedInUsername { get { return "VELVERIX"; } }

        public void Initialize (Action<bool> onInitializeDone)
        {
            // A second Initialize without a Close in between fails with false and leaves state
            // unchanged.
            if (m_isInitialized) {
                Debug.LogError("Twitter Manager is already initialized!");
                if (onInitializeDone != null) {
                    onInitializeDone(false);
                }
                return;
            }
            m_isInitialized = true;

            if (onInitializeDone != null) {
                onInitializeDone(true);
            }
        }

        public void Close (Action<bool> onCloseDone)
        {
            // Close always reports success; closing a manager that is not initialized only logs a
            // message.
            if (!m_isInitialized) {
                Debug.Log("Twitter Manager is already closed!");
            }
            m_isInitialized = false;

            if (onCloseDone != null) {
                onCloseDone(true);
            }
        }

        public void LogOut (Action<bool> onLogoutDone)
        {
            // Login and logout only set the flag and report success, and neither checks
            // initialization.
            m_isLoggedIn = false;

            if (onLogoutDone != null) {
                onLogoutDone(true);
            }
        }

        public void LogIn (Action<bool> onLoginDone)
        {
            m_isLoggedIn = true;

            if (onLoginDone != null) {
                onLoginDone(true);
            }
        }

        public void PostStatusUpdate (string status, Action<bool> onDone)
        {
            Debug.Log("DEBUG: POST TO TWITTER FEED:" + TwitterTools.ClampTwitterStatus(status));

            if (onDone != null) {
                onDone(true);
            }
        }

        public void PostStatusUpdate (string status, string pathToImage, Action<bool> onDone)
        {
            // Clamps to the shorter limit for image posts and logs a marker where the image would
            // go.
            Debug.Log("DEBUG: POST TO TWITTER FEED:" + TwitterTools.ClampTwitterStatus(status, true) + " +[IMAGE URL ~22 chars]");

            if (onDone != null) {
                onDone(true);
            }
        }

        public void PerformAPIRequest (string methodType, string path, Dictionary<string, string> parameters, Action<object> onRequestDone)
        {
            // No request is made; the callback receives false boxed as an object.
            if (onRequestDone != null) {
                onRequestDone(false);
            }
        }
}
