/// <summary>
/// Declares a parameterless callback for localization changes, followed by a serializable bundle
/// for an action text: content, font, layout, material, position, colours, motion, time and canvas.
/// </summary>
public delegate void OnLocalizationChanged();

[System.Serializable]
public struct UIActionTextSettings
{
    public LText text;
    public UnityEngine.Font font;
    public int fontSize;
    public UnityEngine.TextAnchor alignment;
    public UnityEngine.Material material;

    public UnityEngine.Vector3 position;
    public UnityEngine.Color startColor;
    public UnityEngine.Color endColor;
    public UnityEngine.Vector3 direction;
    public float speed;
    public float time;
    public UnityEngine.Canvas canvas;
}
