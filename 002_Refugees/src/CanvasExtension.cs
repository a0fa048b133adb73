/*
 * Returns the MainCanvas instance when one exists, otherwise the first active Canvas Unity finds.
 */
using UnityEngine;

public static class CanvasExtension
{
    public static Canvas GetCanvas()
    {
        if(MainCanvas.Instance != null) return MainCanvas.Instance;
        return Object.FindObjectOfType<Canvas>();
    }
}
