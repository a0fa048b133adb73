/*
 * Draws a full-screen colored overlay that moves from one color to another over a given time. It
 * works through one shared component that Fade creates or reuses. Fade stores the colors and
 * restarts the timer. Update advances the timer each frame, reports completion once through
 * onDone, and destroys the object on the frame after completion when destroy was set. OnGUI paints
 * the overlay at the current blend.
 */
using UnityEngine;
using Refugees.Common.Abstract;

public class FadeEffect : MonoBehaviour {
    static FadeEffect instance;

    float time, timer;
    Color originColor, targetColor;
    bool destroy;
    public IQuery<bool> onDone;
    bool done;

    public static void Fade(Color originColor, Color targetColor, float time, bool destroy = true, bool instantDone = false) {
        Fade(originColor, targetColor, time, null, destroy, instantDone);
    }

    public static void Fade(Color originColor, Color targetColor, float time, IQuery<bool> onDone, bool destroy, bool instantDone) {
        FadeEffect fadeEffect;

        if (instance == null) {
            var go = new GameObject("_fade_effect_");
            fadeEffect = go.AddComponent<FadeEffect>();
        } else {
            fadeEffect = instance;
        }

        fadeEffect.originColor = originColor;
        fadeEffect.targetColor = targetColor;
        fadeEffect.time = time;
        fadeEffect.timer = 0;
        fadeEffect.destroy = destroy;
        fadeEffect.done = false;

        // With instantDone the caller is told of completion at once and the callback is dropped,
        // so Update won't report it a second time.
        if (instantDone && onDone != null) {
            onDone.Return(true);
            onDone = null;
        }

        fadeEffect.onDone = onDone;
        // Stored last so the next Fade call reuses this component and replaces any fade in
        // progress.
        instance = fadeEffect;
    }

    static Texture2D whiteTexture;
    void Awake() {
        if (whiteTexture == null) {
            whiteTexture = new Texture2D(1, 1);
            whiteTexture.SetPixel(1, 1, Color.white);
            whiteTexture.Apply();
        }
    }

    void Update() {
        if (done && destroy) {
            Destroy(this.gameObject);
        }

        // Completion is checked before the timer advances, so onDone fires on the frame after
        // timer first reaches time.
        if (!done && timer >= time) {
            done = true;
            if (onDone != null)
                onDone.Return(true);
        } else if (!done && timer < time) {
            timer += Time.deltaTime;
        }
    }

    void OnGUI() {
        // timer/time is the blend fraction; Color.Lerp clamps it, so a timer that overshoots time
        // by one frame's delta still gives exactly targetColor.
        GUI.color = Color.Lerp(originColor, targetColor, timer / time);
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Texture2D.whiteTexture);
    }
}
