/*
 * Fades a full-screen UI image from startColor to endColor over duration seconds. The image is
 * created on first use under the canvas and kept in a static field, so all fades share it, and a
 * coroutine running on that image sets its color each frame. The action reports Done at once when
 * instantDone is set, otherwise when the fade ends.
 */
using FastSerialization;
using Refugees.EditorAttributes;
using UnityEngine;
using UnityEngine.UI;

public class UIFadeAction : HighwayAction {

    /// <summary>
    /// Shared by all instances; set back to null when a fade destroys it, so the next Invoke builds
    /// a new one.
    /// </summary>
    private static Image _fadeImage = null;

    [EditInEditor]
    public float duration {
        get;
        set;
    }

    [EditInEditor]
    public bool instantDone {
        get;
        set;
    }

    [EditInEditor]
    public Color startColor {
        get;
        set;
    }

    [EditInEditor]
    public Color endColor {
        get;
        set;
    }

    [EditInEditor]
    public bool dontDestory {
        get;
        set;
    }

    public override void Invoke() {
        base.Invoke();
        if(_fadeImage == null) {
            var canvas = CanvasExtension.GetCanvas();
            var imageObj = new GameObject("_uifade_");
            var rect = imageObj.AddComponent<RectTransform>();
            _fadeImage = imageObj.AddComponent<Image>();

            rect.SetParent(canvas.transform, false);
            // Anchors from 0 to 1 with a zero sizeDelta stretch the image over the whole canvas.
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.sizeDelta = Vector2.zero;
        }
        // The coroutine runs on the image's own object, so destroying that object also ends the
        // fade.
        _fadeImage.StartCoroutine(update());

        if(instantDone) {
            Done(); 
        }
    }

    private System.Collections.IEnumerator update() {
        float time = duration;
        float timer = 0;
        while(timer < time) {
            if(_fadeImage == null) {
                break;
            }
            // Example: with duration 2 and timer 0.5, t = 0.25, a quarter of the way to endColor.
            var col = Color.Lerp(startColor, endColor, (timer / time));
            timer += Time.deltaTime;
            _fadeImage.color = col;
            yield return new WaitForEndOfFrame();
        }
        // With dontDestory set, the image stays on screen showing its last color and is reused by
        // the next fade.
        if(_fadeImage != null && !dontDestory) {
            GameObject.Destroy(_fadeImage.gameObject);
            _fadeImage = null;
        }
        if(!instantDone) {
            Done();
        }
    }


    public override void OnSerialize(SMAP map) {
        base.OnSerialize(map);
        map.Floats["duration"] = duration;
        map.Bools["instantDone"] = instantDone;
        map.Objects["startColor"] = startColor.ColorToSMAP();
        map.Objects["endColor"] = endColor.ColorToSMAP();
        map.Bools["dontDestroy"] = dontDestory;
    }

    public override void OnDeserialize(SMAP map) {
        base.OnDeserialize(map);
        duration = map.Floats["duration"];
        instantDone = map.Bools["instantDone"];
        startColor = ColorExtension.ColorFromSMAP(map.Objects["startColor"]);
        endColor = ColorExtension.ColorFromSMAP(map.Objects["endColor"]);
        dontDestory = map.Bools["dontDestroy"];
    }
}
