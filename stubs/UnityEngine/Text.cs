// Stand-in for the Unity engine API: fonts, TextMesh and the text generator (no glyph layout is done).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Font : Object { }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextAlignment { Left, Center, Right }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    /// <summary>
    /// Its members are plain fields here, so setting text or font draws nothing, while Unity's
    /// TextMesh rebuilds the mesh it renders.
    /// </summary>
    public class TextMesh : Component
    {
        public string text;
        public Font font;
        public int fontSize;
        public FontStyle fontStyle;
        public float characterSize = 1;
        public float lineSpacing = 1;
        public float tabSize = 4;
        public float offsetZ;
        public bool richText = true;
        public TextAnchor anchor;
        public TextAlignment alignment;
        public Color color = Color.white;
    }

    public struct UICharInfo
    {
        public Vector2 cursorPos;
        public float charWidth;
    }

    public struct UILineInfo
    {
        public int startCharIdx;
        public int height;
    }

    public struct UIVertex
    {
        public Color32 color;
    }

    /// <summary>Lays out nothing: no lines, no characters.</summary>
    public class TextGenerator
    {
        readonly List<UICharInfo> m_characters = new List<UICharInfo>();
        readonly List<UILineInfo> m_lines = new List<UILineInfo>();

        public IList<UICharInfo> characters => m_characters;
        public IList<UILineInfo> lines => m_lines;
        public int lineCount => m_lines.Count;
        public int characterCount => m_characters.Count;
        public int characterCountVisible => m_characters.Count;

        public void GetCharacters(List<UICharInfo> characters) { characters.Clear(); characters.AddRange(m_characters); }
        public void GetLines(List<UILineInfo> lines) { lines.Clear(); lines.AddRange(m_lines); }
    }
}
