/*
 * Builds and drives a clickable view of a GridInventory: one button per inventory cell, laid out
 * by anchors inside gridRT, each with a child image for the item icon. Each CellButton routes its
 * pointer events back to the grid, which tracks the hovered cell and one selected cell, paints
 * hover highlights and hands the event to an optional IItemsGridController that decides what
 * moves. Item changes go through AddItem and TakeItem, which play the slot sound and raise
 * onChanged, and UpdateCells redraws afterwards. GenerateGrid has to run before any method that
 * reads itemButtons.
 */
using UnityEngine;
using System.Collections.Generic;
using Refugees.Common.Types;
using System;
using Refugees.Entities;
using Refugees.Game.Entities;
using Refugees.Sound;
using UnityEngine.UI;
using Refugees.Game;

public class UIItemsGrid : MonoBehaviour
{
    #region Events
    public delegate void UI_ITEMS_GRID_EVENT(UIItemsGrid grid);
    /// <summary>
    /// Raised after each successful AddItem or TakeItem, with this grid as argument.
    /// </summary>
    public UI_ITEMS_GRID_EVENT onChanged;
    #endregion
    #region Public Properties
    /// <summary>
    /// A fraction of the whole grid rect, added to each cell's lower anchors and subtracted from
    /// its upper ones.
    /// </summary>
    public float cellsSpacing = 0.05f;
    public GridInventory inventory = null;
    /// <summary>
    /// Maps every location from (0, 0) to (width-1, height-1) to its button; filled by
    /// GenerateGrid.
    /// </summary>
    protected Dictionary<IntVector2, CellButton> itemButtons;
    public RectTransform gridRT;
    /// <summary>
    /// Footprint in cells painted on hover, refreshed from the controller on each enter.
    /// </summary>
    [NonSerialized]
    IntVector2 highlighSize = IntVector2.one;

    public Sprite itemSprite;
    public Color itemColor;
    public Sprite highlightSprite;
    public IItemsGridController controller = null;
    /// <summary>
    /// selectedCell is the one cell marked selected; currentCell is the cell under the pointer, or
    /// null.
    /// </summary>
    CellButton selectedCell = null;
    CellButton currentCell = null;
    /// <summary>
    /// Cells painted by the last OnEnter; only the first highlighedCellsSize entries are valid.
    /// </summary>
    CellButton[] highlightedCells = null;
    uint highlighedCellsSize = 0;
    #endregion
    #region private Members
    bool didGenerate = false;
    /// <summary>
    /// Set when a drag starts on one of this grid's cells, so the next pointer-up forwards
    /// ProcessDragEnd once.
    /// </summary>
    bool draggin = false;
    #endregion

    #region Class CellButton
    /// <summary>
    /// One grid cell: its location, icon image and the UIButton whose pointer events go back to the
    /// owning grid; state marks selection so highlight code leaves selected cells alone.
    /// </summary>
    public class CellButton
    {
        public enum CellButtonState
        {
            none,
            selected,
            highlighted
        }
        public UIItemsGrid grid;
        public IntVector2 location;
        public Image icon;
        public UIButton button;
        public CellButtonState state;
        public CellButton(UIItemsGrid grid, IntVector2 location, Image itemImg, UIButton button)
        {
            this.grid = grid;
            this.location = location;
            icon = itemImg;
            this.button = button;
            this.button.onPointerClick += (UIButton btn) =>
            {
                grid.OnClick(this);
            };
            this.button.onPointerEnter += (UIButton btn) =>
            {
                grid.OnEnter(this);
            };
            this.button.onPointerExit += (UIButton btn) =>
            {
                grid.OnExit(this);
            };
            this.button.onPointerDragStarted += (UIButton btn) =>
            {
                grid.OnDragStarted(this);
            };
            this.button.onPointerUp += (UIButton btn) =>
            {
                grid.OnDragEnded();
            };
            this.button.onPointerStay += (UIButton btn) =>
            {
                grid.OnStay(this);
            };
        }
        /// <summary>
        /// The icon is a child of the button's object, so its activeInHierarchy follows the button,
        /// which is toggled only when that differs from the request.
        /// </summary>
        public void SetActive(bool active)
        {
            if (active != icon.gameObject.activeInHierarchy)
            {
                button.gameObject.SetActive(active);
            }
        }
    }
    #endregion

    void OnDragStarted(CellButton button)
    {
        draggin = true;
        if (controller != null)
        {
            controller.ProcessDrag(this);
        }
    }

    /// <summary>
    /// Pointer-up on this grid's buttons ends a drag only if OnDragStarted ran on this grid, so
    /// plain clicks never reach ProcessDragEnd.
    /// </summary>
    void OnDragEnded()
    {
        if (!draggin)
            return;
        draggin = false;
        if (controller != null)
        {
            controller.ProcessDragEnd();
        }
    }
    void OnClick(CellButton button)
    {
        if (controller != null)
        {
            controller.ProcessClick(this);
        }
    }

    void OnEnter(CellButton button)
    {
        // The controller is told first, so ProcessEnter can record this grid as destination before
        // size and fit status are read.
        currentCell = button;
        Color highlightColor = Color.white;

        if (controller != null)
        {

            controller.ProcessEnter(this);
            highlighSize = controller.GetCurrentItemSize();
            int selectionState = controller.GetSelectionStatus(this);
            if (selectionState == 0)
            {
                highlightColor = Color.red;
            }
        }
        // A new buffer sized by highlighSize.GetLength() is made on each enter.
        highlightedCells = new CellButton[highlighSize.GetLength()];
        highlighedCellsSize = 0;
        IntVector2 loc = button.location;
        // Negative locations only highlight the entered button itself.
        if (loc.x < 0 || loc.y < 0)
        {
            if (button.state != CellButton.CellButtonState.selected)
            {
                UIElementsHilghlight.Select(button.button.transform, highlightSprite, highlightColor);
                highlightedCells[highlighedCellsSize++] = button;
            }
            return;
        }
        else
        {
            // Shifts the footprint back inside the grid. Too wide: left by half the item width,
            // e.g. width 5, item 2 wide at x 4 gives x 3. Too tall: bottom aligned with the last
            // row, e.g. height 4, item 2 tall at y 3 gives y 2. Cells still outside are skipped
            // below.
            if (loc.x + highlighSize.x > inventory.width)
            {
                loc.x -= highlighSize.x / 2;
            }
            if (loc.y + highlighSize.y > inventory.height)
            {
                loc.y += inventory.height - (loc.y + highlighSize.y);
            }
            else
               if (loc.y + highlighSize.y < 0)
            {
                loc.y += highlighSize.y / 2;
            }
        }
        for (int x = 0; x < highlighSize.x; x++)
        {
            for (int y = 0; y < highlighSize.y; y++)
            {
                // Cells outside the inventory are skipped; selected cells keep their look and are
                // not recorded. Both branches advance loc.y, so each column walks highlighSize.y
                // rows before loc.y resets and x moves on.
                if (loc.x >= 0 && loc.y >= 0 && loc.x < inventory.width && loc.y < inventory.height)
                {
                    CellButton btn = itemButtons[loc];
                    if (btn.state == CellButton.CellButtonState.selected)
                    {
                        loc.y++;
                        continue;
                    }
                    UIElementsHilghlight.Select(btn.button.transform, highlightSprite, highlightColor);
                    highlightedCells[highlighedCellsSize++] = btn;
                }
                loc.y++;
            }
            loc.y -= highlighSize.y;
            loc.x++;
        }
    }

    void OnExit(CellButton button)
    {
        if (highlightedCells != null)
        {
            for (uint x = 0; x < highlighedCellsSize; x++)
            {
                CellButton btn = highlightedCells[x];
                // Selected cells keep their selection highlight.
                if (btn.state == CellButton.CellButtonState.selected)
                    continue;
                UIElementsHilghlight.Deselect(btn.button.transform);
            }
            highlighedCellsSize = 0;
            highlightedCells = null;
        }
        // Cleared only if still this button, so an enter on the next cell that already replaced it
        // is kept.
        if (currentCell == button)
        {
            currentCell = null;
        }
    }

    void OnStay(CellButton button)
    {
        if (controller != null)
        {
            controller.ProcessStay(this);
        }
    }

    public virtual void GenerateGrid()
    {
        // A fresh dictionary replaces the old one, and didGenerate becomes true even with no
        // inventory, leaving an empty grid.
        itemButtons = new Dictionary<IntVector2, CellButton>();
        didGenerate = true;
        if (inventory == null)
            return;
        for (int w = 0; w < inventory.width; w++)
        {
            for (int h = 0; h < inventory.height; h++)
            {
                IntVector2 shift = new IntVector2(w, h);
                CellButton button = MakeButton(shift);
                itemButtons.Add(shift, button);
            }
        }
    }

    CellButton MakeButton(IntVector2 location)
    {
        GameObject go = new GameObject(string.Format("item_{0}x{1}", location.x, location.y));
        RectTransform rt = go.AddComponent<RectTransform>();

        // Background image with itemSprite and itemColor, driven by a UIButton that plays the slot
        // sound.
        Image img = go.AddComponent<Image>();
        img.sprite = itemSprite;
        img.color = itemColor;

        UIButton button = go.AddComponent<UIButton>();
        button.targetGraphic = img;
        button.targetSound = GAME_SOUND.SLOT;

        rt.SetParent(gridRT, false);

        int width = inventory.width;
        int height = inventory.height;

        // Anchors split gridRT into width by height equal parts with row 0 at the top, inset by
        // cellsSpacing; zero sizeDelta makes the rect match them. E.g. height 4, row 0: y anchors
        // 0.8 to 0.95.
        float wscale = 1.0f / width;
        float hscale = 1.0f / height;
        rt.pivot = new Vector2(0.0f, 1.0f);
        rt.anchorMin = new Vector2(location.x * wscale + cellsSpacing, (height - 1 - location.y) * hscale + cellsSpacing);
        rt.anchorMax = new Vector2((location.x + 1) * wscale - cellsSpacing, ((height - 1 - location.y) + 1) * hscale - cellsSpacing);
        rt.sizeDelta = Vector2.zero;
        {
            // Fills the cell and stays disabled until OnUpdateCell gives it an item sprite;
            // preserveAspect keeps the sprite's proportions.
            GameObject itGo = new GameObject("item");
            RectTransform itRt = itGo.AddComponent<RectTransform>();
            itRt.SetParent(rt, false);

            itRt.pivot = new Vector2(0.0f, 1.0f);
            itRt.anchorMin = new Vector2(0, 0);
            itRt.anchorMax = new Vector2(1, 1);
            itRt.sizeDelta = Vector2.zero;

            Image itImg = itGo.AddComponent<Image>();
            itImg.enabled = false;
            itImg.preserveAspect = true;
            return new CellButton(this, location, itImg, button);
        }
    }

    public virtual void UpdateCells()
    {
        foreach (var button in itemButtons)
        {
            OnUpdateCell(button.Value);
        }
    }

    protected virtual void OnUpdateCell(CellButton button)
    {
        int width = inventory.width;
        int height = inventory.height;
        // Sizes are clamped to 1 so the scales below never divide by zero.
        if (width < 1)
            width = 1;
        if (height < 1)
            height = 1;
        float wscale = 1.0f / width;
        float hscale = 1.0f / height;
        IntVector2 loc = button.location;
        Item item = inventory.GetItem(loc);
        if (item != null)
        {
            // Non-origin cells of an item taller than one row are hidden; the origin button is
            // stretched down over item.height rows instead. E.g. height 4, item 2 tall at row 0:
            // anchorMin.y = (4-2-0)/4+0.05 = 0.55, covering rows 0 and 1. Width is not stretched.
            if (item.height > 1 && loc != item.inventoryLocation)
            {
                if (button.state != CellButton.CellButtonState.selected)
                {
                    UIElementsHilghlight.Deselect(button.button.transform);
                }
                button.SetActive(false);
                return;
            }
            else
            {
                button.button.transform.anchorMin = new Vector2(loc.x * wscale + cellsSpacing, (height - item.height - loc.y) * hscale + cellsSpacing);
                button.button.transform.anchorMax = new Vector2((loc.x + 1) * wscale - cellsSpacing, ((height - 1 - loc.y) + 1) * hscale - cellsSpacing);
                button.icon.sprite = item.GetSprite();
                button.icon.enabled = true;
                if (button.button.text != null)
                {
                    button.button.text.localizationID = item.name;
                }
                button.SetActive(true);

            }
        }
        else
        {
            // An empty cell returns to one row, loses its icon and text and is shown.
            button.button.transform.anchorMin = new Vector2(loc.x * wscale + cellsSpacing, (height - 1 - loc.y) * hscale + cellsSpacing);
            button.button.transform.anchorMax = new Vector2((loc.x + 1) * wscale - cellsSpacing, ((height - 1 - loc.y) + 1) * hscale - cellsSpacing);
            if (button.button.text != null)
            {
                button.button.text.localizationID = new LText();
            }
            button.icon.enabled = false;
            button.SetActive(true);
        }
    }

    /// <summary>
    /// Overridable hook doing the placement; AddItem plays sound and raises onChanged only when it
    /// returns true.
    /// </summary>
    protected virtual bool OnAddItem(Item item, IntVector2 location)
    {
        return inventory.AddItemAt(item, location);
    }

    public bool AddItem(Item item, IntVector2 location)
    {
        if (OnAddItem(item, location))
        {
            SoundController.PlaySound(SOUNDS.sounds[(int)GAME_SOUND.SLOT], 1.0f, false);
            if (onChanged != null)
            {
                onChanged(this);
            }
            return true;
        }
        return false;
    }
    /// <summary>
    /// Null items never fit. CanFitItemApprox may rewrite location to the position it found, which
    /// callers then pass to AddItem.
    /// </summary>
    public virtual bool GetFitLocation(Item item, ref IntVector2 location)
    {
        if(item == null)
        {
            return false;
        }
        return inventory.CanFitItemApprox(item, ref location);
    }
    /// <summary>
    /// Overridable hook; a grid without an inventory yields null.
    /// </summary>
    protected virtual Item DoTakeItem(IntVector2 location)
    {
        if (inventory == null)
        {
            return null;
        }
        return inventory.TakeItem(location);
    }

    public Item TakeItem(IntVector2 location)
    {
        Item ret = DoTakeItem(location);
        if (ret != null)
        {
            SoundController.PlaySound(SOUNDS.sounds[(int)GAME_SOUND.SLOT], 1.0f, false);
            if (onChanged != null)
            {
                onChanged(this);
            }
            return ret;
        }
        return null;
    }

    public virtual Item GetItem(IntVector2 location)
    {
        return inventory.GetItem(location);
    }
    public void SelectCell(IntVector2 location)
    {
        // Only one cell is tracked; selecting another replaces selectedCell without releasing the
        // first. location has to be a key from GenerateGrid, or the indexer throws
        // KeyNotFoundException.
        CellButton cell = itemButtons[location];
        selectedCell = cell;
        selectedCell.icon.color = Color.grey;
        selectedCell.state = CellButton.CellButtonState.selected;
        UIElementsHilghlight.Select(selectedCell.button.transform, highlightSprite, Color.white);
    }

    public void ReleaseCell(IntVector2 location)
    {
        // Clears selectedCell whichever location is released.
        CellButton cell = itemButtons[location];
        UIElementsHilghlight.Deselect(cell.button.transform);
        cell.icon.color = Color.white;
        cell.state = CellButton.CellButtonState.none;
        selectedCell = null;
    }

    public void SelectCurrentCell()
    {
        // No-op when the pointer is over no cell.
        if(currentCell == null)
        {
            return;
        }
        SelectCell(currentCell.location);
    }

    public void ReleaseCurrentCell()
    {
        if (selectedCell == null)
        {
            return;
        }
        ReleaseCell(selectedCell.location);
    }

    public void ReleaseAllCells()
    {
        // Releases every cell, removing any leftover selection highlight; on a non-empty grid this
        // leaves selectedCell null.
        foreach (var cell in itemButtons)
        {
            ReleaseCell(cell.Key);
        }
    }

    public CellButton GetSelectedCell()
    {
        return selectedCell;
    }

    public CellButton GetCurrentCell()
    {
        return currentCell;
    }

    /// <summary>
    /// True when no cell is under the pointer; it says nothing about whether that cell holds an
    /// item.
    /// </summary>
    public bool IsCurrentCellEmpty()
    {
        return currentCell == null;
    }
    public bool DidGenerate()
    {
        return didGenerate;
    }
}
