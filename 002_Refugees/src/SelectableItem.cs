using System;
using Refugees.UI;

namespace Refugees.Game.Entities
{
    /// <summary>
    /// Item slot of an ItemSelection: a UISelectableItem that reports its slot id. The count is
    /// written into text by ItemSelection.
    /// </summary>
    public class SelectableItem : UISelectableItem
    {
        [NonSerialized]
        public int id;

        public new event Action<int> onSelected;
        public new event Action<int> onDeselected;

        public Item obj { get { return item; } set { item = value; } }

        protected override void Awake()
        {
            base.Awake();
            onSelectedEvent += s => { if (onSelected != null) onSelected(id); };
            onDeselectedEvent += s => { if (onDeselected != null) onDeselected(id); };
        }

        public void DeselectObject()
        {
            if (selected)
                OnDeselected();
        }

        /// <summary>
        /// A slot without an image (no targetGraphic) shows only its count.
        /// </summary>
        public void UpdateObject()
        {
            if (item != null && image != null)
                UpdateItem(item);
        }
    }
}
