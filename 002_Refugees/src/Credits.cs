/*
 * Scrolls a credits text upward over rollTime seconds once Play is called. It fades the text and a
 * black backdrop in during the first fadeTime seconds and out during the last fadeTime seconds.
 * Any key press jumps straight to the fade-out. When the timer passes rollTime, playback stops and
 * onEnd is invoked.
 */
using UnityEngine;
using Refugees.UI;
using System;

public class Credits : MonoBehaviour
{
    public float rollTime = 20.0f;
    public float fadeTime = 1.0f;
    public LText text;
    public RectTransform textRT;
    public UIText textComponent;
    public UnityEngine.UI.Image fadeImage;
    Vector2 textRTStartPos;
    float rollOffset = 0.0f;
    float rollTimer = 0.0f;
    bool play = false;
    bool fadeIn = false;
    bool fadeOut = false;
    public Action onEnd;

    void Start ()
    {
        // Start must run before Play, since the scroll offset is added to this cached position.
        textRTStartPos = textRT.anchoredPosition;
    }

    public void Play()
    {
        play = true;
        fadeIn = true;
        rollOffset = 0.0f;
        rollTimer = 0.0f;
    }

    public void Stop()
    {
        // Moves only the timer, not rollOffset, so the text keeps scrolling from where it is while
        // fading out.
        rollTimer = rollTime - fadeTime;
    }

    void OnEnd()
    {
        play = false;
        if (onEnd != null)
        {
            onEnd();
        }
    }
	
	void Update ()
    {
        if (!play)
        {
            return;
        }

        // The timer check stops repeated key presses from rewinding the fade once it has begun.
        if (Input.anyKeyDown && rollTimer < (rollTime - fadeTime))
        {
            Stop();
        }

        rollTimer += Time.deltaTime;

        // Over rollTime the text moves its own height. With a height of 2000 and rollTime 20, it
        // moves 100 units per second.
        rollOffset += textRT.rect.height / rollTime * Time.deltaTime;

        if (fadeIn)
        {
            // Color.Lerp clamps t, so after fadeTime the text stays opaque white and the backdrop
            // opaque black.
            textComponent.color = Color.Lerp(new Color(0.0f, 0.0f, 0.0f, 0.0f), new Color(1.0f, 1.0f, 1.0f, 1.0f), rollTimer / fadeTime);
            fadeImage.color = Color.Lerp(new Color(0.0f, 0.0f, 0.0f, 0.0f), new Color(0.0f, 0.0f, 0.0f, 1.0f), rollTimer / fadeTime);
        }
        else if (fadeOut)
        {
            // With rollTime 20, fadeTime 1 and rollTimer 19.5, t = (1 - 0.5) / 1 = 0.5, so both
            // are half faded.
            textComponent.color = Color.Lerp(new Color(1.0f, 1.0f, 1.0f, 1.0f), new Color(1.0f, 1.0f, 1.0f, 0.0f), (fadeTime - (rollTime - rollTimer))/ fadeTime);
            fadeImage.color = Color.Lerp(new Color(0.0f, 0.0f, 0.0f, 1.0f), new Color(0.0f, 0.0f, 0.0f, 0.0f), (fadeTime - (rollTime - rollTimer)) / fadeTime);
        }

        // The flags are set after the colors, so the new state takes effect on the next frame.
        // Play sets fadeIn so the first frame fades in.
        if (rollTimer > rollTime)
        {
            fadeOut = false;
        }else if (rollTimer > (rollTime - fadeTime))
        {
            fadeOut = true;
        }

        if (rollTimer > fadeTime)
        {
            fadeIn = false;
        }
        else if (rollTimer < fadeTime)
        {
            fadeIn = true;
        }
        

        textRT.anchoredPosition = new Vector2(textRTStartPos.x, textRTStartPos.y + rollOffset);

        // Play is cleared in OnEnd, so onEnd fires once per Play.
        if (rollTimer > rollTime)
        {
            OnEnd();
        }
    }
}
