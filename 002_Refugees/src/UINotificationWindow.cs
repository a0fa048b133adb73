/*
 * A modal message box created from a prefab under the scene canvas, showing localized text, a
 * title, a button label and optional images. The static InitNotification overloads build it and
 * store a callback. Confirming with the button or the Return key runs that callback once, clears
 * it and destroys the window. If the window is disabled while the callback is still set, OnDisable
 * takes the same path. After the first frame ends, a coroutine started in Start caps the content
 * height at two thirds of the screen.
 */
using Refugees.Common;
using Refugees.UI;
using UnityEngine;
using UnityEngine.UI;

public class UINotificationWindow : MonoBehaviour
{
    public UIButton agreedButton;
    public UIText messageText;
    public UIText titleText;
    public UIText buttonText;
    public RectTransform groupRt;
    public RectTransform itemsRT;
    public LayoutElement contentLE;

    public event System.Action onAgreedEvent = () => { };

    private static System.Action gp;

    private static UINotificationWindow InitNotification()
    {
        // Each call loads and instantiates a new copy. When no canvas is found, the window stays
        // unparented and only a log line is written.
        UINotificationWindow notification = Instantiate(Resources.Load<GameObject>("Prefabs/UI/UINotificationWindow")).GetComponent<UINotificationWindow>();
        var canvas = CanvasExtension.GetCanvas();
        if (canvas != null)
        {
            notification.transform.SetParent(canvas.transform, false);
        }

        else
        {
            DebugConsole.Log("Cannot find canvas");
        }

        return notification;
    }

    public static UINotificationWindow InitNotification(LText text, LText title, LText button, System.Action onDone, params Sprite[] imgs)
    {
        UINotificationWindow notification = InitNotification();

        notification.SetText(text);
        notification.SetTitle(title);
        notification.SetButtonText(button);
  
        if (imgs != null)
        {
            for (int i = 0; i < imgs.Length; i++)
            {
                GameObject imageGo = new GameObject("_img_" + (i + 1));
                RectTransform imageRT = imageGo.AddComponent<RectTransform>();
                Image image = imageGo.AddComponent<Image>();
                LayoutElement templateLE = imageGo.AddComponent<LayoutElement>();

                imageRT.SetParent(notification.groupRt, false);
                image.sprite = imgs[i];
                image.preserveAspect = true;
                // Each image's preferred layout height is taken from the sprite's pixel width, and
                // preserveAspect keeps the image's aspect ratio inside that box.
                templateLE.preferredHeight = imgs[i].rect.width;
            }
        }

        // This assignment replaces the default empty handler; if onDone is null, nothing runs on
        // confirm.
        notification.onAgreedEvent = onDone;

        return notification;
    }

    public static UINotificationWindow InitNotification(LText text, LText title, LText button, System.Action onDone, bool vertical, params Sprite[] imgs)
    {
        UINotificationWindow notification = InitNotification();
        
        notification.SetText(text);
        notification.SetTitle(title);
        notification.SetButtonText(button);

        if (imgs != null)
        {
            for (int i = 0; i < imgs.Length; i++)
            {
                GameObject imageGo = new GameObject("_img_" + (i + 1));
                RectTransform imageRT = imageGo.AddComponent<RectTransform>();
                Image image = imageGo.AddComponent<Image>();
                LayoutElement templateLE = imageGo.AddComponent<LayoutElement>();

                // This overload differs from the other only in placing the images under itemsRT
                // instead of groupRt.
                imageRT.SetParent(notification.itemsRT, false);
                image.sprite = imgs[i];
                image.preserveAspect = true;
                templateLE.preferredHeight = imgs[i].rect.width;
            }
        }

        notification.onAgreedEvent = onDone;

        return notification;
    }

    private void Awake()
    {
        agreedButton.useKey = true;
        agreedButton.key = KeyCode.Return;
        agreedButton.onClick.AddListener(OnAgreed);
    }

    System.Collections.IEnumerator _waitFrameStart()
    {
        yield return new WaitForEndOfFrame();
        //now we get correct screen height after frame end
        int screenHeight = Screen.height;
        // The limit is two thirds of the screen height: at 1080 pixels it is 1080 − 360 = 720. It
        // is applied only when the group is taller than that.
        int maxHeight = screenHeight - screenHeight / 3;
        if (groupRt.rect.height > maxHeight)
        {
            contentLE.preferredHeight = maxHeight;
        }
    }

    private void Start()
    {
        StartCoroutine(_waitFrameStart());
    }

    public void SetText(string text)
    {
        messageText.text = text;
    }

    public void SetTitle(string text)
    {
        titleText.text = text;
    }

    public void SetButtonText(string text)
    {
        buttonText.text = text;
    }

    public void SetText(LText text)
    {
        messageText.localizationID = text;
    }

    public void SetTitle(LText text)
    {
        if (text == null)
        {
            // A null title is replaced by a new LText built from an empty string, so null is never
            // assigned.
            titleText.localizationID = new LText(false, string.Empty);
        }

        else
        {
            titleText.localizationID = text;
        }
    }

    public void SetButtonText(LText text)
    {
        buttonText.localizationID = text;
    }

    private void OnAgreed()
    {
        if (onAgreedEvent != null)
        {
            onAgreedEvent();
            // The callback is cleared before Destroy because Destroy triggers OnDisable; that
            // handler then finds null and doesn't call OnAgreed a second time.
            onAgreedEvent = null;
        }
        Destroy(gameObject);
    }

    private void OnDisable()
    {
        if (onAgreedEvent != null)
        {
            OnAgreed();
        }
    }
}
