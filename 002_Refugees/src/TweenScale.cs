using AMath;
using UnityEngine;

/// <summary>
/// Tween scale.cs
/// A quick 15 minute set up to tween the scaling of an object back n forth for
/// indication purposed.
/// </summary>
[ExecuteInEditMode]
public class TweenScale : MonoBehaviour
{
    public float duration = 1.0f;
    public Vector3 scaleA = new Vector3(1.0f, 1.0f, 1.0f);
    public Vector3 scaleB = new Vector3(1.1f, 1.1f, 1.1f);
    private float startTime;

    private void Start()
    {
        startTime = Time.time;
    }

    private void Update()
    {
        float dt = Time.time - startTime;
        // u goes from 0 to 1 and back to 0 once per duration, so the full A to B to A pulse takes
        // duration seconds. For example, at 0.5 s with duration 1, u is 1 and the scale is scaleB.
        // A duration of zero gives NaN.
        float u = Mathf.Abs(Mathf.Sin((dt / duration) * Mathf.PI));

        Vector3 lerpScale = new Vector3();
        lerpScale.x = EasingCurves.easeInOutSine(scaleA.x, scaleB.x, u);
        lerpScale.y = EasingCurves.easeInOutSine(scaleA.y, scaleB.y, u);
        lerpScale.z = EasingCurves.easeInOutSine(scaleA.z, scaleB.z, u);

        transform.localScale = lerpScale;
    }
}
