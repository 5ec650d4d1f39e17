// Stand-in for the Unity engine (UnityEngine.GUI, immediate-mode UI): nothing is drawn; the host presses buttons by label
// and types into text fields by their drawing order.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        private static readonly List<string> s_pressed = new List<string>();
        private static readonly Dictionary<int, string> s_typed = new Dictionary<int, string>();
        private static int s_inputFrame;
        private static int s_fieldFrame = -1;
        private static int s_field;

        // Host API: in the next frame, the GUI.Button with this label returns true, once; a button not drawn then is not pressed.
        public static void Press(string label)
        {
            Expire();
            s_pressed.Add(label);
        }

        // Host API: in the next frame, the n-th text field drawn (0-based, in drawing order) holds this text.
        public static void Type(int field, string text)
        {
            Expire();
            s_typed[field] = text;
        }

        public static bool Button(Rect position, string text)
        {
            Expire();
            // Removing the label means that when two buttons with the same label are drawn in one
            // frame, only the first one drawn is pressed.
            return s_pressed.Remove(text);
        }

        public static string TextField(Rect position, string text)
        {
            return Field(text);
        }

        public static string TextArea(Rect position, string text)
        {
            return Field(text);
        }

        private static string Field(string text)
        {
            Expire();
            if (s_fieldFrame != Time.frameCount)
            {
                s_fieldFrame = Time.frameCount;
                s_field = 0;
            }
            string typed;
            if (s_typed.Remove(s_field++, out typed))
                return typed;
            return text;
        }

        // The input given between frames lasts for the next frame only.
        private static void Expire()
        {
            if (Time.frameCount > s_inputFrame + 1)
            {
                s_pressed.Clear();
                s_typed.Clear();
            }
            if (!EngineLoop.InFrame)
                s_inputFrame = Time.frameCount;
        }
    }
}
