/*
 * Shows popup notifications on an overlay canvas that is built at startup and lasts across scenes.
 * Notify keeps one UIPopupBehaviour per POPUP_TYPE: it is created from a Resources prefab on first
 * use and reused afterwards. If that type's popup is still visible, the new notification is queued
 * on the popup's onDone. PopupNotification carries the content and layout and serializes them into
 * an SMAP map. UIPopupBehaviour builds images and buttons from it, slides and fades in and out
 * with coroutines, and raises onDone once hidden so the next queued notification of that type can
 * show.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Refugees.Common;
using Refugees.EditorAttributes;
using FastSerialization;
using System.Collections.Generic;
using System.Collections;
using Refugees.Common.Types;

namespace Refugees.Game.UI
{
    public static class UINotificationService
    {
        static readonly string notificationTemplatePrefab = "Prefabs/UI/UIPopup";
        static Canvas canvas;

        /// <summary>
        /// One popup instance per type, created lazily in Notify and never removed.
        /// </summary>
        static Dictionary<PopupNotification.POPUP_TYPE, UIPopupBehaviour> popupBehaviours
            = new Dictionary<PopupNotification.POPUP_TYPE, UIPopupBehaviour>();

        /// <summary>
        /// The popup of each type that is currently on screen, or null when that type is free.
        /// Every POPUP_TYPE starts with a null entry, so the indexer in Notify never misses.
        /// </summary>
        static Dictionary<PopupNotification.POPUP_TYPE, UIPopupBehaviour> m_queue = new Dictionary<PopupNotification.POPUP_TYPE, UIPopupBehaviour>()
        {
            { PopupNotification.POPUP_TYPE.TIMED, null },
            { PopupNotification.POPUP_TYPE.CLICKABLE, null },
            { PopupNotification.POPUP_TYPE.SOLID, null}
        };

        /// <summary>
        /// Runs once when the runtime loads, before Notify can use canvas. Sorting order 1000 puts
        /// popups above canvases with a lower order. The scaler matches height against a 1920x1080
        /// reference, so popup sizes are in units of that layout.
        /// </summary>
        [RuntimeInitializeOnLoadMethod]
        static void init()
        {
            var go = new GameObject("_ui_notifications_service_");
            canvas = go.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvas.sortingOrder = 1000;
            var scaler = go.AddComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(1920, 1080);
            scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
            scaler.matchWidthOrHeight = 1;
            var raycaster = go.AddComponent<GraphicRaycaster>();
            raycaster.ignoreReversedGraphics = true;
            raycaster.blockingObjects = GraphicRaycaster.BlockingObjects.None;

            // Keeps the canvas, and with it every popup parented to it, alive across scene loads.
            UnityEngine.Object.DontDestroyOnLoad(go);
        }

        //API

        public static UIPopupBehaviour GetUIPopup(PopupNotification.POPUP_TYPE type)
        {
            // Throws KeyNotFoundException for a type that has not yet been passed to Notify.
            return popupBehaviours[type];
        }

        public static void Notify(PopupNotification notification)
        {
            if (m_queue[notification.popupType] != null)
            {
                // When the type is busy, retry once the current popup finishes. onDone was set
                // earlier to clear this entry, so that handler runs before the retry. With several
                // notifications queued, the invocation list is fixed when onDone fires. The first
                // retry shows and reassigns onDone, and the later retries find the type busy again
                // and chain onto the new onDone, so they keep their order.
                m_queue[notification.popupType].onDone += () => Notify(notification);
                return;
            }

            UIPopupBehaviour newPopup;
            if (!popupBehaviours.ContainsKey(notification.popupType))
            {
                // The prefab must carry a UIPopupBehaviour. It is placed under the shared canvas
                // and keeps its local layout values.
                var go = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(notificationTemplatePrefab));
                newPopup = go.GetComponent<UIPopupBehaviour>();
                newPopup.transform.SetParent(canvas.transform, false);

                popupBehaviours.Add(notification.popupType, newPopup);
            }
            else
            {
                newPopup = popupBehaviours[notification.popupType];
            }

            m_queue[notification.popupType] = newPopup;

            // This is assigned, not added, so it drops handlers chained for an earlier
            // notification; this handler only frees the slot.
            newPopup.onDone = () => {
                m_queue[notification.popupType] = null;
            };

            // Clear removes the previous notification's images and buttons before Build appends
            // the new ones.
            newPopup.Clear();
            newPopup.Build(notification);
            newPopup.Show();

            float width = newPopup.transform.rect.width;

            // A zero rect width, as before layout has run, falls back to 100 so the default slide
            // still covers a distance.
            if (width == 0) width = 100;

            if (!notification.overridePosition)
            {
                // By default the popup starts one popup width to the right at y -96 and slides to
                // x 0. A width of 400 gives a slide from (400, -96) to (0, -96).
                newPopup.startPos = new Vector3(width, -96);
                newPopup.endPos = new Vector3(0, -96);
            }
            else
            {
                newPopup.startPos = notification.startPos;
                newPopup.endPos = notification.endPos;
            }
        }
    }

    public class PopupNotification : IFSSerializable
    {
        public enum POPUP_TYPE
        {
            TIMED,
            CLICKABLE,
            SOLID
        }

        [Serializable]
        public class PopupImage : IFSSerializable
        {
            public PopupImage() { }

            public PopupImage(Vector2 size, Sprite sprite, params PopupImage[] children)
            {
                this.size = size;
                this.sprite = sprite;
                this.children = children;
            }

            [EditInEditor]
            public Vector2 size { get; set; }

            private Sprite m_sprite;

            [Image("ResourcesLib")]
            [EditInEditor]
            public string spritePath { get; set; }

            /// <summary>
            /// Loads from spritePath the first time it is read and caches the result. A sprite set
            /// directly is not serialized, because OnSerialize stores only spritePath.
            /// </summary>
            public Sprite sprite
            {
                get {
                    if(m_sprite == null && spritePath != null)
                    {
                        m_sprite = ResourcesLibrary.LoadSprite("ResourcesLib", spritePath);
                    }
                    return m_sprite; }
                set { m_sprite = value; }
            }

            [EditInEditor]
            public PopupImage[] children { get; set; }

            public void OnSerialize(SMAP map)
            {
                // The Vector2 is stored as separate sizeX and sizeY floats, and OnDeserialize must
                // read the same keys.
                map.name = FS_Utility.GetFastSerializationTypeName(GetType());
                map.Floats["sizeX"] = size.x;
                map.Floats["sizeY"] = size.y;
                map.Strings["spritePath"] = spritePath;
                map["children"] = FS_Utility.ToFS_SerializationList(children);
            }

            public void OnDeserialize(SMAP map)
            {
                size = new Vector2
                {
                    x = map.Floats["sizeX"],
                    y = map.Floats["sizeY"]
                };
                spritePath = map.Strings["spritePath"];
                children = (PopupImage[])(FS_SerializationList<PopupImage>)map["children"];
            }
        }

        [Serializable]
        public class PopupButton : IFSSerializable
        {
            public PopupButton() { }

            public PopupButton(LText text, Sprite icon, HighwayAction action)
            {
                this.text = text;
                this.icon = new SSpriteProperty(new SSPrite(icon));
                this.action = action;
            }

            [EditInEditor]
            public LText text { get; set; }

            [EditInEditor]
            public SSpriteProperty icon { get; set; }

            [EditInEditor]
            public HighwayAction action { get; set; }

            public void OnSerialize(SMAP map)
            {
                map.name = FS_Utility.GetFastSerializationTypeName(GetType());
                map["text"] = text;
                map["icon"] = icon;
                map["action"] = action;
            }

            public void OnDeserialize(SMAP map)
            {
                text = (LText)map["text"];
                icon = (SSpriteProperty)map["icon"];
                action = (HighwayAction)map["action"];
            }
        }

        [EditInEditor]
        public LText title { get; set; }
        [EditInEditor]
        public LText message { get; set; }
        [EditInEditor]
        public bool autoHide { get; set; }
        [EditInEditor]
        public float autoHideTime { get; set; }
        [EditInEditor]
        public POPUP_TYPE popupType { get; set; }
        [EditInEditor]
        public bool overridePosition { get; set; }
        [EditInEditor]
        public Vector2 startPos { get; set; }
        [EditInEditor]
        public Vector2 endPos { get; set; }
        [EditInEditor]
        public PopupButton[] buttons { get; set; }
        [EditInEditor]
        public PopupImage[] images { get; set; }

        public void OnSerialize(SMAP map)
        {
            map.name = FS_Utility.GetFastSerializationTypeName(GetType());
            map["title"] = title;
            map["message"] = message;
            map.Bools["autoHide"] = autoHide;
            map.Floats["autoHideTime"] = autoHideTime;
            // The enum is stored as its int value, so reordering POPUP_TYPE would change the
            // meaning of saved maps.
            map.Ints["popupType"] = (int)popupType;
            map.Bools["overridePosition"] = overridePosition;
            map.Floats["startPosX"] = startPos.x;
            map.Floats["startPosY"] = startPos.y;
            map.Floats["endPosX"] = endPos.x;
            map.Floats["endPosY"] = endPos.y;
            map["buttons"] = FS_Utility.ToFS_SerializationList(buttons);
            map["images"] = FS_Utility.ToFS_SerializationList(images);
        }

        public void OnDeserialize(SMAP map)
        {
            title = (LText)map["title"];
            message = (LText)map["message"];
            autoHide = map.Bools["autoHide"];
            autoHideTime = map.Floats["autoHideTime"];
            popupType = (POPUP_TYPE)map.Ints["popupType"];
            overridePosition = map.Bools["overridePosition"];
            startPos = new Vector2
            {
                x = map.Floats["startPosX"],
                y = map.Floats["startPosY"]
            };
            endPos = new Vector2
            {
                x = map.Floats["endPosX"],
                y = map.Floats["endPosY"]
            };
            // The lists are converted back to arrays by cast; the key names must match those in
            // OnSerialize.
            buttons = (PopupButton[])(FS_SerializationList<PopupButton>)map["buttons"];
            images = (PopupImage[])(FS_SerializationList<PopupImage>)map["images"];
        }
    }

    public class UIPopupBehaviour : MonoBehaviour
    {
        RectTransform m_rectTransform;

        /// <summary>
        /// Hides Component.transform with the RectTransform, which is cast once and cached. The
        /// object must sit on a RectTransform, or the cast throws.
        /// </summary>
        public RectTransform transform
        {
            get
            {
                if (m_rectTransform == null)
                {
                    m_rectTransform = (RectTransform)base.transform;
                }
                return m_rectTransform;
            }
        }

        public UIText titleText;
        public UIText messageText;
        public Image image;
        public Sprite buttonSprite;
        public Font font;
        public int buttonFontSize;
        public Color buttonColor;
        public Color buttonTextColor;

        bool autoHide;
        float autoHideTime;

        public Vector3 startPos;
        public Vector3 endPos;
        /// <summary>
        /// Durations in seconds of the slide-in and the slide-out.
        /// </summary>
        public float showTime = 1;
        public float hideTime = 1;

        CanvasGroup canvasGroup;

        List<GameObject> elements = new List<GameObject>();

        UnityEngine.UI.LayoutGroup layoutGroup;

        public System.Action onDone;

        void Awake()
        {
            // The CanvasGroup drives the fade alpha and blocks clicks while the popup animates.
            this.canvasGroup = base.gameObject.AddComponent<CanvasGroup>();
            layoutGroup = base.gameObject.GetComponent<LayoutGroup>();
        }

        void AddImage(RectTransform parent, PopupNotification.PopupImage img)
        {
            var go = new GameObject("_img_");
            go.transform.SetParent(parent, false);
            var newImage = go.AddComponent<Image>();
            newImage.sprite = img.sprite;

            RectTransform rectChild = (RectTransform)go.transform;

            // Top-level images are sized through a LayoutElement so the popup's layout places
            // them. Nested images are anchored to the parent's top-left corner and offset by half
            // its size, which centres them: a 200x100 parent gives (100, -50).
            if (parent == this.transform)
            {
                var e = go.AddComponent<LayoutElement>();
                e.preferredWidth = img.size.x;
                e.preferredHeight = img.size.y;

                rectChild.sizeDelta = img.size;
            }
            else
            {
                rectChild.anchorMax = rectChild.anchorMin = new Vector2(0f, 1f);
                rectChild.anchoredPosition = new Vector2(parent.rect.width / 2, -parent.rect.height / 2);
                rectChild.sizeDelta = img.size;
            }

            // Each image is moved before its existing siblings, so with images A then B added the
            // order is B, A, and both draw behind later siblings.
            rectChild.SetAsFirstSibling();

            // Every image, nested ones included, is tracked so that Clear can destroy it.
            elements.Add(go);

            if (img.children != null && img.children.Length > 0)
            {
                for (int i = 0; i < img.children.Length; i++)
                {
                    AddImage(rectChild, img.children[i]);
                }
            }

        }

        void AddButton(RectTransform parent, PopupNotification.PopupButton button)
        {
            var go = new GameObject("_button_");
            go.transform.SetParent(parent, false);
            var newImage = go.AddComponent<Image>();

            // An icon sprite is shown untinted; without an icon, the default buttonSprite is
            // tinted with buttonColor.
            if (button.icon != null)
            {
                newImage.sprite = (Sprite)button.icon.Sprite;
            }
            else
            {
                newImage.sprite = buttonSprite;
                newImage.color = buttonColor;
            }

            var uiButton = go.AddComponent<UIButton>();
            var e = go.AddComponent<LayoutElement>();
            e.preferredHeight = 64;
            var hlg = go.AddComponent<HorizontalLayoutGroup>();
            hlg.padding.left = 20;
            hlg.padding.right = 20;
            hlg.childAlignment = TextAnchor.MiddleCenter;

            // The text child is created only for a non-empty label.
            if (button.text != null && (string)button.text != string.Empty)
            {
                var text = new GameObject("_text_");
                text.transform.SetParent(go.transform, false);

                var uiTxt = text.AddComponent<UIText>();
                uiTxt.font = font;
                uiTxt.fontSize = buttonFontSize;
                uiTxt.alignment = UnityEngine.TextAnchor.MiddleCenter;
                uiTxt.localizationID = button.text;
                uiTxt.SetColor(buttonTextColor);
            }

            if (button.action != null)
            {
                // Listeners run in the order they were added, so the action is pushed before the
                // popup starts hiding. Every button hides the popup.
                uiButton.onClick.AddListener(() => ActionsHighway.PushAction(button.action, null));
            }
            uiButton.onClick.AddListener(Hide);

            elements.Add(go);
        }

        /// <summary>
        /// Appends to the existing elements without clearing them; callers run Clear first, as
        /// Notify does.
        /// </summary>
        public void Build(PopupNotification popup)
        {
            titleText.localizationID = popup.title;
            messageText.localizationID = popup.message;
            autoHide = popup.autoHide;
            autoHideTime = popup.autoHideTime;


            if (popup.images != null && popup.images.Length > 0)
            {
                for (int i = 0; i < popup.images.Length; i++)
                {
                    AddImage(transform, popup.images[i]);
                }
            }

            if (popup.buttons != null && popup.buttons.Length > 0)
            {
                for (int i = 0; i < popup.buttons.Length; i++)
                {
                    AddButton(transform, popup.buttons[i]);
                }
            }
        }

        public void Clear()
        {
            foreach (var go in elements)
            {
                // Destroyed objects compare equal to null in Unity and are skipped.
                if (go == null) continue;
                Destroy(go);
            }
            elements.Clear();
        }

        public void Show()
        {
            // Cancels any running show, hide or auto-hide timer so that a re-shown popup starts
            // fresh.
            StopAllCoroutines();
            gameObject.SetActive(true);
            StartCoroutine(_show());
            if (autoHide)
            {
                // The auto-hide timer starts together with the slide-in, so autoHideTime includes
                // showTime.
                StartCoroutine(_awaitHide());
            }
        }

        public void Hide()
        {
            StartCoroutine(_hide());
        }

        IEnumerator _show()
        {
            this.canvasGroup.interactable = false;
            float timer = 0;

            // With showTime 1 and 0.25 s frames, t goes 0.25, 0.5, 0.75, 1. With showTime 0 the
            // loop is skipped and the popup becomes interactable without moving.
            while (timer < showTime)
            {
                timer += Time.deltaTime;
                float t = timer / showTime;

                transform.anchoredPosition = Vector3.Lerp(startPos, endPos, t);
                canvasGroup.alpha = t;
                yield return new WaitForEndOfFrame();
            }

            this.canvasGroup.interactable = true;
        }

        IEnumerator _awaitHide()
        {
            yield return new WaitForSeconds(autoHideTime);
            Hide();
        }

        IEnumerator _hide()
        {
            this.canvasGroup.interactable = false;
            float timer = 0;

            while (timer < hideTime)
            {
                timer += Time.deltaTime;
                float t = timer / hideTime;

                // The reverse of _show: the popup slides back to startPos while its alpha falls
                // from 1 to 0.
                transform.anchoredPosition = Vector3.Lerp(endPos, startPos, t);
                canvasGroup.alpha = 1f - t;
                yield return new WaitForEndOfFrame();
            }

            // Deactivating the object also stops its coroutines. onDone then lets
            // UINotificationService free the type and show any queued notification.
            gameObject.SetActive(false);
            if (onDone != null) onDone();
        }
    }
}
