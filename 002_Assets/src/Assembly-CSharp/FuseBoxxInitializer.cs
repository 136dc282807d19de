/*
 * Starts the FuseSDK session once and reports the result to every caller that asked for it while
 * the start was pending. Callers are merged into one multicast handler. That handler is invoked
 * once with true or false, then cleared along with the in-progress flag. It fires on the SDK's
 * success event, its login-error event, or an exception from FuseSDK.StartSession. Both event
 * callbacks queue that work onto the main thread through Threader and unsubscribe themselves, so a
 * later StartSession call after a failure subscribes afresh.
 */
using System;
using UnityEngine;

public delegate void AdInitializeEventHandler(bool success);

public static class FuseBoxxInitializer
{
    static bool s_isInitializing;
    static AdInitializeEventHandler s_onInitializeHandler;

    static bool s_sessionStarted = false;
    public static bool SessionStarted { get { return s_sessionStarted; } }

    public static void StartSession(AdInitializeEventHandler onInitializeHandler)
    {
        // Once the session is up, late callers get true immediately and no second SDK start
        // happens.
        if (s_sessionStarted)
        {
            if (onInitializeHandler != null)
                onInitializeHandler(true);
            return;
        }
        // While a start is pending, new handlers only join the multicast delegate and fire when
        // the pending start resolves.
        if (s_isInitializing)
        {
            if (onInitializeHandler != null)
                s_onInitializeHandler += onInitializeHandler;
            return;
        }

        // Subscribing before the SDK call means a result event raised during FuseSDK.StartSession
        // is still caught.
        RegisterEvents();
        s_isInitializing = true;

        if (onInitializeHandler != null)
            s_onInitializeHandler += onInitializeHandler;
        
        try
        {    
            FuseSDK.StartSession();
        }
        catch (Exception ex)
        {
            Debug.LogError("Fuseboxx:" + ex.Message);

            //Invoke
            if (s_onInitializeHandler != null)
                s_onInitializeHandler(false);
            s_onInitializeHandler = null;

            s_isInitializing = false;
        }
    }

    static void RegisterEvents()
    {
        FuseSDK.SessionStartReceived += OnSessionStart;
        FuseSDK.SessionLoginError += OnSessionStartError;
    }

    static void UnregisterEvents()
    {
        FuseSDK.SessionStartReceived -= OnSessionStart;
        FuseSDK.SessionLoginError -= OnSessionStartError;
    }
    
    static void OnSessionStart()
    {
        Debug.Log("GOT ONSESSION START!");
        // Set at once rather than inside the queued callback, so a StartSession call arriving
        // before that callback runs returns true directly.
        s_sessionStarted = true;
        Threader.QueueOnMainThread(() =>
        {
            //Invoke
            if (s_onInitializeHandler != null)
                s_onInitializeHandler(true);
            s_onInitializeHandler = null;

            s_isInitializing = false;
        });
        UnregisterEvents();
    }

    static void OnSessionStartError(FuseMisc.FuseError error)
    {
        Debug.LogError("Couldn't initialize fuseboxx, error:" + error);
        // Left false so a later StartSession call can try again.
        s_sessionStarted = false;
        Threader.QueueOnMainThread(() =>
        {
            //Invoke
            if (s_onInitializeHandler != null)
                s_onInitializeHandler(false);
            s_onInitializeHandler = null;

            s_isInitializing = false;
        });

        UnregisterEvents();
    }
}
