// Part of the Unity engine stand-in: Unity is the game's host and is not rebuilt here.
// Immediate-mode GUI without drawing: OnGUI runs each frame, and the button the host presses answers true.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
    public enum ScaleMode { StretchToFill = 0, ScaleAndCrop = 1, ScaleToFit = 2 }
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

    [Serializable]
    public class GUIStyleState
    {
        public Color textColor = Color.black;
    }

    [Serializable]
    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;

        public GUIStyle() { }
    }

    /// <summary>
    /// Nothing is drawn. Buttons answer the press the host made with EngineHost.PressGUIButton: the first
    /// control with that text in the next OnGUI pass. The texts drawn in each pass are kept for the host.
    /// </summary>
    public static class GUI
    {
        internal static string s_PressedButton;
        static string s_Armed;
        static bool s_InPass;
        internal static List<string> s_LastButtons = new List<string>(), s_LastLabels = new List<string>();
        static List<string> s_Buttons = new List<string>(), s_Labels = new List<string>();

        internal static void ResetState()
        {
            s_PressedButton = s_Armed = null;
            s_InPass = false;
            s_LastButtons = new List<string>();
            s_LastLabels = new List<string>();
            color = contentColor = backgroundColor = Color.white;
            enabled = true;
        }

        internal static void BeginPass()
        {
            s_Armed = s_PressedButton;
            s_PressedButton = null;
            s_Buttons = new List<string>();
            s_Labels = new List<string>();
            s_InPass = true;
        }

        internal static void EndPass()
        {
            s_LastButtons = s_Buttons;
            s_LastLabels = s_Labels;
            s_Armed = null;
            s_InPass = false;
        }

        static bool Press(string text)
        {
            text = text ?? "";
            if (s_InPass) s_Buttons.Add(text);
            if (s_Armed == null || s_Armed != text || !enabled) return false;
            s_Armed = null;
            return true;
        }

        static void Note(string text) { if (s_InPass && !string.IsNullOrEmpty(text)) s_Labels.Add(text); }

        public static Color color { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;

        public static bool Button(Rect position, string text) => Press(text);

        public static void Label(Rect position, string text, GUIStyle style) { Note(text); }
        public static void Box(Rect position, string text) { Note(text); }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
    }
}
