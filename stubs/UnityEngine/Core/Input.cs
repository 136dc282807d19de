// Stand-in for UnityEngine.Input and Screen: no device; reports nothing unless a test or Host feeds it.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    public enum DeviceOrientation
    {
        Unknown = 0,
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        FaceUp = 5,
        FaceDown = 6
    }

    public enum ScreenOrientation
    {
        Unknown = 0,
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_queued = new HashSet<KeyCode>();
        private static readonly HashSet<int> s_mouseButtons = new HashSet<int>();

        public static DeviceOrientation deviceOrientation = DeviceOrientation.LandscapeLeft;

        // Feeds a key press, seen by GetKeyDown during the next frame.
        public static void PressKey(KeyCode key)
        {
            s_queued.Add(key);
        }

        // Feeds a held mouse button (or releases it).
        public static void SetMouseButton(int button, bool held)
        {
            if (held)
            {
                s_mouseButtons.Add(button);
            }
            else
            {
                s_mouseButtons.Remove(button);
            }
        }

        internal static void NewFrame()
        {
            s_keysDown.Clear();
            s_keysDown.UnionWith(s_queued);
            s_queued.Clear();
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_keysDown.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return s_mouseButtons.Contains(button);
        }
    }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
        public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
    }
}
