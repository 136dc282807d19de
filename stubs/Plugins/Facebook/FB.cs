// Stand-in for the Facebook SDK's FB: no network; Login signs in a local user and Feed keeps the post in FeedPosts, each answering through its callback.
using System.Collections.Generic;
using UnityEngine;

public delegate void FacebookDelegate(FBResult result);

public static class FB
{
    // Every feed post, in order, by its parameter names.
    public static readonly List<Dictionary<string, string>> FeedPosts = new List<Dictionary<string, string>>();

    static FB()
    {
        Engine.AfterReset += () =>
        {
            IsLoggedIn = false;
            FeedPosts.Clear();
        };
    }

    public static bool IsLoggedIn { get; private set; }

    /// <summary>
    /// The scope is ignored and no login dialog opens: the user counts as logged in as soon as this
    /// is called, and the callback runs on a later frame, where the SDK asks the user for the
    /// scope's permissions first.
    /// </summary>
    public static void Login(string scope = "", FacebookDelegate callback = null)
    {
        IsLoggedIn = true;
        Answer(callback, new FBResult("{\"is_logged_in\":true,\"user_id\":\"local_user\"}"));
    }

    public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "", string linkDescription = "", string picture = "", string mediaSource = "", string actionName = "", string actionLink = "", string reference = "", Dictionary<string, string[]> properties = null, FacebookDelegate callback = null)
    {
        if (!IsLoggedIn)
        {
            Answer(callback, new FBResult(string.Empty, "Not logged in"));
            return;
        }
        FeedPosts.Add(new Dictionary<string, string>
        {
            { "to", toId }, { "link", link }, { "name", linkName }, { "caption", linkCaption }, { "description", linkDescription },
            { "picture", picture }, { "source", mediaSource }, { "actionName", actionName }, { "actionLink", actionLink }, { "ref", reference }
        });
        Answer(callback, new FBResult("{\"post_id\":\"local_user_" + FeedPosts.Count + "\"}"));
    }

    private static void Answer(FacebookDelegate callback, FBResult result)
    {
        if (callback != null)
        {
            NativeCallbacks.Later(() => callback(result));
        }
    }
}
