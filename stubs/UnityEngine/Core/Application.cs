// Stand-in for UnityEngine.Application: paths (set by Host and tests), log callbacks, LoadLevel through Engine, Quit.

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        private static LogCallback s_logCallback;

        public static string dataPath { get; set; }
        public static string persistentDataPath { get; set; }
        /// <summary>
        /// Always false in this stub, while Unity gives true when running inside the editor.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; }

        public static event LogCallback logMessageReceived;

        public static void RegisterLogCallback(LogCallback handler)
        {
            s_logCallback = handler;
        }

        internal static void ClearLogCallbacks()
        {
            s_logCallback = null;
            logMessageReceived = null;
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback callback = s_logCallback;
            if (callback != null)
            {
                callback(condition, stackTrace, type);
            }
            if (logMessageReceived != null)
            {
                logMessageReceived(condition, stackTrace, type);
            }
        }

        public static void OpenURL(string url)
        {
            // Only logs the address in this stub; Unity opens it in the system's browser.
            Debug.Log("OpenURL: " + url);
        }

        public static void LoadLevel(string name)
        {
            Engine.RequestLoad(name);
        }

        public static string loadedLevelName { get { return Engine.LoadedSceneName; } }
        public static void Quit()
        {
            Engine.Quit();
        }
    }
}
