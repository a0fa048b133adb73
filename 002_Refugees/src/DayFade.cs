/*
 * Shows a full-screen colored overlay with centered text drawn through the immediate-mode GUI.
 * After delay seconds the background blends from backgroundColor to targetColor over bgFadeTime.
 * The text fades in over textFadeInTime, then fades out over textFadeTime. onDone then fires once
 * and the object destroys itself on the next LateUpdate. With the defaults, that happens after 1 +
 * 1 + 0.1 = 2.1 seconds.
 */
using System;
using UnityEngine;

public class DayFade : MonoBehaviour
{
	public static DayFade Create (string text, Color originColor, Color targetColor, float time, GameObject prefab)
	{
		// For an active prefab, Awake runs inside Instantiate, before the fields below are
		// assigned.
		DayFade df = GameObject.Instantiate (prefab).GetComponent<DayFade> ();

		df.backgroundColor = originColor;
		df.targetColor = targetColor;
		df.bgFadeTime = time;
		df.text = text;

		return df;
	}
	public static DayFade Create (string text, Color originColor, Color targetColor, float time)
	{
		return Create (text, originColor, targetColor, time, Resources.Load<GameObject> (DayFadePrefab));
	}
	/// <summary>
	/// Keeps the prefab's colors and timings and sets only the text.
	/// </summary>
	public static DayFade Create (string text)
	{
		DayFade df = GameObject.Instantiate (Resources.Load<GameObject> (DayFadePrefab)).GetComponent<DayFade> ();
		df.text = text;
		return df;
	}

    static string DayFadePrefab
    {
        get { return "Prefabs/UI/DayFade"; }
    }
	Color color;
	public Color backgroundColor;
	public Color targetColor;
	public Color textColor;
	public float delay = 1.0f;
	public float bgFadeTime = 1.0f;
	public float textFadeInTime = 0.25f;
	public float textFadeTime = 0.1f;
	public string text;
	Texture2D bgTexture;
	float fadeTimer = 0.0f;
	bool finish = false;
	public bool canSkip;
	public GUIStyle guiStyle = new GUIStyle ();
	public Action onDone;

	void Awake ()
	{
		var tex = new Texture2D (1, 1);
		tex.SetPixel (0, 0, Color.white);  
		tex.Apply ();
		bgTexture = tex;

		textColor.a = 0.0f;

		// Scales the style's font size to screen width relative to 1920. For example, 48 becomes
		// 32 at 1280 pixels.
		guiStyle.fontSize = Mathf.RoundToInt (guiStyle.fontSize * (Screen.width / 1920.0f));
	}

	void Update ()
	{
		if (canSkip && Input.anyKeyDown && fadeTimer < delay + bgFadeTime)
		{
			// Jumps just past the background fade, so the text fade-out starts at once. The check
			// keeps later key presses from restarting it.
			fadeTimer = delay + bgFadeTime + 0.01f;
		}
	}

	void LateUpdate ()
	{
		if (finish)
		{
			// Destroy takes effect at the end of the frame, so this pass still finishes.
			Destroy (gameObject);
		}

		// InverseLerp clamps, so the background holds backgroundColor through the delay and
		// targetColor afterwards.
		color = Color.Lerp (backgroundColor, targetColor, Mathf.InverseLerp (delay, delay + bgFadeTime, fadeTimer));

		// Text fade-out starts once the delay and background fade have passed and lasts
		// textFadeTime.
		if (fadeTimer > (delay + bgFadeTime))
		{
			textColor.a = Mathf.Lerp (1.0f, 0.0f, Mathf.InverseLerp ((delay + bgFadeTime), (delay + bgFadeTime + textFadeTime), fadeTimer));
		} else
		{
			textColor.a = Mathf.Lerp (0.0f, 1.0f, Mathf.InverseLerp (0.0f, textFadeInTime, fadeTimer));
		}

		fadeTimer += Time.deltaTime;

		if (!finish && fadeTimer > (delay + bgFadeTime + textFadeTime))
		{
			finish = true;

			if (onDone != null)
			{
				onDone();
			}
		}
	}

	void OnGUI ()
	{
		GUI.color = color;
		// The texture is a single white pixel, so GUI.color alone sets the overlay color.
		GUI.DrawTexture (new Rect (0, 0, Screen.width, Screen.height), bgTexture);

		GUI.color = textColor;
		Rect rect = new Rect (0, 0, Screen.width, Screen.height);
		GUI.Label (rect, text, guiStyle);
	}
}
