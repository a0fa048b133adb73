/*
 * Asset holding a font, a size and a colour, and SetupText copies all three onto a UIText.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Refugees.Common.Helpers
{
    public class FontPreset : ScriptableObject
    {
        public Font font;
        public int size;
        public Color color;

        public static void SetupText(UIText text, FontPreset preset)
        {
            text.font = preset.font;
            text.fontSize = preset.size;
            text.color = preset.color;
        }
    }
}
