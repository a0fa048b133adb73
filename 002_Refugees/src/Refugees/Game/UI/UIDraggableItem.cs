using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Refugees.Game.TextBattle
{
    /// <summary>
    /// UI element the player drags with the pointer, like a pawn on the battle map. It only moves
    /// itself; where it lands is decided by the onEndDrag listeners.
    /// </summary>
    public class UIDraggableItem : Selectable, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public event Action<UIDraggableItem> onStartDrag;
        public event Action<UIDraggableItem> onEndDrag;

        public bool IsDraggin { get; private set; }
        public bool IsMouseOver { get; private set; }

        public new RectTransform transform
        {
            get { return (RectTransform)base.transform; }
        }

        public override void OnPointerEnter(PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);
            IsMouseOver = true;
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            base.OnPointerExit(eventData);
            IsMouseOver = false;
        }

        /// <summary>
        /// While dragged the image lets the pointer through, so the slots and items under it get
        /// their enter and exit events.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable())
                return;

            IsDraggin = true;
            if (image != null)
                image.raycastTarget = false;

            if (onStartDrag != null)
                onStartDrag(this);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!IsDraggin)
                return;

            Vector2 localPos;
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)transform.parent, eventData.position, eventData.pressEventCamera, out localPos))
                transform.localPosition = localPos;
        }

        /// <summary>
        /// The image takes the pointer again before the listeners run, so a listener that blocks
        /// pointer hits during a move also covers this item.
        /// </summary>
        public void OnEndDrag(PointerEventData eventData)
        {
            if (!IsDraggin)
                return;

            IsDraggin = false;
            if (image != null)
                image.raycastTarget = true;

            if (onEndDrag != null)
                onEndDrag(this);
        }
    }
}
