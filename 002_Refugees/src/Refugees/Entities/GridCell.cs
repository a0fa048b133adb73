/*
 * Holds one grid-inventory slot: its own coordinates and a pointer to the item anchored there. The
 * cell knows only its anchor and not the other cells a larger item covers, so the owning grid
 * works out coverage. SetItem and GetItem write the cell's location into the item's
 * inventoryLocation, which keeps that field matched to the holding cell. Serialization always
 * stores the location, but stores the item only when the cell is occupied.
 */
using Refugees.Common.Types;
using Refugees.Game.Entities;

namespace Refugees.Entities
{
    using FastSerialization;

    public class GridCell : IFSSerializable
    {
        public IntVector2 location;
        public EntityPtr<Item> itemPtr;

        public GridCell() { }

        public string GetItemsID()
        {
            return this.itemPtr.dataID;
        }
        public bool IsEmpty()
        {
            return itemPtr.GetValue() == null;
        }
        public bool SetItem(Item item)
        {
            // An occupied cell refuses the item and returns false, leaving both the cell and the
            // item's inventoryLocation unchanged.
            if (this.itemPtr.GetValue() != null)
                return false;

            item.inventoryLocation = this.location;
            this.itemPtr = item;
            return true;
        }
        public Item TakeItem()
        {
            Item item = (Item)this.itemPtr;
            itemPtr = default(EntityPtr<Item>);
            return item;
        }
        public Item GetItem()
        {
            Item item = (Item)this.itemPtr;
            if (item != null)
                item.inventoryLocation = location;

            return item;
        }

        public bool ContainsItem(EntityPtr<Item> item)
        {
            // Identity needs both the data ID and the instance ID to match, so two items of the
            // same kind still count as different.
            return this.itemPtr.dataID == item.dataID && this.itemPtr.instanceID == item.instanceID;
        }

        public void Clear()
        {
            this.itemPtr = default(EntityPtr<Item>);
        }

        public GridCell Copy()
        {
            var copy = new GridCell();
            copy.location = this.location;
            if (itemPtr.GetValue() != null)
                copy.itemPtr = EntityManager.Instantiate<Item>((Item)this.itemPtr);
            return copy;
        }

        #region Serializer
        public void OnSerialize(SMAP map)
        {
            map.name = FS_Utility.GetFastSerializationTypeName(this.GetType());
            map["location"] = this.location;

            if (!this.IsEmpty())
                map["item"] = this.itemPtr;

        }   
        public void OnDeserialize(SMAP map)
        {
            this.location = (IntVector2)map["location"];
            // A cell saved empty has no item key, so its pointer stays at the default and the cell
            // reads as empty.
            if (map.Objects.ContainsKey("item"))
                this.itemPtr = (EntityPtr<Item>)map["item"];
        }
        #endregion
    }
}
