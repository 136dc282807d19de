// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUIUtility, TextEditor): nothing is drawn and no
// button is ever pressed; text fields hand back the text they were given.
using System;

namespace UnityEngine
{
    public class GUIContent
    {
        public string text;

        public GUIContent(string text)
        {
            this.text = text;
        }
    }

    public class GUIStyle
    {
        public float lineHeight = 16f;
    }

    public class GUISkin
    {
        public GUIStyle label = new GUIStyle();
    }

    public sealed class GUILayoutOption
    {
    }

    public static class GUI
    {
        public static Color color = Color.white;
        public static GUISkin skin = new GUISkin();

        /// <summary>
        /// Always returns false because nothing is ever clicked in this stub, whereas Unity returns
        /// true in the frame the button is clicked.
        /// </summary>
        public static bool Button(Rect position, string text) { return false; }
        public static void Box(Rect position, string text) { }
        public static void Label(Rect position, string text) { }
        /// <summary>
        /// Hands back the given text unchanged, whereas Unity returns the text as the user has
        /// edited it.
        /// </summary>
        public static string TextArea(Rect position, string text) { return text; }
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
        public static void EndScrollView() { }
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
        public static bool Button(string text, params GUILayoutOption[] options) { return false; }
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
    }

    public static class GUIUtility
    {
        public static int keyboardControl;

        public static object GetStateObject(Type t, int controlID)
        {
            // Creates a new instance on every call, whereas Unity returns the same state object
            // for the same controlID.
            return Activator.CreateInstance(t);
        }
    }

    // Keeps the text it would copy to the clipboard (there is none here).
    public class TextEditor
    {
        public GUIContent content = new GUIContent(string.Empty);
        public static string Clipboard;

        public void SelectAll() { }

        public void Copy()
        {
            Clipboard = content.text;
        }
    }
}
