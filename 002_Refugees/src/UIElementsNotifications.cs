/*
 * Attaches pulsing warning markers to RectTransforms, allowing several per target. AddNotification
 * builds a child with a frame image and an optional icon, placed by the template relative to the
 * target's center and half-size, then registers it under the target and adds a component that
 * pulses its scale. RemoveNotifications destroys every marker of a target and drops its entry.
 * WarningTemplate holds the appearance values edited through the EditInEditor attribute.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using AMath;
using Refugees.EditorAttributes;
using Refugees.Common.Types;

public static class UIElementsNotifications
{
    public class WarningTemplate
    {
        public WarningTemplate()
        {
            // Only the pivot gets a value, centering the marker on its position.
            this.pivot = new Vector2(0.5f, 0.5f);
        }

        public WarningTemplate(Sprite frame, Sprite icon, Color frameColor, Color iconColor, Vector2 position, Vector2 scale, Vector2 pivot)
        {
            this.frame = new SSPrite(frame);
            this.icon = new SSPrite(icon);
            this.frameColor = frameColor;
            this.iconColor = iconColor;
            this.position = position;
            this.scale = scale;
            this.pivot = pivot;
        }

        /// <summary>
        /// The shorter constructors pass a null icon, a default Color (all components zero) for the
        /// icon tint, and, in the first one, a centered pivot.
        /// </summary>
        public WarningTemplate(Sprite spirte, Color color, Vector2 position, Vector2 scale) : this(spirte, null, color, new Color(), position, scale, new Vector2(0.5f, 0.5f)) { }
        public WarningTemplate(Sprite spirte, Color color, Vector2 position, Vector2 scale, Vector2 pivot) : this(spirte, null, color, new Color(), position, scale, pivot) { }

        [EditInEditor]
        public SSPrite frame {get; set;}

        [EditInEditor]
        public SSPrite icon {get; set;}

        [EditInEditor]
        public Color frameColor { get; set; }

        [EditInEditor]
        public Color iconColor { get; set; }

        [EditInEditor]
        public Vector2 position { get; set; }

        /// <summary>
        /// A field rather than a property, used directly as the marker's sizeDelta; the default is
        /// 32 by 32.
        /// </summary>
        [EditInEditor]
        public Vector2 scale = new Vector2(32, 32);

        [EditInEditor]
        public Vector2 pivot { get; set; }
    }

    static UIElementsNotifications()
    {
        selection = new Dictionary<RectTransform, List<GameObject>>();
    }

    /// <summary>
    /// Each target maps to a list holding every marker added to it.
    /// </summary>
    public static Dictionary<RectTransform, List<GameObject>> selection { get; set; }

    public static GameObject AddNotification(RectTransform target, WarningTemplate template)
    {
        GameObject go = new GameObject(string.Format("_{0}_sel_", target.name));
        RectTransform rt = go.AddComponent<RectTransform>();
        LayoutElement le = go.AddComponent<LayoutElement>();
        le.ignoreLayout = true;

        rt.SetParent(target, false);
        // Center anchors make anchoredPosition relative to the target's center; position (1,1) on
        // a 200 by 100 target gives (100,50), its top-right corner.
        rt.anchorMin = new Vector2(0.5f, 0.5f);
        rt.anchorMax = new Vector2(0.5f, 0.5f);
        rt.pivot = template.pivot;
        rt.anchoredPosition = new Vector2(template.position.x * (target.rect.width / 2.0f), template.position.y * (target.rect.height / 2.0f));
        rt.sizeDelta = template.scale;

        Image img = go.AddComponent<Image>();
        img.sprite = (Sprite)template.frame;
        img.color = template.frameColor;

        // The icon child is made only when the template's icon has a sprite; it is stretched over
        // the frame and keeps its aspect ratio.
        if(template.icon.sprite != null)
        {
            var idsgo = new GameObject("icon");
            var idsrt = idsgo.AddComponent<RectTransform>();
            idsrt.SetParent(rt, false);
            idsrt.anchorMin = Vector2.zero;
            idsrt.anchorMax = Vector2.one;
            idsrt.sizeDelta = Vector2.zero;
            var idsimg = idsgo.AddComponent<Image>();
            idsimg.sprite = (Sprite)template.icon;
            idsimg.type = Image.Type.Simple;
            idsimg.preserveAspect = true;
            idsimg.color = template.iconColor;
        }

        if(!selection.ContainsKey(target))
            selection.Add(target, new List<GameObject>());

        // The pulse scales the marker itself, not the target.
        _PulsateWarning pw = rt.gameObject.AddComponent<_PulsateWarning>();
        pw.target = rt;
        selection[target].Add(go);

        return go;
    }

    public static void RemoveNotifications(RectTransform rt)
    {
        // An unknown target is a no-op.
        if (!selection.ContainsKey(rt))
            return;
        var list = selection[rt];
        selection.Remove(rt);
        foreach (var o in list)
            GameObject.Destroy(o);
        list.Clear();
        list = null;
    }

    private class _PulsateWarning : MonoBehaviour
    {
        private float startTime;
        public RectTransform target;

        public float minScale = 1.0f;
        public float maxScale = 1.3f;
        public float duration = 1.0f;

        void Start()
        {
            startTime = Time.time;
        }

        void Update()
        {
            // The component destroys its own GameObject if the object it scales is gone.
            if(target == null)
            {
                Destroy(gameObject);
                return;
            }

            float time = Time.time - startTime;
            // |sin(t/d·π)| rises from 0 to 1 and back every duration; with duration 1, t = 0.5
            // gives 1 and t = 1 gives 0.
            float value = Mathf.Abs(Mathf.Sin( (time / duration) * Mathf.PI));
            // The value, with the max and min scales, goes through EasingCurves, and the result is
            // applied uniformly on all axes.
            float scale = EasingCurves.easeInOutSine(maxScale, minScale, value);
            target.localScale = Vector3.one * scale;
        }
    }
}
