/*
 * Helpers and extensions that convert screen points into canvas coordinates and map points to
 * characters of a Text component. The character lookups read the component's cachedTextGenerator,
 * so they reflect the last generated layout. GetCharacterIndexFromLocalPosition combines the line
 * search with GetLineEndPosition to go from a local point to a character index.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


namespace UnityEngine.UI
{
    public static class UIUtility
    {
        public static Vector2 GetCanvasPositionFromScreen(Vector2 screenPos, Canvas canvas)
        {
            RectTransform canvasRect = canvas.GetComponent<RectTransform>();
            // Scales by the canvas size without using a camera: on a 1920×1080 screen with a
            // 960×540 canvas, (960, 540) becomes (480, 270), measured from the bottom-left corner.
            screenPos.x /= Screen.width;
            screenPos.y /= Screen.height;

            screenPos.x *= canvasRect.sizeDelta.x;
            screenPos.y *= canvasRect.sizeDelta.y;
            return screenPos;
        }
        public static Vector2 GetCanvasPositionFromScreenRelative(Vector2 screenPos, Canvas canvas)
        {
            RectTransform canvasRect = canvas.GetComponent<RectTransform>();

            Vector2 LocalPoint;
            // Unlike the scaled version, the result is relative to the canvas pivot and takes the
            // canvas camera into account.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, screenPos, canvas.worldCamera, out LocalPoint);

            return LocalPoint;
        }

        public static Vector2 GetCanvasPositionFromScreenClamp(this RectTransform transform, Vector2 screenPos, Canvas canvas)
        {
            RectTransform canvasRect = canvas.GetComponent<RectTransform>();

            Vector2 LocalPoint;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, screenPos, canvas.worldCamera, out LocalPoint);

            float w = canvasRect.sizeDelta.x / 2f;
            float h = canvasRect.sizeDelta.y / 2f;

            float ww = transform.sizeDelta.x / 2f;
            float wh = transform.sizeDelta.y / 2f;
            // Keeps the whole element inside the canvas, treating both as centered: a canvas of
            // 800×600 and an element of 200×100 give x within ±300 and y within ±250.
            LocalPoint.x = Mathf.Clamp(LocalPoint.x, -w + ww, w - ww);
            LocalPoint.y = Mathf.Clamp(LocalPoint.y, -h + wh, h - wh);

            return LocalPoint;
        }

        public static Rect GetCharRect(this Text textComponent, int charIndex)
        {
            Vector2 sizeDelta = textComponent.rectTransform.sizeDelta;
            TextGenerator generatedText = textComponent.cachedTextGenerator;
            List<UICharInfo> characters = new List<UICharInfo>();
            generatedText.GetCharacters(characters);

            int lineHeight = 0;
            List<UILineInfo> lines = new List<UILineInfo>();
            generatedText.GetLines(lines);
            foreach (UILineInfo line in lines)
            {
                lineHeight = line.height;
                break;
            }

            // A charIndex past the generated characters throws from the list indexer.
            UICharInfo Character = characters[charIndex];

            // The rect takes the character's cursor position and width, with the font size as its
            // height.
            Rect charRect = new Rect(Character.cursorPos.x, Character.cursorPos.y, Character.charWidth, textComponent.fontSize);

            // TransformVector applies rotation and scale but not position, so position and size
            // both become scaled offsets from the text's own origin.
            Vector2 outSizeDelta = textComponent.rectTransform.TransformVector(charRect.position);
            Vector2 outSizeDelta2 = textComponent.rectTransform.TransformVector(charRect.size);

            charRect = new Rect(outSizeDelta, outSizeDelta2);

            return  charRect;
        }

        
        public static bool GetCharIndex(this Text textComponent, Vector2 mousePosition, out int index)
        {
            string val = textComponent.text;

            index = -1;

            // Characters are scanned against text length and the generated character count, and a
            // new character list is rebuilt per character, so the cost is quadratic in text length.
            for (int i = 0; i < val.Length && i < textComponent.cachedTextGenerator.characterCount; i++)
            {
                Rect rect = textComponent.GetCharRect(i);
                // mousePosition must be in the same scaled space as the result of GetCharRect.
                if(rect.Contains(mousePosition))
                {
                    index = i;
                    break;
                }
            }
            // Returns the first matching character; when none contains the point, index stays -1
            // and the result is false.
            if (index > -1)
                return true;

            return false;
        }

        #region 
        public static int GetLineEndPosition(TextGenerator gen, int line)
        {
            line = Mathf.Max(line, 0);
            if (line + 1 < gen.lines.Count)
                return gen.lines[line + 1].startCharIdx;

            return gen.characterCountVisible;
        }

        public static int GetUnclampedCharacterLineFromPosition(this Text m_TextComponent, Vector2 pos, TextGenerator generator)
        {
            float y = m_TextComponent.rectTransform.rect.yMax;

            // Points above the top edge give -1.
            if (pos.y > y)
                return -1;

            for (int i = 0; i < generator.lineCount; ++i)
            {
                float topY = generator.lines[i].height / m_TextComponent.pixelsPerUnit;

                // pos is somewhere in the leading above this line
                if (pos.y <= y && pos.y > y - topY)
                {
                    return i;
                }

                y -= topY;
            }

            // Position is after last line.
            return generator.lineCount;
        }

        public static int GetCharacterIndexFromLocalPosition(this Text m_TextComponent, Vector2 pos)
        {
            TextGenerator generator = m_TextComponent.cachedTextGenerator;

            // No lines gives 0 rather than -1.
            if (generator.lineCount == 0)
                return 0;

            int line = GetUnclampedCharacterLineFromPosition(m_TextComponent, pos, generator);

            if (line < 0)
                return -1;


            if (line >= generator.lineCount)
                return -1;

            int startCharIdx = generator.lines[line].startCharIdx;
            int endCharIdx = GetLineEndPosition(generator, line);

            for (int i = startCharIdx; i < endCharIdx; i++)
            {
                if (i >= generator.characterCountVisible)
                    break;

                UICharInfo cursorChar = generator.characters[i];
                Vector2 cursorPos = cursorChar.cursorPos / m_TextComponent.pixelsPerUnit;

                float distToCharStart = pos.x - cursorPos.x;
                float distToCharEnd = cursorPos.x + (cursorChar.charWidth / m_TextComponent.pixelsPerUnit) - pos.x;

                // Picks the first character whose midpoint lies right of pos.x: a start of 10 and
                // a width of 8 put the midpoint at 14, so x 12 returns that character.
                if (distToCharStart < distToCharEnd)
                    return i;
            }

            // Points right of every midpoint on the line give -1.
            return -1;
        }

        #endregion
    }

}
