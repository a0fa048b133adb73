/*
 * Shows a sprite on the canvas that fades in, stays, fades out and then finishes the action,
 * optionally over a blurred background. Invoke builds the image object and hands it the settings;
 * the nested image component runs the timing in a coroutine and calls back into Done, which
 * removes both the image and the blur.
 */
using UnityEngine;
using UnityEngine.UI;
using Refugees.EditorAttributes;
using Refugees.UI;
using Refugees.Common.Types;
using System.Collections;
using Refugees.Common;
using Refugees.Data;
using FastSerialization;

public class ShowImageTimed : HighwayAction
{
    /// <summary>
    /// Image subclass that drives the fade timing; target must be set before StartCountdown, since
    /// the coroutine ends by calling target.Done.
    /// </summary>
    private class _ImageMB : UnityEngine.UI.Image
    {
        public ShowImageTimed target;

        private float fadeInTime;
        private float fadeOutTime;

        public float showTime;

        private Color hideColor;
        private Color showColor;

        private float fadeInTimer = 0.0f;
        private float fadeOutTimer = 0.0f;

        public bool canSkip;
        
        public void StartCountdown()
        {
            StartCoroutine(_countdown());
        }

        void Update()
        {
            // A key press during the fade-in, when skipping is allowed, ends the fade-in at the
            // next check and sets the hold time to zero; the fade-out still runs for its full
            // length.
            if (canSkip && Input.anyKeyDown && fadeInTimer < fadeInTime)
            {
                fadeInTimer = fadeInTime + 0.01f;
                showTime = 0.0f;
            }
        }

        IEnumerator _countdown()
        {
            // Both fades last 90% of showTime, and the image is then held for showTime; e.g. a
            // duration of 5 gives a 4.5 s fade-in, a 5 s hold and a 4.5 s fade-out, about 14 s in
            // all.
            fadeInTime  = showTime - (showTime / 10.0f);
            fadeOutTime = showTime - (showTime / 10.0f);
            
            hideColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            showColor = Color.white;

            fadeInTimer  = 0.0f;
            fadeOutTimer = 0.0f;
            while (fadeInTimer < fadeInTime)
            {
                this.color = Color.Lerp(hideColor, showColor, fadeInTimer / fadeInTime);
                // Advancing by Time.deltaTime ties the fade to elapsed time rather than to the
                // frame count.
                fadeInTimer += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            yield return new WaitForSeconds(showTime);

            // fadeInTime equals fadeOutTime as set above, so this loop lasts the fade-out length.
            while (fadeOutTimer < fadeInTime)
            {
                this.color = Color.Lerp(showColor, hideColor, fadeOutTimer / fadeOutTime);
                fadeOutTimer += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            // The last frame of the loop stops short of full transparency, so the hidden color is
            // set explicitly.
            this.color = hideColor;

            target.Done();
        }
    }

    _ImageMB m_image;
    UIStaticBlur m_blur;

    [EditInEditor]
    public SSpriteProperty sprite { get; set; }
    [EditInEditor]
    public Rect rect { get; set; }
    [EditInEditor]
    public float duration { get; set; }
    [EditInEditor]
    public bool blurBackground { get; set; }
    [EditInEditor]
    public bool canSkip { get; set; }

    public override void Invoke()
    {
        base.Invoke();

        GameObject go = new GameObject("_m_image_");
        RectTransform goRT = go.AddComponent<RectTransform>();
        Canvas canvas = CanvasExtension.GetCanvas();
        
        m_image = go.AddComponent<_ImageMB>();
        m_image.sprite = (Sprite)sprite.GetSSprite();

        // The blur object is parented before the image, so the image becomes the later sibling and
        // is drawn above it.
        if (blurBackground)
        {
            GameObject goblur = new GameObject("_blurGO_");
            RectTransform goblurRT = goblur.AddComponent<RectTransform>();
            m_blur = goblur.AddComponent<UIStaticBlur>();
            goblurRT.SetParent(canvas.transform, false);
        }
        goRT.SetParent(canvas.transform, false);
        goRT.pivot = new Vector2(0.5f, 0.5f);
        // The rect's x and y place the image's centre, and its width and height set the size.
        goRT.anchoredPosition = new Vector2(rect.x, rect.y);
        goRT.sizeDelta = new Vector2(rect.width, rect.height);
        m_image.preserveAspect = true;
        // duration is the hold time; each fade adds 90% of it on top.
        m_image.showTime = duration;
        m_image.target = this;
        m_image.canSkip = canSkip;
        m_image.StartCountdown();
    }

    internal override void Done()
    {
        // Each object is destroyed only if it was created.
        if (m_image != null)
        {
            GameObject.Destroy(m_image.gameObject);
        }
        if (m_blur != null)
        {
            GameObject.Destroy(m_blur.gameObject);
        }
        base.Done();
    }

    public override void OnSerialize(SMAP map)
    {
        base.OnSerialize(map);
        map["sprite"] = sprite;
        // The rect is stored as a nested map and read back with ToRect.
        map.Objects["rect"] = rect.ToSMAP();
        map.Floats["duration"] = duration;
        map.Bools["blurBackground"] = blurBackground;
        map.Bools["canSkip"] = canSkip;
    }

    public override void OnDeserialize(SMAP map)
    {
        base.OnDeserialize(map);
        sprite = (SSpriteProperty)map["sprite"];
        rect =  map.Objects["rect"].ToRect();
        duration = map.Floats["duration"];
        blurBackground = map.Bools["blurBackground"];
        canSkip = map.Bools["canSkip"];
    }
}
