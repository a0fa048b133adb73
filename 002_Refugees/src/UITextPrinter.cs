/*
 * Reveals a localized string on a UIText one character at a time. It waits speed seconds per
 * character and an extra tenth of a second at commas and periods, and IsPrinting is true while it
 * runs.
 */
using UnityEngine;

public class UITextPrinter : MonoBehaviour
{
    public UIText target;
    public LText targetText;
    public bool printOnStart;
    public float speed = 0.01f;

    private bool m_printing = false;

    public bool IsPrinting {get {return m_printing;}}

    private void Start()
    {
        if (printOnStart)
        {
            PrintText();
        }
    }

    public void PrintText()
    {
        StartCoroutine(_print());
    }

    System.Collections.IEnumerator _print()
    {
        var targetStr = targetText.GetText();

        LText text = new LText(false, string.Empty);
        target.localizationID = text;

        m_printing = true;

        for (int i = 0; targetStr != null && i < targetStr.Length; i++)
        {
            text.text = targetStr.Substring(0, i + 1);
            // The extra pause comes before the punctuation is shown: for "Hi, you" the comma
            // appears 0.1 s later than the other characters would.
            if (targetStr[i] == ',' || targetStr[i] == '.') 
            {
                yield return new WaitForSeconds(.1f);
            }
            target.text = text.GetText();
            yield return new WaitForSeconds(speed);
        }

        m_printing = false;
    }
}
