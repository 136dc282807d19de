// Stand-in for the Fuse SDK (FuseSDK, FuseMisc.FuseError): no network; a session starts locally and answers through SessionStartReceived.
using System;
using UnityEngine;

namespace FuseMisc
{
    public enum FuseError
    {
        NONE,
        NOT_CONNECTED,
        REQUEST_FAILED,
        SERVER_ERROR,
        BAD_DATA,
        SESSION_FAILURE,
        INVALID_REQUEST,
        UNDEFINED
    }
}

public static class FuseSDK
{
    public static event Action SessionStartReceived;
    public static event Action<FuseMisc.FuseError> SessionLoginError;

    static FuseSDK()
    {
        Engine.AfterReset += () =>
        {
            SessionStartReceived = null;
            SessionLoginError = null;
        };
    }

    public static void StartSession()
    {
        NativeCallbacks.Later(() =>
        {
            if (SessionStartReceived != null)
            {
                SessionStartReceived();
            }
        });
    }
}
