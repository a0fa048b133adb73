/*
 * Shows the player group's inventory window: one item grid and avatar card per pawn, plus a shared
 * group grid, all driven by one grid controller. UpdateWindow reads the player group, hides slots
 * past the pawn count, binds each visible grid to its pawn and the shared controller, builds grids
 * on first use and refreshes their cells. The nested controller adds "use" entries to the context
 * menu and handles drag drops, so an item can act on a pawn card or on another item. A menu use
 * takes two steps: StartUse selects the item and subscribes to the pawn cards, and the next pawn
 * or grid click runs the stored callback, after which StopUse clears that state. Any grid change
 * re-checks the overdraw warning.
 */
using System.Collections.Generic;
using UnityEngine;
using Refugees.Game.Entities;
using Refugees.Game;
using Refugees.UI;
using UnityEngine.UI;
using Refugees.Common.Types;
using Refugees.Sound;

public class PlayerInventories : MonoBehaviour, IWindow {

    public UIPawnCard[] avatars;
    public UIPawnItemsGrid[] pawnsInventories;
    public UIItemsGrid groupGrid;
    public UIText overdrawText;
    public UIButton hideBtn;

    [System.NonSerialized]
    public IItemsGridController controller = new PlayerInventoryGridController();

    public event System.Action onShowEvent;
    public event System.Action onHideEvent;

    //實作IWindow方法
    public void BindOnShow(System.Action action) {
        onShowEvent += action;
    }
    public void BindOnHide(System.Action action){
        onHideEvent += action;
    }

    void Start () {
	    // The controller needs the avatar cards to subscribe to their clicks and to hit-test
	    // drops; only this built-in controller type receives them.
	    if(controller != null && controller is PlayerInventoryGridController) {
	        ((PlayerInventoryGridController) controller).pawns = avatars;
	    }
        if(hideBtn != null) {
            hideBtn.onClick.AddListener(Hide);
        }

        // Every grid reports its changes here, so moving items between any two grids refreshes the
        // overdraw warning.
        foreach(var grid in pawnsInventories) {
	        grid.onChanged += OnGridChanged;
	    }

	    groupGrid.onChanged += OnGridChanged;
	}

    void OnGridChanged(UIItemsGrid grid) {
        UpdateOverdrawText();
    }

    
    public void UpdateWindow() {

        PawnsGroup group = Refugees.Game.RefugeesGame.GetPlayerGroup();
        
        // With no player group the whole window is hidden and nothing is bound.
        if(group == null) {
            gameObject.SetActive(false);
            return;
        }

        // Slots are matched to pawns by index, and avatars is indexed with the same i, so it must
        // be at least as long as pawnsInventories. With 4 slots and 2 pawns, slots 2 and 3 are
        // hidden.
        for(int i = 0; i < pawnsInventories.Length; i++) {
            if(i >= group.pawns.Count) {
                avatars[i].gameObject.SetActive(false);
	            pawnsInventories[i].gameObject.SetActive(false);
            }
            else {
                pawnsInventories[i].gameObject.SetActive(true);
                pawnsInventories[i].pawn = (Pawn)group.pawns[i];
                pawnsInventories[i].controller = controller;

                avatars[i].gameObject.SetActive(true);
                avatars[i].associatedPawn = (Pawn)group.pawns[i];
                avatars[i].UpdateCardInfo();

                // The cell layout is built only once; later calls only refresh the cell contents.
                if(!pawnsInventories[i].DidGenerate()) {
                    pawnsInventories[i].GenerateGrid();
                }

                pawnsInventories[i].UpdateCells();
            }
        }

        groupGrid.inventory = group.inventory;
        groupGrid.controller = controller;

        if(!groupGrid.DidGenerate()) {
            groupGrid.GenerateGrid();
        }
                
        groupGrid.UpdateCells();
        MessageSystem.Notify(EVENT_GROUPS.GAME_MODE_EVENT_GROUP, EVENTS.PLAYER_INVENTORY_UPDATE);

        UpdateOverdrawText();
    }

    public void UpdateOverdrawText() {
        if(overdrawText == null) {
            return;
        }

        PawnsGroup group = Refugees.Game.RefugeesGame.GetPlayerGroup();
        // The group grid's cell count is split evenly over GROUP_MAX_PAWNS, using integer
        // division, and only the shares of the pawns present count as usable. If max is 60, max /
        // GROUP_MAX_PAWNS comes to 15 and 2 pawns are present, usefulSize is 30; 31 filled cells
        // then shows "31/60".
        var max = groupGrid.inventory.width * groupGrid.inventory.height;
        var current = group.inventory.GetFilledCellsAmount();
        var usefulSize = (max / CONSTANTS.GROUP_MAX_PAWNS) * group.pawns.Count;
        if(usefulSize < current) {
            overdrawText.localizationID = new LText(false, "{0}/{1}", current, max);
            overdrawText.gameObject.SetActive(true);
        }
        else {
            overdrawText.gameObject.SetActive(false);
        }
    }

    public void Show() {

        // Show listeners run before the contents are refreshed and before the window is activated.
        if(onShowEvent != null) {
            onShowEvent();
        }

        UpdateWindow();

        gameObject.SetActive(true);
    }

    public void Hide() {
        gameObject.SetActive(false);

        if(onHideEvent != null) {
            onHideEvent();
        }
    }

    /// <summary>
    /// Grid controller that adds item-use actions: by context menu (select, then click a target) or
    /// by dragging an item onto a pawn card or another item.
    /// </summary>
    public class PlayerInventoryGridController : ItemsGridController {

        public delegate void ITEM_USE_ON_ITEM(Item item, IntVector2 other);
        public delegate void ITEM_USE_ON_PAWN(Item item, UIPawnCard pawn);


        /// <summary>
        /// Avatar cards set in Start; StartUse subscribes to their clicks, and ProcessDragEnd tests
        /// which one is under the mouse.
        /// </summary>
        public UIPawnCard[] pawns;
        private Item useItem;

        protected override List<ContextMenuItem> GetItemUses(UIItemsGrid grid, Item item)
        {
            // Base menu entries are kept; a "use" entry is appended only for items that have an
            // active action and one of the tags below.
            var menuItems = base.GetItemUses(grid, item);

            if(item.activeAction != null) {
                var tag = item.itemType;

                //針對物品，手動指定選項的點擊事件

                //只要有檢查到以下項目，在ContextMenuItem的點擊時，會呼叫到StartUse
                //用途為選取並動作，StartUse做了選取，itemUse做動作
                if(tag == TAGS.FOOD || tag == TAGS.HEAL || tag == TAGS.STRESS) {

                    // The cell is captured when the menu is built, and a consumable is removed
                    // from this cell when the use runs.
                    IntVector2 item_location = item.inventoryLocation;
                    menuItems.Add(new ContextMenuItem(new LText("item_use"),() => {

                        // Stored until a pawn card is clicked; OnPawnClicked then calls it with
                        // the selected item and that card. A consumable is removed before
                        // UseActive runs.
                        itemPawnUse = (i, p) => {
                            if(i.consumable) {
                                grid.TakeItem(item_location);
                            }

                            i.UseActive(p.associatedPawn);
                            p.UpdateCardInfo();
                            SoundController.PlaySound(SOUNDS.sounds[(int)GAME_SOUND.USE], 1f, false); //確認效果用

                        };

                        StartUse(grid, item);
                    }));
                }
                else if(tag == TAGS.REPAIR || tag == TAGS.WEAPON_IMPROVE) {

                    // Repair and weapon-improve items target another item: the stored callback
                    // runs from ProcessClick with the clicked cell's location.
                    IntVector2 item_location = item.inventoryLocation;
                    menuItems.Add(new ContextMenuItem(new LText("item_use"),() => {

                        itemUseOnItem = (i, oloc) => {
                            // clickedGrid is set by ProcessClick just before this callback runs.
                            // StopUse clears useItem and the callbacks, but this call already has
                            // its arguments.
                            UIItemsGrid other_grid = clickedGrid;
                            StopUse();
                            Item use_item = other_grid.inventory.GetItem(oloc);
                            // Clicking an empty cell applies nothing, but both grids are still
                            // refreshed. The sound plays whenever both items exist, even if
                            // CanUseActive rejects the pair.
                            if(use_item != null && i != null) {
                                if(i.CanUseActive(use_item)) {
                                    if(i.consumable) {
                                        grid.TakeItem(item_location);
                                    }

                                    i.UseActive(use_item);
                                }

                                SoundController.PlaySound(SOUNDS.sounds[(int)GAME_SOUND.USE], 1f, false); //確認效果用
                            }
                            grid.UpdateCells();
                            other_grid.UpdateCells();
                        };

                        StartUse(grid, item);
                    }));
                }
            }

            return menuItems;
        }

        /// <summary>
        /// True from StartUse until StopUse; any later grid click or drag start ends the pending
        /// use.
        /// </summary>
        bool awaitingItemUse = false;
        /// <summary>
        /// Highlights the item's cell, records the item and its grid, and subscribes OnPawnClicked
        /// to each avatar card, so the next card click completes a pawn use.
        /// </summary>
        private void StartUse(UIItemsGrid grid, Item item) {
            grid.SelectCell(item.inventoryLocation);
            awaitingItemUse = true;
            useGrid = grid;
            useItem = item;

            foreach(var pawn in pawns) {
                pawn.onPointerClick += OnPawnClicked;
            }
        }


        private UIItemsGrid useGrid;
        private UIItemsGrid clickedGrid;
        /// <summary>
        /// Undoes StartUse: releases the highlight, unsubscribes from the cards, clears both
        /// callbacks and the recorded item and grid, then calls the base Reset. It can also be
        /// called when no use is pending.
        /// </summary>
        private void StopUse() {
            if(useGrid != null) {
                useGrid.ReleaseAllCells();
            }
            
            awaitingItemUse = false;

            foreach(var pawn in pawns) {
                pawn.onPointerClick -= OnPawnClicked;
            }

            useGrid = null;
            useItem = null;
            itemUseOnItem = null;
            itemPawnUse = null;
            Reset();
        }

        public ITEM_USE_ON_PAWN itemPawnUse;
        public ITEM_USE_ON_ITEM itemUseOnItem;

        //左鍵 玩家群組或個別角色的背包
        public override void ProcessClick(UIItemsGrid grid) {

            // The clicked cell's location is read first; it becomes the target of a pending
            // item-on-item use.
            IntVector2 location = grid.GetCurrentCell().location;
            base.ProcessClick(grid);

            if(itemUseOnItem != null) {
                clickedGrid = grid;
                itemUseOnItem(useItem, location);
            }

            // A grid click while a pawn use is pending cancels it. The item-on-item path has
            // already called StopUse, so by then this is false.
            if(awaitingItemUse) {
                StopUse();
            }
        }

        public override void ProcessDrag(UIItemsGrid grid) {
            // Starting a drag cancels any pending menu use before the base drag handling runs.
            if(awaitingItemUse) {
                StopUse();
            }

            base.ProcessDrag(grid);
        }

        public override void ProcessDragEnd() {

            // enterButton holds the dragged item's cell, because its location is used below to
            // fetch the item. Without it, only base handling runs.
            if(enterButton == null) {
                base.ProcessDragEnd();
                return;
            }

            bool onPawn = false;
            bool itemToItem = false;
            // After the loop, i is the index of the hovered card. If no card is hovered, i ends at
            // pawns.Length and onPawn stays false.
            int i = -1;

            //拖到鼠標所指的角色
	        if(enterButton != null) {
	            for(i = 0; i < pawns.Length; i++) {
	                if(pawns[i].IsMouseOver()) {
	                    onPawn = true;
	                    break;
	                }
	            }
	        }

            // exitButton is taken from exitGrid's current cell. A non-null result makes this an
            // item-onto-item drop, which is checked only when no pawn is hovered.
            if(exitGrid != null) {
                exitButton = exitGrid.GetCurrentCell();
            }

            //按到物品上
            if(exitButton != null) {
                itemToItem = true; 
            }

	        IntVector2 item_location;
	        if(onPawn) {
	            item_location = enterButton.location;
	            Item item = enterGrid.GetItem(item_location);

	            UIPawnCard pawn = this.pawns[i];
	            // If the item can act on that pawn, a one-shot pawn callback is set up and run at
	            // once through OnPawnClicked, which also refreshes, notifies and calls StopUse.
	            if(item.CanUseActive(pawn.associatedPawn)) {
	                useGrid = enterGrid;
	                useItem = item;

	                itemPawnUse = (Item item2, UIPawnCard card) => {
	                    item2.UseActive(card.associatedPawn);

	                    // Unlike the menu path, a consumable is removed after it is used here.
	                    if(item2.consumable) {
	                        enterGrid.TakeItem(item_location);
	                    }

	                    Reset();
	                    
	                    useGrid.UpdateCells();
	                    card.UpdateCardInfo();
	                };

	                OnPawnClicked(pawn);
	            }
	        }
	        else if(itemToItem) {
	            item_location = enterButton.location;
	            Item item = enterGrid.GetItem(item_location);

	            IntVector2 use_location = exitButton.location;
	            Item use_item = exitButton.grid.GetItem(use_location);
	            // Item onto item is applied at once, without selection mode. An empty target cell
	            // leaves only the base drag-end handling.
	            if(use_item != null && item.CanUseActive(use_item)) {
	                item.UseActive(use_item);

	                if(item.consumable) {
	                    enterGrid.TakeItem(item_location);
	                }

	                enterGrid.UpdateCells();
	                exitButton.grid.UpdateCells();
	                Reset();
	            }
	        }

            // The base drag end runs in every case that reaches here, including after a use.
            base.ProcessDragEnd();
        }

        /// <summary>
        /// Finds the clicked card's index; a card not found in pawns falls back to index 0. Runs
        /// the pending pawn callback, refreshes the grid of the used item, broadcasts a UI refresh,
        /// then ends the use.
        /// </summary>
        private void OnPawnClicked(UIButton button) {
            int i = 0;
            for(int j = 0; j < pawns.Length; j++) {
                if(pawns[j] == button) {
                    i = j;
                    break;
                }
            }

            if(useItem != null) {
                if(itemPawnUse != null) {
                    itemPawnUse(useItem, pawns[i]);
                }

                //updates cells of uses item's grid
                useGrid.UpdateCells();
            }

            itemPawnUse = null;
            MessageSystem.Notify(EVENT_GROUPS.UI_EVENT_GROUP, EVENTS.UI_REFRESH);
            StopUse();
        }
    }
}
