// Stand-in for UnityEngine.Time: moves only with the frame loop (Engine.Step), by a fixed step times timeScale.
namespace UnityEngine
{
    public static class Time
    {
        public const float FrameStep = 1f / 60f;

        internal static float s_time;
        internal static float s_unscaledTime;
        internal static float s_fixedTime;
        internal static float s_levelLoadTime;
        internal static bool s_inFixedUpdate;
        internal static int s_frameCount;

        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;

        public static float time { get { return s_inFixedUpdate ? s_fixedTime : s_time; } }
        /// <summary>
        /// Outside FixedUpdate this is always a fixed 1/60 s times timeScale, whereas Unity
        /// measures the real length of each frame.
        /// </summary>
        public static float deltaTime { get { return s_inFixedUpdate ? fixedDeltaTime : FrameStep * timeScale; } }
        public static float smoothDeltaTime { get { return FrameStep * timeScale; } }
        public static float unscaledDeltaTime { get { return FrameStep; } }
        public static float unscaledTime { get { return s_unscaledTime; } }
        public static float realtimeSinceStartup { get { return s_unscaledTime; } }
        public static float timeSinceLevelLoad { get { return s_time - s_levelLoadTime; } }
        public static int frameCount { get { return s_frameCount; } }
    }
}
