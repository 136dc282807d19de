// Stand-in for Prime31's TwitterManager: the Twitter events, raised when TwitterCombo's answers arrive.
using System;
using UnityEngine;

namespace Prime31
{
    public static class TwitterManager
    {
        public static event Action<string> loginSucceededEvent;
        /// <summary>
        /// This stub never raises loginFailedEvent or tweetSheetCompletedEvent, unlike Prime31, and
        /// it drops all handlers on Engine.AfterReset.
        /// </summary>
        public static event Action<string> loginFailedEvent;
        public static event Action<object> requestDidFinishEvent;
        public static event Action<string> requestDidFailEvent;
        public static event Action<bool> tweetSheetCompletedEvent;

        static TwitterManager()
        {
            Engine.AfterReset += () =>
            {
                loginSucceededEvent = loginFailedEvent = requestDidFailEvent = null;
                requestDidFinishEvent = null;
                tweetSheetCompletedEvent = null;
            };
        }

        internal static void loginSucceeded(string username)
        {
            if (loginSucceededEvent != null)
            {
                loginSucceededEvent(username);
            }
        }

        internal static void requestDidFinish(object result)
        {
            if (requestDidFinishEvent != null)
            {
                requestDidFinishEvent(result);
            }
        }

        internal static void requestDidFail(string error)
        {
            if (requestDidFailEvent != null)
            {
                requestDidFailEvent(error);
            }
        }
    }
}
