// Stand-in for the Unity engine (UnityEngine.GUI, immediate-mode UI): nothing is drawn; the host presses buttons by label.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        private static readonly List<string> s_pressed = new List<string>();

        // Host API: the next GUI.Button with this label returns true, once.
        public static void Press(string label)
        {
            s_pressed.Add(label);
        }

        public static bool Button(Rect position, string text)
        {
            return s_pressed.Remove(text);
        }

        public static string TextField(Rect position, string text)
        {
            return text;
        }

        public static string TextArea(Rect position, string text)
        {
            return text;
        }
    }
}
