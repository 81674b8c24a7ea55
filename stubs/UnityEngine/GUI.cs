// Part of the Unity engine stand-in: Unity is the game's host and is not rebuilt here.
// Immediate-mode GUI without drawing: OnGUI runs each frame, and the button the host presses answers true.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
    public enum ScaleMode { StretchToFill = 0, ScaleAndCrop = 1, ScaleToFit = 2 }
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }
    public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, Repaint = 7, Layout = 8, Used = 12 }

    /// <summary>The GUI event of the OnGUI pass; the stand-in runs one Repaint pass a frame.</summary>
    public sealed class Event
    {
        public static Event current { get; set; }
        public EventType type { get; set; } = EventType.Repaint;
        public Vector2 mousePosition { get; set; }
        public KeyCode keyCode { get; set; }
        public void Use() { type = EventType.Used; }
    }

    [Serializable]
    public class GUIStyleState
    {
        public Color textColor = Color.black;
        public Texture2D background;
    }

    [Serializable]
    public class GUIStyle
    {
        public string name = "";
        public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState();
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool wordWrap;
        public bool richText = true;
        public float fixedWidth, fixedHeight;

        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            name = other.name; fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment;
            wordWrap = other.wordWrap; richText = other.richText; fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight;
            normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
        }

        public static GUIStyle none => new GUIStyle { name = "none" };
        public float lineHeight => (fontSize > 0 ? fontSize : 13) * 1.2f;

        /// <summary>A rough size: half the font size per character, one line height per line.</summary>
        public Vector2 CalcSize(GUIContent content)
        {
            string[] lines = (content?.text ?? "").Split('\n');
            int longest = 0;
            foreach (string l in lines) longest = Math.Max(longest, l.Length);
            return new Vector2(longest * (fontSize > 0 ? fontSize : 13) * 0.55f, lines.Length * lineHeight);
        }
    }

    public class GUIContent
    {
        public string text = "";
        public Texture image;
        public string tooltip = "";

        public GUIContent() { }
        public GUIContent(string text) { this.text = text ?? ""; }
        public GUIContent(Texture image) { this.image = image; }
        public GUIContent(string text, Texture image) { this.text = text ?? ""; this.image = image; }
    }

    /// <summary>
    /// Nothing is drawn. Buttons and toggles answer the press the host made with EngineHost.PressGUIButton: the first
    /// control with that text in the next OnGUI pass. The texts drawn in each pass are kept for the host.
    /// </summary>
    public static class GUI
    {
        public delegate void WindowFunction(int id);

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
            depth = 0;
        }

        internal static void BeginPass()
        {
            s_Armed = s_PressedButton;
            s_PressedButton = null;
            s_Buttons = new List<string>();
            s_Labels = new List<string>();
            s_InPass = true;
            Event.current = new Event { mousePosition = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y) };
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
            changed = true;
            return true;
        }

        static void Note(string text) { if (s_InPass && !string.IsNullOrEmpty(text)) s_Labels.Add(text); }

        public static Color color { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        public static bool changed { get; set; }
        public static int depth { get; set; }
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static bool Button(Rect position, string text) => Press(text);
        public static bool Button(Rect position, string text, GUIStyle style) => Press(text);
        public static bool Button(Rect position, GUIContent content) => Press(content?.text);
        public static bool Button(Rect position, GUIContent content, GUIStyle style) => Press(content?.text);
        public static bool Button(Rect position, Texture image) => Press(image != null ? image.name : "");
        public static bool Button(Rect position, Texture image, GUIStyle style) => Press(image != null ? image.name : "");
        public static bool RepeatButton(Rect position, string text) => Press(text);
        public static bool Toggle(Rect position, bool value, string text) => Press(text) ? !value : value;

        public static void Label(Rect position, string text) { Note(text); }
        public static void Label(Rect position, string text, GUIStyle style) { Note(text); }
        public static void Label(Rect position, GUIContent content) { Note(content?.text); }
        public static void Label(Rect position, Texture image) { }
        public static void Box(Rect position, string text) { Note(text); }
        public static void Box(Rect position, string text, GUIStyle style) { Note(text); }
        public static void Box(Rect position, Texture image) { }
        public static void DrawTexture(Rect position, Texture image) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect) { }
        public static string TextField(Rect position, string text) => text;
        public static string TextField(Rect position, string text, GUIStyle style) => text;
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) => value;

        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            Note(text);
            func?.Invoke(id);
            return clientRect;
        }

        public static void DragWindow() { }
        public static void BeginGroup(Rect position) { }
        public static void EndGroup() { }
    }
}
