using UnityEngine;
using UnityEngine.UI;

namespace Refugees.Data
{
    /// <summary>
    /// Backdrop that covers its parent with a tint, dimming what is behind it and catching the
    /// pointer.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class UIStaticBlur : MonoBehaviour
    {
        public Color tint = new Color(0f, 0f, 0f, 0.5f);

        void Awake()
        {
            RectTransform rt = (RectTransform)transform;
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.sizeDelta = Vector2.zero;

            gameObject.AddComponent<Image>().color = tint;
        }
    }
}
