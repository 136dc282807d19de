// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms: the local platform, whose user signs in on this device and whose reported progress and scores are kept in memory.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IAchievement
    {
        string id { get; set; }
        double percentCompleted { get; set; }
        bool completed { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ReportScore(long score, string board, Action<bool> callback);
        void LoadAchievements(Action<IAchievement[]> callback);
        IAchievement CreateAchievement();
        void ShowAchievementsUI();
    }

    public class Local : ISocialPlatform
    {
        private class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                if (callback != null)
                {
                    callback(true);
                }
            }
        }

        private class Achievement : IAchievement
        {
            public string id { get; set; }
            public double percentCompleted { get; set; }
            public bool completed { get { return percentCompleted >= 100.0; } }
        }

        private readonly LocalUser m_user = new LocalUser();
        private readonly List<IAchievement> m_achievements = new List<IAchievement>();

        // Every score reported, in order: (leaderboard id, score).
        public readonly List<KeyValuePair<string, long>> Scores = new List<KeyValuePair<string, long>>();

        public ILocalUser localUser { get { return m_user; } }

        // Progress only rises; a signed-out user's report fails.
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (m_user.authenticated)
            {
                IAchievement achievement = m_achievements.Find(a => a.id == achievementID);
                if (achievement == null)
                {
                    achievement = CreateAchievement();
                    achievement.id = achievementID;
                    m_achievements.Add(achievement);
                }
                achievement.percentCompleted = Math.Max(achievement.percentCompleted, progress);
            }
            if (callback != null)
            {
                callback(m_user.authenticated);
            }
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (m_user.authenticated)
            {
                Scores.Add(new KeyValuePair<string, long>(board, score));
            }
            if (callback != null)
            {
                callback(m_user.authenticated);
            }
        }

        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            callback(m_achievements.ToArray());
        }

        public IAchievement CreateAchievement()
        {
            return new Achievement();
        }

        // No screen to show it on.
        public void ShowAchievementsUI()
        {
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private static ISocialPlatform s_active;

        /// <summary>
        /// Engine.AfterReset drops the platform, so after a reset Active builds a fresh Local whose
        /// user is signed out and which holds no progress or scores.
        /// </summary>
        static Social()
        {
            Engine.AfterReset += () => s_active = null;
        }

        /// <summary>
        /// Unless one is set, this is always the in-memory Local platform, whereas Unity picks the
        /// platform of the build target, such as Game Center on iOS.
        /// </summary>
        public static ISocialPlatform Active
        {
            get
            {
                if (s_active == null)
                {
                    s_active = new Local();
                }
                return s_active;
            }
            set { s_active = value; }
        }

        public static ILocalUser localUser { get { return Active.localUser; } }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Active.ReportProgress(achievementID, progress, callback);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Active.ReportScore(score, board, callback);
        }

        public static void LoadAchievements(Action<IAchievement[]> callback)
        {
            Active.LoadAchievements(callback);
        }

        public static IAchievement CreateAchievement()
        {
            return Active.CreateAchievement();
        }

        public static void ShowAchievementsUI()
        {
            Active.ShowAchievementsUI();
        }
    }
}
