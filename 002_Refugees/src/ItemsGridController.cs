/*
 * Moves items between UIItemsGrid instances by two clicks or by a drag, and shows hints for items,
 * reacting to the pointer events each grid forwards. Shared fields carry one move across calls:
 * enterGrid and enterButton mark the source cell, exitGrid and exitButton the destination, and
 * _clicked or dragging tells which mode is running. The first click or ProcessDrag fills the
 * source, ProcessEnter records the grid the pointer moves over as destination, and the second
 * click or ProcessDragEnd takes the item out, puts it at the destination or back at its origin,
 * and clears the fields. currentItemSize is what grids read to size their hover highlight.
 */
using Refugees;
using Refugees.Common.Types;
using Refugees.Entities;
using Refugees.Game.Entities;
using System.Collections.Generic;
using UnityEngine;

public class ItemsGridController : IItemsGridController
{
    /// <summary>
    /// Stays 0 until a first click picks up an item, then 1 until the second click resets it to 0.
    /// </summary>
    int _clicked;
    protected UIItemsGrid enterGrid;
    protected UIItemsGrid exitGrid;
    protected UIItemsGrid.CellButton enterButton;
    protected UIItemsGrid.CellButton exitButton;
    /// <summary>
    /// Created by the first drag that finds an item, then reused; shown while dragging and hidden
    /// when the drag ends.
    /// </summary>
    public UIDragItem dragItem = null;
    IntVector2 currentItemSize = IntVector2.one;
    bool dragging = false;
    /// <summary>
    /// While this holds a menu, ProcessStay shows no new hover hint; it is set by a right click or
    /// by ProcessStay.
    /// </summary>
    ContextMenu _currentContextMenu;
    /// <summary>
    /// Right-click menu: the item name and a remove entry. The location is copied now, so the
    /// remove action takes from the cell the item held when the menu opened; it clears every
    /// selection in the grid before taking, then redraws. An empty list shows no menu.
    /// </summary>
    protected virtual List<ContextMenuItem> GetItemUses(UIItemsGrid grid, Item item)
    {
        List<ContextMenuItem> ret = new List<ContextMenuItem>();
        IntVector2 itemLoc = item.inventoryLocation;
        ret.Add(new ContextMenuItem(item.name));
        ret.Add(new ContextMenuItem(new LText("remove_item"), () =>
        {
            grid.ReleaseAllCells();
            grid.TakeItem(itemLoc);
            grid.UpdateCells();
        }));
        return ret;
    }

    /// <summary>
    /// Hover hint entries: the name, plus itemInfo only when it is non-empty.
    /// </summary>
    protected virtual List<ContextMenuItem> GetItemContextInfo(UIItemsGrid grid, Item item)
    {
        List<ContextMenuItem> ret = new List<ContextMenuItem>();
        ret.Add(new ContextMenuItem(item.name));
        if(!string.IsNullOrEmpty(item.itemInfo))
            ret.Add(new ContextMenuItem(item.itemInfo));
        return ret;
    }
    #region Implementation of IItemsGridController

    public virtual void ProcessClick(UIItemsGrid grid)
    {
        // A right-button release opens the use menu; Reset runs first, so it also cancels any
        // pending click- or drag-move.
        if (InputManager.IsMouseButtonUp(1))
        {
            Item item = grid.GetItem(grid.GetCurrentCell().location);
            Reset();
            if (item == null)
            {
                return;
            }
            List<ContextMenuItem> items = GetItemUses(grid, item);
            if (items.Count > 0)
            {
                UIItemsGrid.CellButton CellButton = grid.GetCurrentCell();
                _currentContextMenu = ContextHintHelper.Instance.ShowHint(CellButton.button.gameObject, GetContextMenuPosition(CellButton), items.ToArray());
            }
            return;
        }
        else
        if (_clicked == 0)
        {
            // First click: only a cell holding an item starts a move. That cell becomes the source
            // and is marked selected, and the highlight grows to the item's width by height. An
            // empty cell keeps the highlight at one cell and leaves _clicked at 0.
            UIItemsGrid.CellButton currentCell = grid.GetCurrentCell();
            if (currentCell != null)
            {
                Item item = grid.GetItem(currentCell.location);
                if (item != null)
                {
                    enterGrid = grid;
                    enterButton = currentCell;
                    grid.SelectCurrentCell();
                    SetGridsHighlightSize(new IntVector2(item.width, item.height));
                    _clicked++;
                }
                else
                {
                    SetGridsHighlightSize(IntVector2.one);
                }
            }
        }
        else
        {
            // Second click, on any grid: the source selection is released and the clicked cell
            // becomes the destination.
            enterGrid.ReleaseCurrentCell();
            exitGrid = grid;
            exitButton = grid.GetCurrentCell();
            grid.SelectCurrentCell();
            if (enterButton != null)
            {
                // The item is lifted out before GetFitLocation, so when both grids are the same
                // the cells it held are free during the check. GetFitLocation may move exitLoc; if
                // nothing fits, the item goes back to its source location.
                Item item = enterGrid.TakeItem(enterButton.location);
                if (item != null)
                {
                    ValuesStorage.Main.SetString("CURRENT_ITEM", item.InstanceID);
                    IntVector2 exitLoc = exitButton.location;
                    if (exitGrid.GetFitLocation(item, ref exitLoc))
                    {
                        exitGrid.AddItem(item, exitLoc);
                        enterGrid.UpdateCells();
                        exitGrid.UpdateCells();
                    }
                    else
                    {
                        enterGrid.AddItem(item, enterButton.location);
                        enterGrid.UpdateCells();
                        exitGrid.UpdateCells();
                    }
                }
            }
            // The click-move ends here in every case: selections, grids and highlight size are
            // reset and _clicked returns to 0.
            exitGrid.ReleaseCurrentCell();
            enterButton = null;
            exitButton = null;
            enterGrid = null;
            exitGrid = null;
            SetGridsHighlightSize(IntVector2.one);
            _clicked = 0;
        }
    }

    public virtual void ProcessDrag(UIItemsGrid grid)
    {
        // Starting a drag cancels a pending click-move: its source selection is released and
        // _clicked cleared.
        if (_clicked != 0)
        {
            if (enterGrid != null)
            {
                enterGrid.ReleaseCurrentCell();
                enterGrid = null;
                enterButton = null;
            }
            _clicked = 0;
        }
        // IsCurrentCellEmpty is true when no cell is under the pointer, not when the cell has no
        // item; the item check follows.
        if (grid.IsCurrentCellEmpty())
        {
            return;
        }
        Item item = grid.GetItem(grid.GetCurrentCell().location);
        
        if (item == null)
        {
            return;
        }
        // The pointed cell becomes the source and the highlight takes the item's size; exitGrid is
        // left to ProcessEnter.
        dragging = true;
        SetGridsHighlightSize(new IntVector2(item.width, item.height));
        enterGrid = grid;
        enterButton = grid.GetCurrentCell();
        grid.SelectCurrentCell();
        // A plain GameObject with a RectTransform and a UIDragItem is made once and kept in
        // dragItem.
        if (dragItem == null)
        {
            GameObject go = new GameObject("_dragginItem");
            go.AddComponent<RectTransform>();
            dragItem = go.AddComponent<UIDragItem>();
        }
        dragItem.gameObject.SetActive(true);
        dragItem.Setup(item.GetSprite(), item.width, item.height);
    }

    public virtual void ProcessDragEnd()
    {
        // Returns unless ProcessDrag has set dragging; only Reset clears that flag.
        if (!dragging)
            return;
        // Without a source button or a destination grid the drag is cancelled: the visual is
        // hidden and the source selection released.
        if (enterButton == null || exitGrid == null)
        {
            dragItem.gameObject.SetActive(false);
            enterGrid.ReleaseCurrentCell();
            enterGrid = null;
            enterButton = null;
            exitGrid = null;
            exitButton = null;
            return;
        }
        // The destination is the cell under the pointer on exitGrid at release; when it is null
        // nothing is moved.
        enterGrid.ReleaseCurrentCell();
        exitGrid.SelectCurrentCell();
        exitButton = exitGrid.GetCurrentCell();
        if (exitButton != null)
        {
            Item item = enterGrid.TakeItem(enterButton.location);
            if (item != null)
            {
                IntVector2 exitLoc = exitButton.location;
                // Three outcomes: the item fits at exitLoc as GetFitLocation adjusts it and is
                // placed; it does not fit but the target cell holds an item, so a swap is tried;
                // or it goes back to its source location.
                if (exitGrid.GetFitLocation(item, ref exitLoc))
                {
                    exitGrid.AddItem(item, exitLoc);
                    enterGrid.UpdateCells();
                    exitGrid.UpdateCells();
                }
                else if (exitGrid.GetItem(exitLoc) != null)
                {
                    // Swap: the target item is taken out and the dragged one put in its place. If
                    // that fails, both return where they were. If it succeeds but the target item
                    // cannot go into the source location, the dragged item is taken back out and
                    // both are restored, so neither item is dropped.
                    Item replaceItem = exitGrid.TakeItem(exitLoc);
                    if (!exitGrid.AddItem(item, exitLoc))
                    {
                        enterGrid.AddItem(item, enterButton.location);
                        exitGrid.AddItem(replaceItem, exitLoc);
                    }
                    else
                    if (!enterGrid.AddItem(replaceItem, enterButton.location))
                    {
                        exitGrid.TakeItem(exitLoc);
                        enterGrid.AddItem(item, enterButton.location);
                        exitGrid.AddItem(replaceItem, exitLoc);
                    }
                    enterGrid.UpdateCells();
                    exitGrid.UpdateCells();
                }
                else
                {
                    enterGrid.AddItem(item, enterButton.location);
                    enterGrid.UpdateCells();
                    exitGrid.UpdateCells();
                }
            }
        }

        // Selections, grid references, visual and highlight size are reset; the dragging flag is
        // left set.
        exitGrid.ReleaseCurrentCell();
        enterButton = null;
        exitButton = null;
        enterGrid = null;
        exitGrid = null;
        dragItem.gameObject.SetActive(false);
        SetGridsHighlightSize(IntVector2.one);
    }

    public virtual void ProcessEnter(UIItemsGrid grid)
    {
        // The first grid entered while no source is set becomes enterGrid. Once one is set, every
        // later enter, on the same grid too, records that grid as exitGrid, which is where the
        // click and drag ends look for their destination.
        if (enterGrid == null) {
            enterGrid = grid;
        }else{
            exitGrid = grid;
        }
    }

    protected void SetGridsHighlightSize(IntVector2 size)
    {
        currentItemSize = size;
    }

    /// <summary>
    /// Read by UIItemsGrid.OnEnter: one cell when idle, the item's width by height during a move.
    /// </summary>
    public virtual IntVector2 GetCurrentItemSize()
    {
        return currentItemSize;
    }

    public virtual int GetSelectionStatus(UIItemsGrid grid)
    {
        // Returns -1 with no move in progress, 1 when the source item fits at the hovered cell of
        // this grid, and 0 otherwise, which OnEnter paints red. loc is a local copy, so the
        // adjustment GetFitLocation makes is dropped.
        if (enterButton == null)
            return -1;
        IntVector2 loc = grid.GetCurrentCell().location;
        Item item = enterGrid.GetItem(enterButton.location);
        if (grid.GetFitLocation(item, ref loc))
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Releases the selection on both grids, hides the drag visual and clears _clicked, but leaves
    /// the highlight size as it is.
    /// </summary>
    public void Reset()
    {
        if (enterGrid != null)
        {
            enterGrid.ReleaseCurrentCell();
            enterGrid = null;
        }
        if (exitGrid != null)
        {
            exitGrid.ReleaseCurrentCell();
            exitGrid = null;
        }
        // Only a drag shows dragItem, so it is hidden only when dragging is set.
        if (dragging)
        {
            dragItem.gameObject.SetActive(false);
            dragging = false;
        }
        enterButton = null;
        exitButton = null;
        _clicked = 0;
    }

    protected virtual Vector2 GetContextMenuPosition(UIItemsGrid.CellButton cellButton)
    {
        // The hint anchor is the button's position shifted across its rect by the pivot: with the
        // (0, 1) pivot cells get, x moves by half the width and y by zero. The Screen terms use
        // integer division, e.g. a 1920 by 1080 screen subtracts 9 and 5.
        Vector2 pos = cellButton.button.transform.position;
        Vector2 pivot = cellButton.button.transform.pivot;
        Vector2 size = cellButton.button.transform.rect.size;
        Vector2 ret = pos;
        ret.x += size.x * (1 - pivot.x) / 2;
        ret.y += size.y * (1-pivot.y);
        ret.x -= Screen.width / 200;
        ret.y -= Screen.height / 200;
        return ret;
    }

    public virtual void ProcessStay(UIItemsGrid grid)
    {
        // Hover info appears only over a cell with an item and only while _currentContextMenu is
        // empty; the item's InstanceID is stored under CURRENT_ITEM before the hint is built.
        UIItemsGrid.CellButton cellButton = grid.GetCurrentCell();
        if (cellButton == null)
            return;
        if (_currentContextMenu != null)
            return;
        Item item = grid.GetItem(cellButton.location);
        
        if (item != null)
        {
            ValuesStorage.Main.SetString("CURRENT_ITEM", item.InstanceID);
            List<ContextMenuItem> items = GetItemContextInfo(grid, item);
            
            _currentContextMenu = ContextHintHelper.Instance.ShowHint(cellButton.button.gameObject, GetContextMenuPosition(cellButton), items.ToArray());
        }
    }
    #endregion
}
