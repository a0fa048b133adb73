/*
 * Plays a timed slideshow of images with subtitles over a black screen, then finishes the action.
 * Invoke loads the font if it is not yet cached, creates a GameObject that survives scene loads,
 * adds the private player component to it and points the player back at this action. In Start the
 * player turns each clip into a timing item. Update advances one shared timer, drops items whose
 * time has run out and calls Done once both lists are empty; Done then destroys the player's
 * GameObject. OnGUI draws every started slide with a fade and a slow zoom, then every started
 * subtitle with a shadow. The serialize methods write and read the editable fields under fixed
 * keys.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using FastSerialization;
using Refugees.EditorAttributes;
using Refugees.Common;

public class SlideShowAction : HighwayAction
{
    [EditInEditor]
    public SlideClip[] slideClips { get; set; }

    [EditInEditor]
    public int fontSize { get; set; }

    [AssetPath(typeof(UnityEngine.UI.FontData), true)]
    public string fontPath { get; set; }
    [EditInEditor]
    public SlideSubtitleClip[] subtitlesClips { get; set; }

    public override void Invoke()
    {
        base.Invoke();

        // The font is loaded only while _font is still null, so repeated Invoke calls reuse it.
        // The player reads it through target._font when it builds its skin.
        if (_font == null)
        {
            _font = Refugees.Common.ResourcesLibrary.LoadObjectAs<Font>("ResourcesLib", fontPath);
        }

        GameObject slidePlGO = new GameObject("_slide_show_player_");

        _player = slidePlGO.AddComponent<SlideShowPlayer>();

        // Keeps the player alive across scene loads, so a scene change does not cut the slideshow
        // short. It is removed by Done.
        GameObject.DontDestroyOnLoad(slidePlGO);

        // Must be set here, right after AddComponent: Unity calls Start later, before the first
        // Update, and Start reads the clip arrays through target.
        _player.target = this;
    }

    internal override void Done()
    {
        // The null check lets Done run even if Invoke never created a player.
        if (_player != null)
        {
            GameObject.Destroy(_player.gameObject);
        }
        base.Done();
    }

    /// <summary>
    /// Created by Invoke. Done uses it to destroy the player's GameObject.
    /// </summary>
    private SlideShowPlayer _player;
    /// <summary>
    /// Cached font shared with the player's OnGUI.
    /// </summary>
    private Font _font;

    public override void OnSerialize(SMAP map)
    {
        base.OnSerialize(map);

        // Arrays are wrapped in serialization lists here and converted back in OnDeserialize, so
        // the key strings must match in both methods.
        map["slideClips"] = FS_Utility.ToFS_SerializationList(slideClips);

        map.Ints["fontSize"] = fontSize;
        map["subtitlesClips"] = FS_Utility.ToFS_SerializationList(subtitlesClips);
        map.Strings["fontPath"] = fontPath;
    }

    public override void OnDeserialize(SMAP map)
    {
        base.OnDeserialize(map);

        // The cast turns the deserialized list back into the array type the property expects.
        slideClips = (SlideClip[])FS_Utility.GetObjAs<FS_SerializationList<SlideClip>>(map, "slideClips");
        fontSize = map.Ints["fontSize"];
        subtitlesClips = (SlideSubtitleClip[])FS_Utility.GetObjAs<FS_SerializationList<SlideSubtitleClip>>(map, "subtitlesClips");
        fontPath = map.Strings["fontPath"];
    }

    /// <summary>
    /// Runs one slideshow for its target action. It lives on the GameObject created by Invoke and
    /// ends it through target.Done.
    /// </summary>
    private class SlideShowPlayer : MonoBehaviour
    {
        public SlideShowAction target;

        private class SlideShowItem
        {
            public int id;
            public float startTime;
            public float duration;

            public float clipTimer;

            /// <summary>
            /// Returns false until the shared timer reaches startTime. After that, every call adds
            /// this frame's deltaTime to clipTimer and returns true once clipTimer passes duration,
            /// so it must be called exactly once per frame. Example: startTime 2 and duration 3
            /// finish at a timer of about 5.
            /// </summary>
            public bool IsDone(float timer)
            {
                if (timer < startTime)
                {
                    return false;
                }

                bool res = false;

                clipTimer += Time.deltaTime;

                if (clipTimer > duration)
                {
                    res = true;
                }

                return res;
            }
        }

        /// <summary>
        /// Works like SlideShowItem, for subtitle clips; id indexes target.subtitlesClips.
        /// </summary>
        private class SlideShowSubtitleItem
        {
            public int id;
            public float startTime;
            public float duration;

            public float clipTimer;

            public bool IsDone(float timer)
            {
                if (timer < startTime)
                {
                    return false;
                }

                bool res = false;

                clipTimer += Time.deltaTime;

                if (clipTimer > duration)
                {
                    res = true;
                }

                return res;
            }
        }

        /// <summary>
        /// Items leave these lists when finished, so OnGUI draws only live ones; each item's id
        /// still points into the action's clip arrays.
        /// </summary>
        private List<SlideShowItem> slideItems = new List<SlideShowItem>();
        private List<SlideShowSubtitleItem> subtitleItems = new List<SlideShowSubtitleItem>();

        private float timer = 0.0f;

        private Rect screenRect;

        /// <summary>
        /// Largest extra zoom: a slide grows from scale 1 at its start to 1.05 at the end of its
        /// duration.
        /// </summary>
        private float scaleFactor = 0.05f;

        /// <summary>
        /// The fully transparent and fully opaque white tints; OnGUI lerps between them for fades.
        /// </summary>
        private Color slideDeathColor = new Color(1f, 1f, 1f, 0f);

        private Color slideAliveColor = new Color(1f, 1f, 1f, 1f);

        /// <summary>
        /// A copy of the GUI skin, built on the first OnGUI call and destroyed in OnDestroy.
        /// </summary>
        private GUISkin m_skin;

        /// <summary>
        /// Builds one timing item per clip, with id set to the clip's index in the action's array.
        /// </summary>
        void Start()
        {
            for (int i = 0; i < target.slideClips.Length; i++)
            {
                var slideClip = target.slideClips[i];
                var item = new SlideShowItem();
                item.id = i;
                item.duration = slideClip.duration;
                item.startTime = slideClip.startTime;

                slideItems.Add(item);
            }

            for (int i = 0; i < target.subtitlesClips.Length; i++)
            {
                var subClip = target.subtitlesClips[i];
                var item = new SlideShowSubtitleItem();
                item.id = i;
                item.duration = subClip.duration;
                item.startTime = subClip.startTime;

                subtitleItems.Add(item);
            }
        }

        void Update()
        {
            // Seconds since the player's first Update; it is shared by every item's IsDone check.
            timer += Time.deltaTime;

            for(int i = 0; i < slideItems.Count; i++)
            {
                if(slideItems[i].IsDone(timer))
                {
                    // The post-decrement keeps i on the same slot, so the element shifted into it
                    // is not skipped.
                    slideItems.RemoveAt(i--);
                }
            }

            for (int i = 0; i < subtitleItems.Count; i++)
            {
                if (subtitleItems[i].IsDone(timer))
                {
                    subtitleItems.RemoveAt(i--);
                }
            }

            // With both clip arrays empty, this ends the action on the first Update.
            if(slideItems.Count == 0 && subtitleItems.Count == 0)
            {
                target.Done();
            }
        }

        private void OnGUI()
        {
            // The skin is built here because GUI.skin may only be used inside OnGUI. Instantiate
            // gives a copy, so setting its font and size leaves the default skin unchanged.
            if (m_skin == null)
            {
                m_skin = Instantiate(GUI.skin);
                m_skin.font = target._font;
                m_skin.label.font = target._font;
                m_skin.label.fontSize = target.fontSize;
                m_skin.label.alignment = TextAnchor.MiddleCenter;
                m_skin.label.clipping = TextClipping.Overflow;
            }

            // The previous skin is kept and restored at the end, so other GUI code is not
            // affected.
            GUISkin oldSkin = GUI.skin;
            GUI.skin = m_skin;

            screenRect.x = 0;
            screenRect.y = 0;
            screenRect.width = Screen.width;
            screenRect.height = Screen.height;

            // A full-screen black backdrop is drawn under the slides each frame.
            GUI.color = Color.black;
            GUI.DrawTexture(screenRect, Texture2D.whiteTexture);

            for (int i = 0; i < slideItems.Count; i++)
            {
                var item = slideItems[i];

                // Slides that have not started stay in the list but are not drawn.
                if(timer < item.startTime)
                {
                    continue;
                }

                float timePart;
                // Fade in over the first tenth of the duration and fade out over the last tenth.
                // Example: with duration 5 the window is 0.5; a clipTimer of 0.25 gives 0.5, 4.8
                // gives 0.4, and 2 gives 1.
                if(item.clipTimer < item.duration / 10f)
                {
                    timePart = item.clipTimer / (item.duration / 10f);
                }
                else if(item.clipTimer > item.duration - item.duration / 10f)
                {
                    timePart = (item.duration - item.clipTimer) / (item.duration / 10f);
                }
                else
                {
                    timePart = 1f;
                }
                // This local hides the field and grows linearly from 0 to the field's value.
                // Halfway through a slide it is 0.025, so the scale is 1.025.
                var scaleFactor = (item.clipTimer / item.duration) * this.scaleFactor;

                var sprite = (Sprite)target.slideClips[item.id].sprite.GetSSprite();

                // A 1×1 white sprite is used when the clip yields no sprite.
                if (sprite == null)
                {
                    sprite = Sprite.Create(Texture2D.whiteTexture, new Rect(0, 0, 1, 1), Vector2.zero);
                }

                var tex = sprite.texture;

                Rect drawingRect = new Rect();

                // Sprites wider than the screen keep their size; narrower ones are scaled up to
                // screen width with the aspect ratio kept. The rectangle is centred on the origin
                // because the matrix below moves the origin to the screen centre. Example: 960×540
                // on a 1920-wide screen gives factor 2 and a 1920×1080 rectangle at (-960, -540).
                if (sprite.textureRect.width > screenRect.width)
                {
                    drawingRect.x = -(sprite.textureRect.width) / 2f;
                    drawingRect.y = -(sprite.textureRect.height) / 2f;
                    drawingRect.width = sprite.textureRect.width;
                    drawingRect.height = sprite.textureRect.height;
                }
                else
                {
                    float scaleFactorSt = screenRect.width / sprite.textureRect.width;
                    drawingRect.x = -(sprite.textureRect.width * scaleFactorSt) / 2f;
                    drawingRect.y = -(sprite.textureRect.height * scaleFactorSt) / 2f;
                    drawingRect.width = sprite.textureRect.width * scaleFactorSt;
                    drawingRect.height = sprite.textureRect.height * scaleFactorSt;
                }

                // Translates to the screen centre and scales evenly, so the zoom grows outward
                // from the centre.
                Matrix4x4 rtss = Matrix4x4.TRS(new Vector3(screenRect.width / 2f, screenRect.height / 2f), Quaternion.identity, new Vector3(1f + scaleFactor, 1f + scaleFactor, 1f + scaleFactor));

                GUI.matrix = rtss;

                var targetColor = Color.Lerp(slideDeathColor, slideAliveColor, timePart);
                GUI.color = targetColor;

                GUI.DrawTexture(drawingRect, tex, ScaleMode.ScaleAndCrop);
            }

            // The matrix is reset so the subtitles are drawn in plain screen coordinates.
            GUI.matrix = Matrix4x4.identity;

            GUI.color = Color.black;

            for (int i = 0; i < subtitleItems.Count; i++)
            {
                var item = subtitleItems[i];

                if (timer < item.startTime)
                {
                    continue;
                }

                float timePart;
                // The same tenth-of-duration fade that the slides use.
                if (item.clipTimer < item.duration / 10f)
                {
                    timePart = item.clipTimer / (item.duration / 10f);
                }
                else if (item.clipTimer > item.duration - item.duration / 10f)
                {
                    timePart = (item.duration - item.clipTimer) / (item.duration / 10f);
                }
                else
                {
                    timePart = 1f;
                }

                var targetColor = Color.Lerp(slideDeathColor, slideAliveColor, timePart);

                var content = new GUIContent(target.subtitlesClips[item.id].text.GetText());

                Rect drawingRect = new Rect();

                // The text box covers the bottom quarter of the screen and the middle half of its
                // width. Example: 1920×1080 gives x 480, y 810, width 960, height 270.
                drawingRect.x = screenRect.width / 4f;
                drawingRect.y = screenRect.height - screenRect.height / 4f;
                drawingRect.width = screenRect.width - drawingRect.x * 2;
                drawingRect.height = screenRect.height / 4f;

                // The shadow copy is offset 2 pixels right and down and drawn first in the
                // inverted colour with the same alpha, so the main text sits on top of it.
                var aaRect = drawingRect;
                aaRect.x += 2f;
                aaRect.y += 2f;

                GUI.color = new Color(1f - targetColor.r, 1f - targetColor.g, 1f - targetColor.b, targetColor.a);
                GUI.Label(aaRect, content);
                GUI.color = targetColor;
                GUI.Label(drawingRect, content);
            }

            GUI.skin = oldSkin;
        }


        private void OnDestroy()
        {
            // Frees the skin copy made in OnGUI.
            Destroy(m_skin);
        }
    }
}
