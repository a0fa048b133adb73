using UnityEngine;
using UnityEngine.UI;

namespace Refugees.Game.Entities
{
    /// <summary>
    /// Picture of the item being dragged between inventory grids. It sits on top of the canvas,
    /// follows the mouse and lets the pointer through to the cells under it.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class UIDragItem : MonoBehaviour
    {
        /// <summary>
        /// Size of one inventory cell on the canvas; the picture is width x height cells.
        /// </summary>
        public float cellSize = 64f;

        Image m_image;

        public void Setup(Sprite sprite, int width, int height)
        {
            if (m_image == null)
            {
                m_image = gameObject.AddComponent<Image>();
                m_image.raycastTarget = false;
                m_image.preserveAspect = true;
            }
            m_image.sprite = sprite;

            RectTransform rt = (RectTransform)transform;
            rt.SetParent(CanvasExtension.GetCanvas().transform, false);
            rt.SetAsLastSibling();
            rt.sizeDelta = new Vector2(width * cellSize, height * cellSize);
        }

        void Update()
        {
            // Camera.main as in UIButton.IsMouseOver, for the game's screen-space camera canvas.
            Vector2 localPos;
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)transform.parent, Input.mousePosition, UnityEngine.Camera.main, out localPos))
                transform.localPosition = localPos;
        }
    }
}
