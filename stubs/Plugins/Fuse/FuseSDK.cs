// Stand-in for the Fuse SDK (FuseSDK, FuseMisc.FuseError): no network; a session starts locally and answers through SessionStartReceived, no ad is ever available, analytics events are kept in Events.
using System;
using System.Collections;
using System.Collections.Generic;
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
    public static event Action<bool, FuseMisc.FuseError> AdAvailabilityResponse;
    public static event Action AdWillClose;

    // Every analytics event registered, in order: its name, and its parameter and variables by name.
    public static readonly List<KeyValuePair<string, Hashtable>> Events = new List<KeyValuePair<string, Hashtable>>();

    static FuseSDK()
    {
        Engine.AfterReset += () =>
        {
            SessionStartReceived = null;
            SessionLoginError = null;
            AdAvailabilityResponse = null;
            AdWillClose = null;
            Events.Clear();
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

    public static bool IsAdAvailableForZoneID(string zoneId)
    {
        return false;
    }

    public static void PreloadAdForZoneID(string zoneId)
    {
        NativeCallbacks.Later(() =>
        {
            if (AdAvailabilityResponse != null)
            {
                AdAvailabilityResponse(false, FuseMisc.FuseError.NONE);
            }
        });
    }

    // Nothing to show: the ad closes at once.
    public static void ShowAdForZoneID(string zoneId, Dictionary<string, string> options = null)
    {
        NativeCallbacks.Later(() =>
        {
            if (AdWillClose != null)
            {
                AdWillClose();
            }
        });
    }

    public static void RegisterEvent(string name, string paramName, string paramValue, Hashtable variables)
    {
        Hashtable values = new Hashtable(variables);
        values[paramName] = paramValue;
        Events.Add(new KeyValuePair<string, Hashtable>(name, values));
    }

    public static void RegisterEvent(string name, string paramName, string paramValue, string variableName, double variableValue)
    {
        Hashtable variables = new Hashtable();
        variables.Add(variableName, variableValue);
        RegisterEvent(name, paramName, paramValue, variables);
    }
}
