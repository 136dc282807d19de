// Stand-in for Prime31's TwitterCombo: no network; the login dialog signs in a local user, and status updates are kept in Posts and answered as the posted tweet.
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    public static class TwitterCombo
    {
        public const string LocalUsername = "local_user";

        private static string s_username;

        // Every status posted, in order.
        public static readonly List<string> Posts = new List<string>();

        static TwitterCombo()
        {
            Engine.AfterReset += () =>
            {
                s_username = null;
                Posts.Clear();
            };
        }

        // The app's keys; nothing to connect to here.
        public static void init(string consumerKey, string consumerSecret)
        {
        }

        public static bool isLoggedIn()
        {
            return s_username != null;
        }

        public static string loggedInUsername()
        {
            return s_username;
        }

        public static void logout()
        {
            s_username = null;
        }

        public static void showLoginDialog()
        {
            s_username = LocalUsername;
            NativeCallbacks.Later(() => TwitterManager.loginSucceeded(LocalUsername));
        }

        public static void postStatusUpdate(string status)
        {
            performRequest("post", "1.1/statuses/update.json", new Dictionary<string, string> { { "status", status } });
        }

        public static void postStatusUpdate(string status, string pathToImage)
        {
            performRequest("post", "1.1/statuses/update_with_media.json", new Dictionary<string, string> { { "status", status }, { "media[]", pathToImage } });
        }

        // A status update, by a logged-in user, is posted and answered with the tweet; any other request needs the network.
        public static void performRequest(string methodType, string path, Dictionary<string, string> parameters)
        {
            string status;
            if (s_username == null)
            {
                NativeCallbacks.Later(() => TwitterManager.requestDidFail("Not logged in"));
            }
            else if (path.StartsWith("1.1/statuses/update") && parameters != null && parameters.TryGetValue("status", out status))
            {
                Posts.Add(status);
                // The id is the post's place in Posts, 1 for the first post, not an id given by
                // Twitter.
                Dictionary<string, object> tweet = new Dictionary<string, object> { { "id", (long)Posts.Count }, { "text", status }, { "user", new Dictionary<string, object> { { "screen_name", s_username } } } };
                NativeCallbacks.Later(() => TwitterManager.requestDidFinish(tweet));
            }
            else
            {
                NativeCallbacks.Later(() => TwitterManager.requestDidFail("No network for " + methodType + " " + path));
            }
        }
    }
}
