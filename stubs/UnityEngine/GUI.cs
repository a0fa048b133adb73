// Stand-in for the Unity engine API: immediate-mode GUI; draws nothing (the text field lives with Input/Event).
namespace UnityEngine
{
    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }
    public enum TextClipping { Overflow, Clip }

    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor = Color.black;
    }

    public class GUIStyle
    {
        public Font font;
        public int fontSize;
        public TextAnchor alignment;
        public TextClipping clipping;
        public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(), focused = new GUIStyleState();
        public GUIStyleState onNormal = new GUIStyleState(), onHover = new GUIStyleState(), onActive = new GUIStyleState(), onFocused = new GUIStyleState();
    }

    public class GUISkin : ScriptableObject
    {
        public Font font;
        public GUIStyle label = new GUIStyle(), box = new GUIStyle(), window = new GUIStyle(), textField = new GUIStyle(), textArea = new GUIStyle();
    }

    public class GUIContent
    {
        public string text;
        public GUIContent(string text) { this.text = text; }
    }

    public static partial class GUI
    {
        static GUISkin s_skin;
        public static GUISkin skin { get => s_skin ??= new GUISkin(); set => s_skin = value; }
        public static Color color = Color.white;
        public static Color backgroundColor = Color.white;
        public static Color contentColor = Color.white;
        public static Matrix4x4 matrix = Matrix4x4.identity;

        public delegate void WindowFunction(int id);

        public static void Label(Rect position, string text, GUIStyle style) { }
        public static void Label(Rect position, GUIContent content) { }
        /// <summary>
        /// Always false; Unity returns true in the frame the button is clicked.
        /// </summary>
        public static bool Button(Rect position, string text) => false;
        public static void DrawTexture(Rect position, Texture image) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
        /// <summary>
        /// Never calls func and returns clientRect as given; Unity calls func to draw the window's
        /// contents and returns the rectangle as moved by dragging.
        /// </summary>
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) => clientRect;
        public static void DragWindow() { }
    }

    public static partial class GUILayout
    {
        public static void Label(string text) { }
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition) => scrollPosition;
        public static void EndScrollView() { }
    }
}
