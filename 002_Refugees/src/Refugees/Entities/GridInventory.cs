/*
 * Keeps items on a width-by-height grid of cells. Each item is stored in the cell at its anchor
 * and covers item.width by item.height cells toward increasing x and y. Checking whether a
 * position is free means scanning every occupied cell and testing the area its item covers, so
 * lookups, taking by location and fit checks each cost a full pass over the grid. Placement runs
 * CanFitItem before GridCell.SetItem. Some checks, such as CanFitItemAt and ReplaceItem, really
 * place or take items and then undo that. The cells array is meant to match width and height;
 * Resize and OnDeserialize set them together.
 */
using Refugees.Common.Types;
using Refugees.EditorAttributes;
using Refugees.Game.Entities;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Refugees.Entities
{
    using FastSerialization;

    public sealed class GridInventory : IFSSerializable
    {
        #region Fileds
        /// <summary>
        /// Column count. Most loops use this rather than the array length, so it has to match
        /// cells.GetLength(0).
        /// </summary>
        [EditInEditor]
        public int width { get; set; }

        [EditInEditor]
        public int height { get; set; }

        /// <summary>
        /// Indexed [x, y]. Each slot is expected to hold a GridCell whose location equals its
        /// index, because the scans read cell.location to work out which cells an item covers.
        /// </summary>
        public GridCell[,] cells { get; set; }
        #endregion

        #region Constructors
        public GridInventory()
        {
            // A 0x0 grid with width and height left at 0, so every loop does nothing until Resize
            // or OnDeserialize sets real sizes.
            cells = new GridCell[0, 0];
        }
        public GridInventory(int width, int height, params Item[] items)
        {
            this.width = width;
            this.height = height;

            // Every slot gets a cell up front so the rest of the class can use cells[x, y] without
            // null checks.
            cells = new GridCell[width, height];
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    var cell = new GridCell();
                    cell.location = new IntVector2(x, y);
                    cells[x, y] = cell;
                }
            }
            // AddItems ignores each result, so an item that finds no room is dropped without
            // notice.
            AddItems(items);
        }
        public GridInventory(GridInventory other)
            : this(other.width, other.height)
        {
            // Items are passed through EntityManager.Instantiate and then placed again by
            // first-fit AddItem, so their positions in the new grid can differ from those in
            // other.
            var items = other.GetAllItems();
            var instanced = new Item[items.Length];
            for (int i = 0; i < instanced.Length; i++)
                instanced[i] = EntityManager.Instantiate<Item>(items[i]);
            AddItems(instanced);
        }
        #endregion

        #region Item Management
        public bool AddItemAt(Item item, IntVector2 location)
        {
            // Only the anchor is bounds-checked here; CanFitItem checks every cell the item would
            // cover.
            if (location.x < 0 || location.y < 0 || location.x >= width || location.y >= height)
                return false;

            var cell = cells[location.x, location.y];
            // SetItem's own check is a second guard that refuses when the anchor cell already
            // holds an item.
            if (CanFitItem(item, location))
                if (cell.SetItem(item))
                    return true;
            return false;
        }
        public bool AddItem(Item item)
        {
            // First fit in x-major order. On a 3x2 grid the tries are (0,0), (0,1), (1,0), (1,1),
            // (2,0), (2,1).
            for (int x = 0; x < width; x++)
                for (int y = 0; y < height; y++)
                    if (AddItemAt(item, new IntVector2(x, y)))
                        return true;
            return false;
        }
        public bool AddItemAtApprox(Item item, IntVector2 location, out IntVector2 finalLoc)
        {
            // A 1x1 item gets a single exact try, and finalLoc is the requested location whether
            // or not that try succeeds.
            if (item.width < 2 && item.height < 2)
            {
                finalLoc = location;
                return this.AddItemAt(item, location);
            }

            finalLoc = location;
            if (this.AddItemAt(item, finalLoc))
                return true;

            // Shifts along y only, from -height to height-1. For a 2-tall item requested at y=5
            // the tries are y=3, 4, 5, 6. On failure finalLoc is left at the last shift tried, not
            // at the request.
            for (int i = -item.height; i < item.height; i++)
            {
                finalLoc = location;
                finalLoc.y += i;

                if (this.AddItemAt(item, finalLoc))
                    return true;
            }
            return false;
        }
        public void AddItems(IEnumerable<Item> items)
        {
            foreach (var item in items)
                this.AddItem(item);
        }

        /// <summary>
        /// The location can be any covered cell, not only the anchor. The first occupied cell whose
        /// item area contains it gives up its item. A location outside the grid matches nothing and
        /// returns null.
        /// </summary>
        public Item TakeItem(IntVector2 location)
        {
            foreach (var cell in cells)
            {
                if (!cell.IsEmpty())
                {
                    var item = cell.GetItem();
                    for (var x = 0; x < item.width; x++)
                    {
                        for (var y = 0; y < item.height; y++)
                        {
                            // A 2x1 item anchored at (1,4) covers (1,4) and (2,4), so taking at
                            // (2,4) removes it.
                            var index = cell.location + new IntVector2(x, y);
                            if (location == index)
                                return cell.TakeItem();
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Items not found are skipped, so the returned list can be shorter than the input.
        /// </summary>
        public List<Item> TakeItems(IEnumerable<Item> items)
        {
            var list = new List<Item>();
            foreach (var item in items)
            {
                var removed = this.TakeItem(item);
                if (removed != null)
                    list.Add(removed);
            }
            return list;
        }
        /// <summary>
        /// Empties every cell. The returned items keep their old inventoryLocation, because
        /// GridCell.TakeItem does not touch it.
        /// </summary>
        public Item[] TakeAllItems()
        {
            List<Item> taken = new List<Item>();

            foreach (var cell in cells)
            {
                if (!cell.IsEmpty())
                    taken.Add(cell.TakeItem());
            }
            return taken.ToArray();
        }

        /// <summary>
        /// Uses the same coverage lookup as TakeItem(IntVector2) but leaves the item in place.
        /// </summary>
        public Item GetItem(IntVector2 location)
        {
            foreach (var cell in cells)
            {
                if (!cell.IsEmpty())
                {
                    var item = cell.GetItem();
                    for (var x = 0; x < item.width; x++)
                    {
                        for (var y = 0; y < item.height; y++)
                        {
                            var index = cell.location + new IntVector2(x, y);
                            if (location == index)
                                return item;
                        }
                    }
                }
            }
            return null;
        }
        public int ItemsOfDataID_Count(string id)
        {
            int count = 0;
            var items = this.GetAllItems();
            foreach (var item in items)
            {
                if (item.dataID == id)
                    count++;
            }
            return count;
        }

        /// <summary>
        /// Returns true if any anchor position, tried in x-major order, passes the positional
        /// check; a null item gives false.
        /// </summary>
        public bool CanFitItem(Item item)
        {
            if (item == null)
                return false;

            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    if (CanFitItem(item, new IntVector2(x, y)))
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Checks each of the width*height cells the item would cover, and any cell outside the
        /// grid fails at once. IsCellEmpty gets a conflicting item through GridCell.GetItem, which
        /// sets that item's inventoryLocation to the occupied cell holding it. So otherLoc is
        /// always an in-bounds, non-empty anchor, and any covered cell already in use makes the fit
        /// fail.
        /// </summary>
        public bool CanFitItem(Item item, IntVector2 location)
        {
            if (item == null)
                return false;

            for (int x = 0; x < item.width; x++)
            {
                for (int y = 0; y < item.height; y++)
                {
                    var loc = location + new IntVector2(x, y);
                    if (loc.x < 0 || loc.x >= width || loc.y < 0 || loc.y >= height)
                        return false;

                    Item other;
                    if (!IsCellEmpty(loc, out other))
                    { // konflikt miejsca z itemem który już istnieje w inventory, sprawdz czy też może tutaj pasować
                        var otherLoc = other.inventoryLocation;
                        if (otherLoc.x < 0 || otherLoc.y < 0 || otherLoc.x >= width || otherLoc.y >= height)
                            return false;
                        if (!cells[otherLoc.x, otherLoc.y].IsEmpty()) // oryginalna lokalizacja itemu jest zajęta
                            return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Each item is tested alone against the current grid, not together with the others; null
        /// or empty input returns false.
        /// </summary>
        public bool CanFitItems(Item[] items)
        {
            if (items == null || items.Length == 0)
                return false;

            for (int i = 0; i < items.Length; i++)
                if (!CanFitItem(items[i]))
                    return false;
            return true;
        }
        /// <summary>
        /// Tests by doing. The item is really added at location and, on success, taken back out of
        /// the cell it was placed in. Its inventoryLocation is then restored, because SetItem
        /// overwrote it. The grid is changed and put back within this call.
        /// </summary>
        public bool CanFitItemAt(Item item, IntVector2 location)
        {
            if (item == null)
                return false;

            var cacheItemLocatio = item.inventoryLocation;
            bool result = this.AddItemAt(item, location);
            if (result)
                this.TakeItem(item, item.inventoryLocation); // usuń z inventory

            item.inventoryLocation = cacheItemLocatio;
            return result;
        }
        /// <summary>
        /// Same search order as AddItemAtApprox, but the item is not kept. location changes only
        /// when a shifted position fits; on failure it keeps the caller's value.
        /// </summary>
        public bool CanFitItemApprox(Item item, ref IntVector2 location)
        {
            if (item == null)
                return false;

            if (item.width < 2 && item.height < 2)
                return this.CanFitItemAt(item, location);

            if (this.CanFitItemAt(item, location))
                return true;

            for (int i = -item.height; i < item.height; i++)
            {
                var loc = location + new IntVector2(0, i);
                if (this.CanFitItemAt(item, loc))
                {
                    location = loc;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A cell is empty only when no item's covered area includes location, not merely when
        /// cells[location] has no anchor.
        /// </summary>
        public bool IsCellEmpty(IntVector2 location)
        { // sprawdzenie czy nie ma kolizji z items w inventory pod daną lokalizacją 
            foreach (var cell in cells)
            {
                if (!cell.IsEmpty())
                {
                    var item = cell.GetItem();
                    for (var x = 0; x < item.width; x++)
                    {
                        for (var y = 0; y < item.height; y++)
                        {
                            var index = cell.location + new IntVector2(x, y);
                            if (index == location)
                                return false;
                        }
                    }
                }
            }
            return true;
        }
        public bool IsCellEmpty(IntVector2 location, out Item conflict)
        { // sprawdzenie czy nie ma kolizji z items w inventory pod daną lokalizacją 
            conflict = null;

            foreach (var cell in cells)
            {
                if (!cell.IsEmpty())
                {
                    var item = cell.GetItem();
                    for (var x = 0; x < item.width; x++)
                    {
                        for (var y = 0; y < item.height; y++)
                        {
                            var index = cell.location + new IntVector2(x, y);
                            if (index == location)
                            {
                                conflict = item;
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Tests properties.HasProperty on each item returned by GetAllItems.
        /// </summary>
        public List<Item> GetItemsWithAttribute(string name)
        {
            var result = new List<Item>();

            var items = GetAllItems();
            for (int i = 0; i < items.Length; i++)
            {
                if (items[i].properties.HasProperty(name))
                    result.Add(items[i]);
            }
            return result;
        }

        /// <summary>
        /// The array is sized by GetItemsAmount and filled in x-major order, so its length equals
        /// the number of occupied anchor cells.
        /// </summary>
        public Item[] GetAllItems()
        {
            var all = new Item[GetItemsAmount()];
            int i = 0;
            for (int x = 0; x < width; x++)
                for (int y = 0; y < height; y++)
                    if (!cells[x, y].IsEmpty())
                        all[i++] = cells[x, y].GetItem();

            return all;
        }
        /// <summary>
        /// Takes at most one item: the first in x-major order whose data ID equals itemId.
        /// </summary>
        public Item TakeItem(string itemId, int amount = 1)
        {
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    if (cells[x, y].IsEmpty())
                        continue;
                    if (cells[x, y].GetItemsID() == itemId)
                        return cells[x, y].TakeItem();
                }
            }
            return null;
        }
        /// <summary>
        /// Matches by data ID and instance ID through GridCell.ContainsItem. The Item argument
        /// converts implicitly to EntityPtr&lt;Item&gt;.
        /// </summary>
        public Item TakeItem(Item item)
        {
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    if (cells[x, y].ContainsItem(item))
                        return cells[x, y].TakeItem();
                }
            }
            return null;
        }
        /// <summary>
        /// Looks only at the anchor cell at location, so location must lie inside the grid. An item
        /// that merely covers location is not found here.
        /// </summary>
        public bool TakeItem(Item item, IntVector2 location)
        {
            if (cells[location.x, location.y].ContainsItem(item))
            {
                cells[location.x, location.y].TakeItem();
                return true;
            }
            return false;
        }

        public bool ContainsItem(Item item)
        {
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    if (!cells[x, y].IsEmpty() && cells[x, y].ContainsItem(item))
                        return true;
                }
            }
            return false;
        }
        public bool ContainsItem(string itemId)
        {
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    if (!cells[x, y].IsEmpty() && cells[x, y].GetItemsID() == itemId)
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Counts anchors, so a 2x2 item counts once. Uses the array's own lengths rather than
        /// width and height.
        /// </summary>
        public int GetItemsAmount()
        {
            int count = 0;
            for (int x = 0; x < cells.GetLength(0); x++)
                for (int y = 0; y < cells.GetLength(1); y++)
                    if (!cells[x, y].IsEmpty())
                        count++;

            return count;
        }
        /// <summary>
        /// Counts covered cells instead, so a 2x2 item adds 4. Each of the width*height cells runs
        /// a full grid scan.
        /// </summary>
        public int GetFilledCellsAmount()
        {
            int count = 0;

            for (int x = 0; x < this.width; x++)
            {
                for (int y = 0; y < this.height; y++)
                {
                    if (!this.IsCellEmpty(new IntVector2(x, y)))
                        count++;
                }
            }
            return count;
        }
        /// <summary>
        /// Finds the item covering index and remembers its anchor, takes it out, then tries to
        /// anchor the new item at index. If that fails, the old item goes back to its own anchor,
        /// not to index. For example, a 2x2 item anchored at (0,0) and replaced through (1,1)
        /// returns to (0,0). If nothing covered index, anchor is index itself.
        /// </summary>
        public void ReplaceItem(Item item, IntVector2 index) // zamienia dany items in cell na specyficznym indexie
        {
            var covering = this.GetItem(index);
            IntVector2 anchor = covering != null ? covering.inventoryLocation : index;
            var existing = this.TakeItem(index);
            if (!this.CanFitItem(item, index) || !this.AddItemAt(item, index))
                this.AddItemAt(existing, anchor); // stary item (backup)
        }
        #endregion

        #region Utility
        /// <summary>
        /// Keeps the old cells where the old and new sizes overlap and creates fresh cells
        /// elsewhere. Cells beyond the new size are dropped, together with any items anchored in
        /// them.
        /// </summary>
        public void Resize(int width, int height)
        {
            var old = cells;
            cells = new GridCell[width, height];
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    if (x >= old.GetLength(0) || y >= old.GetLength(1))
                    {
                        cells[x, y] = new GridCell();
                        cells[x, y].location = new IntVector2(x, y);
                    }
                    else cells[x, y] = old[x, y];
                }
            }
            this.width = width;
            this.height = height;
        }
        public bool IsInBounds(IntVector2 index)
        {
            return index.x >= 0 && index.x < this.width && index.y >= 0 && index.y < this.height;
        }
        public List<Item> GetAllItemsOfType(Tag type)
        {
            var list = new List<Item>();
            for (int x = 0; x < width; x++)
                for (int y = 0; y < height; y++)
                    if (!cells[x, y].IsEmpty() && cells[x, y].GetItem().itemType == type)
                        list.Add(cells[x, y].GetItem());
            return list;
        }

        /// <summary>
        /// Empties every cell but keeps the cells and the grid size; the removed items are not
        /// returned.
        /// </summary>
        public void Clear()
        {
            for (int x = 0; x < width; x++)
                for (int y = 0; y < height; y++)
                    cells[x, y].Clear();
        }

        /// <summary>
        /// Replaces each cell of a same-size grid with GridCell.Copy of the matching cell, so every
        /// anchor keeps its position. Unlike the copy constructor, nothing is re-placed by first
        /// fit.
        /// </summary>
        public GridInventory Copy()
        {
            GridInventory copy = new GridInventory(width, height);
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                    copy.cells[x, y] = cells[x, y].Copy();
            }
            return copy;
        }
        #endregion

        #region Serialization
        public void OnSerialize(SMAP map)
        {
            map.name = FS_Utility.GetFastSerializationTypeName(this.GetType());
            map.Ints["width"] = width;
            map.Ints["height"] = height;

            // Only occupied cells are written; the empty ones are rebuilt on load from width and
            // height.
            var listCell = new List<GridCell>();
            foreach (var cell in cells)
            {
                if (!cell.IsEmpty())
                    listCell.Add(cell);
            }
            map.Objects["cells"] = new FS_SerializationList<GridCell>(listCell).ToMap();
        }
        public void OnDeserialize(SMAP map)
        {
            this.width = map.Ints["width"];
            this.height = map.Ints["height"];

            var cachedList = map.GetObjAs<FS_SerializationList<GridCell>>("cells");
            cells = new GridCell[width, height];
            if (cachedList != null)
            {
                for (int i = 0; i < cachedList.Count; i++)
                {
                    var item = cachedList[i];
                    // A saved location outside width by height would throw
                    // IndexOutOfRangeException here.
                    cells[item.location.x, item.location.y] = item;
                }

                // Every slot still null after loading gets a fresh empty cell, so each index holds
                // a cell.
                for (int x = 0; x < width; x++)
                {
                    for (int y = 0; y < height; y++)
                    {
                        if (cells[x, y] == null)
                        {
                            var cell = new GridCell();
                            cell.location = new IntVector2(x, y);
                            cells[x, y] = cell;
                        }
                    }
                }
            }
            else
            {
                // With no saved cell list, the grid is made entirely of empty cells.
                for (int x = 0; x < width; x++)
                {
                    for (int y = 0; y < height; y++)
                    {
                        var cell = new GridCell();
                        cell.location = new IntVector2(x, y);
                        cells[x, y] = cell;
                    }
                }
            }
        }
        #endregion
    }
}
