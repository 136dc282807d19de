// Stand-in for Google Play Games' PlayGamesPlatform: activated, it is Social's platform; its user signs in on this device and progress and scores stay in memory.
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : Local
    {
        private static PlayGamesPlatform s_instance;

        static PlayGamesPlatform()
        {
            Engine.AfterReset += () => s_instance = null;
        }

        public static PlayGamesPlatform Activate()
        {
            if (s_instance == null)
            {
                s_instance = new PlayGamesPlatform();
            }
            Social.Active = s_instance;
            return s_instance;
        }
    }
}
