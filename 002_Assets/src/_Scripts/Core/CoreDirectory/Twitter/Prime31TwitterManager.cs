/*
 * Implements ITwitterManager on top of the Prime31 TwitterCombo and TwitterManager API. Initialize
 * sets up TwitterCombo with the consumer credentials and subscribes to its result events; Close
 * unsubscribes them. Login and API requests are asynchronous: the caller's callback is stored,
 * m_isDoingAction blocks further actions, and the matching event handler clears the flag and
 * queues the callback onto the main thread through Threader. Status posts pass the clamped text to
 * TwitterCombo and invoke the callback right away with true. Each action first passes
 * IsReadyForAction, which requires initialization and, for every action except login, a logged-in
 * user.
 */
using System.Collections.Generic;
using Prime31;
using UnityEngine;

public class Prime31TwitterManager : ITwitterManager {
    public bool IsInitialized { get { return m_isInitialized; } }
    /// <summary>
    /// Read from TwitterCombo on every access instead of being cached here.
    /// </summary>
    public bool IsLoggedIn { get { return TwitterCombo.isLoggedIn(); } }
    public string LoggedInUsername { get { return TwitterCombo.loggedInUsername(); } }

    private bool m_isInitialized;
    private bool m_isDoingAction;
    private string m_consumerKey;
    private string m_consumerSecret;
    /// <summary>
    /// Pending callbacks for the asynchronous results; each handler clears its own after invoking
    /// it.
    /// </summary>
    private System.Action<bool> m_onLoginHandler;
    private System.Action<bool> m_onPostStatusHandler;
    private System.Action<object> m_onRequestHandler;

    public Prime31TwitterManager(string consumerKey, string consumerSecret) {
        m_consumerKey = consumerKey;
        m_consumerSecret = consumerSecret;

        //force Threader class initialize. By default, the Threader class is initialized on the first scene.
        //but our classes need it initialized everywhere (we need it working in menus, world etc. aka in every scene)
        Threader.ForceInitialize();
    }

    public void Initialize(System.Action<bool> onInitializeDone) {
        if (m_isInitialized) {
            Debug.LogError("Twitter Manager is already initialized!");
            // A repeated call reports false and returns before registering events, so handlers are
            // added once per initialize and close cycle.
            if (onInitializeDone != null) onInitializeDone(false);
            return;
        }
        TwitterCombo.init(m_consumerKey, m_consumerSecret);
        m_isInitialized = true;
        RegisterTwitterEvents();
        if (onInitializeDone != null) onInitializeDone(true);
    }


    public void Close(System.Action<bool> onCloseDone) {
        // Only logs; unsubscribing handlers that were never added has no effect on C# events, so
        // Close still completes and reports true.
        if (!m_isInitialized) {
            Debug.Log("Twitter Manager is already closed!");
        }
        UnregisterTwitterEvents();
        m_isInitialized = false;
        if (onCloseDone != null) onCloseDone(true);
    }



    public void LogOut(System.Action<bool> onLogoutDone) {
        // Logout requires a logged-in user and no pending action; its callback runs synchronously.
        if (IsReadyForAction(true)) {
            TwitterCombo.logout();
            if (onLogoutDone != null) onLogoutDone(true);
        } else {
            if (onLogoutDone != null) onLogoutDone(false);
        }
    }

    public void LogIn(System.Action<bool> onLoginDone) {
        if (IsReadyForAction(false)) {
            m_isDoingAction = true;
            // The callback is stored before the dialog opens so that the login result events can
            // reach it.
            m_onLoginHandler = onLoginDone;
            TwitterCombo.showLoginDialog();
        } else {
            if (onLoginDone != null) onLoginDone(false);
        }
    }

    public void PostStatusUpdate(string status, System.Action<bool> onDone) {
        if (IsReadyForAction(true)) {
            PostStatus(status, null, onDone);
        } else {
            if (onDone != null) onDone(false);
        }
    }
    public void PostStatusUpdate(string status, string pathToImage, System.Action<bool> onDone) {
        if (IsReadyForAction(true)) {
            PostStatus(status, pathToImage, onDone);
        } else {
            if (onDone != null) onDone(false);
        }
    }

    public void PerformAPIRequest(string methodType, string path, Dictionary<string, string> parameters, System.Action<object> onRequestDone) {
        if (IsReadyForAction(true)) {
            m_isDoingAction = true;
            m_onRequestHandler = onRequestDone;
            TwitterCombo.performRequest(methodType, path, parameters);
        } else {
            // A refused request passes false boxed as an object, while OnRequestFailure passes
            // null, so callers see different values for the two cases.
            if (onRequestDone != null) onRequestDone(false);
        }
    }

    public void OnLoginSuccess(string userName) {
        // The busy flag is cleared on the calling thread at once; the callback runs later on the
        // main thread and is then dropped so it cannot fire twice.
        m_isDoingAction = false;
        Threader.QueueOnMainThread(() => {
            if (m_onLoginHandler != null) m_onLoginHandler(true);
            m_onLoginHandler = null;
        });
    }

    public void OnLoginFailure(string error) {
        Debug.LogError("Failed to login to twitter! error:" + error);
        m_isDoingAction = false;
        Threader.QueueOnMainThread(() => {
            if (m_onLoginHandler != null) m_onLoginHandler(false);
            m_onLoginHandler = null;
        });
    }

    public void OnRequestSuccess(object requestedObject) {
        m_isDoingAction = false;
        Threader.QueueOnMainThread(() => {
            if (m_onRequestHandler != null) m_onRequestHandler(requestedObject);
            m_onRequestHandler = null;
        });
    }

    public void OnRequestFailure(string error) {
        Debug.LogError("Failed to make twitter request! error:" + error);
        m_isDoingAction = false;
        Threader.QueueOnMainThread(() => {
            if (m_onRequestHandler != null) m_onRequestHandler(null);
            m_onRequestHandler = null;
        });
    }

    public void OnTweetSheetComplete(bool success) {
        m_isDoingAction = false;
        Threader.QueueOnMainThread(() => {
            // Reports the outcome to the handler that PostStatus stored, then clears it.
            if (m_onPostStatusHandler != null) m_onPostStatusHandler(success);
            m_onPostStatusHandler = null;
        });
    }

    private void PostStatus(string status, string pathToImage, System.Action<bool> onDone) {
        if (pathToImage == null) {
            // The clamp's flag is true only when an image path is given.
            TwitterCombo.postStatusUpdate(TwitterTools.ClampTwitterStatus(status, false));
        } else {
            TwitterCombo.postStatusUpdate(TwitterTools.ClampTwitterStatus(status, true), pathToImage);
        }
        // Assignment and test in one expression: onDone is stored as the tweet-sheet handler and,
        // when it is not null, called immediately with true.
        if ((m_onPostStatusHandler = onDone) != null) m_onPostStatusHandler(true);
    }

    private void RegisterTwitterEvents() {
        TwitterManager.loginSucceededEvent += OnLoginSuccess;
        TwitterManager.loginFailedEvent += OnLoginFailure;
        TwitterManager.requestDidFinishEvent += OnRequestSuccess;
        TwitterManager.requestDidFailEvent += OnRequestFailure;
        TwitterManager.tweetSheetCompletedEvent += OnTweetSheetComplete;
    }

    private void UnregisterTwitterEvents() {
        TwitterManager.loginSucceededEvent -= OnLoginSuccess;
        TwitterManager.loginFailedEvent -= OnLoginFailure;
        TwitterManager.requestDidFinishEvent -= OnRequestSuccess;
        TwitterManager.requestDidFailEvent -= OnRequestFailure;
        TwitterManager.tweetSheetCompletedEvent -= OnTweetSheetComplete;
    }


    private bool IsReadyForAction(bool requireLogin) {

        // Only one asynchronous action may run at a time. Example: LogIn sets the flag, so a
        // PerformAPIRequest issued before the login result arrives is refused and reports false.
        if (m_isDoingAction) {
            Debug.LogError("TwitterManager is in the middle of performing an action, cannot start another one!");
            return false;
        }

        // Login itself passes false here, since it only needs initialization; every other action
        // also needs IsLoggedIn.
        if (requireLogin) {
            if (m_isInitialized && IsLoggedIn) return true;
        } else {
            if (m_isInitialized) return true;
        }
        Debug.LogError("TwitterManager is not initialized properly, cannot perform action!");
        return false;
    }
}
