/*
 * A clickable item slot that flips its selected flag on each click. It reports the change through
 * a C# event that carries this slot and through a serialized UnityEvent. After the base click
 * handling runs, clicks are ignored when the button isn't interactable or the slot is marked
 * unselectable.
 */
using System;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using Refugees.Game.Entities;

namespace Refugees.UI
{

    public class UISelectableItem : UIButton
    {
        [NonSerialized]
        public Item item;
        [NonSerialized]
        public bool selected;

        public UnityEvent onSelected;
        public UnityEvent onDeselected;

        public bool showContext = true;
        public bool selectable = true;

        public event Action<UISelectableItem> onSelectedEvent;
        public event Action<UISelectableItem> onDeselectedEvent;

        public override void OnPointerClick(PointerEventData eventData)
        {
            base.OnPointerClick(eventData);

            if (!interactable || !selectable)
            {
                return;
            }

            // Each click flips the state, so clicking a slot that is already selected deselects
            // it.
            if (selected)
            {
                OnDeselected();
            }

            else
            {
                OnSelected();
            }
        }

        /// <summary>
        /// Needs a non-null item, because the item's sprite is read right away.
        /// </summary>
        public void UpdateItem(Item item)
        {
            this.item = item;
            image.sprite = item.GetSprite();
        }

        public void OnSelected()
        {
            // The flag is set before the listeners run, so handlers that read selected see the new
            // state.
            selected = true;

            if (onSelectedEvent != null)
            {
                onSelectedEvent(this);
            }

            if (onSelected != null)
            {
                onSelected.Invoke();
            }
        }

        public void OnDeselected()
        {
            selected = false;
            
            if (onDeselectedEvent != null)
            {
                onDeselectedEvent(this);
            }

            if (onDeselected != null)
            {
                onDeselected.Invoke();
            }
        }

        public override void OnPointerEnter(PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);

            if (showContext && item != null)
            {
            }
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            base.OnPointerExit(eventData);
        }
    }
}
