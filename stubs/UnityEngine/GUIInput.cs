// Stand-in for the Unity engine API: the IMGUI text fields, fed by the host (EngineHost.TypeLine).
namespace UnityEngine
{
    public static partial class GUI
    {
        /// <summary>Returns the line the host typed (once, in the frame it is typed), else the text unchanged.</summary>
        public static string TextField(Rect position, string text) { return GUIInput.Take(text); }
    }

    public static partial class GUILayout
    {
        public static string TextField(string text) { return GUIInput.Take(text); }
    }

    internal static class GUIInput
    {
        /// <summary>The line typed by the host, given to the first text field drawn in the next frame's OnGUI.</summary>
        internal static string PendingText;

        internal static string Take(string text)
        {
            if (PendingText == null) return text;
            text = PendingText;
            PendingText = null;
            return text;
        }
    }
}
