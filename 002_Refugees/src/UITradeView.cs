/*
 * Runs a buy and sell window between the player group's grid inventory and a trader's grid
 * inventory. Clicks in either grid go through the nested TradeGridController, which toggles cell
 * locations into selectedBuy (trader grid) or selectedSell (player grid) and keeps buyCost and
 * sellCost in step. UpdateWindow then refreshes both grids, the price texts and whether the Buy
 * and Sell buttons can be pressed. Buy and Sell move the selected items across, change the group's
 * currency, record the trade in ValuesStorage and raise game-mode events, then clear every
 * selection. Init creates the window from a prefab and hands it the trader inventory.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Text;

using Refugees.Common.Types;
using Refugees.Entities;
using Refugees.Game.UI;
using Refugees.Game.Entities;
using Refugees.Game;

public class UITradeView : MonoBehaviour, IWindow
{
    [System.NonSerialized]
    RectTransform m_rectTransform;

    /// <summary>
    /// Hides Component.transform with a cached RectTransform, so the object must carry a
    /// RectTransform or the cast throws.
    /// </summary>
    public RectTransform transform
    {
        get
        {
            if (m_rectTransform == null)
            {
                m_rectTransform = (RectTransform)base.transform;
            }

            return m_rectTransform;
        }
    }

    public PlayerInventories playerInventories;
    public UIItemsGrid tradeInventory;

    public UIButton buyButton;
    public UIButton sellButton;
    public UIButton closeButton;

    public LayoutGroup infoLayout;

    public UIText currencyText;
    public UIText buyText;
    public UIText sellText;

    /// <summary>
    /// Running totals of the selected items' prices; they are only changed by ProcessClick toggles
    /// and reset to zero after a Buy or Sell.
    /// </summary>
    int sellCost = 0;
    int buyCost = 0;

    public System.Action onDone;

    /// <summary>
    /// Selections are stored as cell locations, not items, so they only stay valid while the grid
    /// contents are unchanged; Buy and Sell clear both lists after moving items.
    /// </summary>
    private List<IntVector2> selectedSell = new List<IntVector2>();
    private List<IntVector2> selectedBuy = new List<IntVector2>();

    private TradeGridController m_tradeController;

    #region Item controller

    /// <summary>
    /// Shared by both grids; it tells them apart by comparing the clicked grid with tradeInventory.
    /// </summary>
    class TradeGridController : ItemsGridController
    {
        public UITradeView m_targetView;

        public override void ProcessClick(UIItemsGrid grid)
        {
            IntVector2 gridLocation = grid.GetCurrentCell().location;

            Item item = grid.GetItem(gridLocation);
            if (item != null)
            {
                bool sameGrid = grid == m_targetView.tradeInventory;
                // A click in the trader grid means buying and a click in any other grid means
                // selling.
                List<IntVector2> list = sameGrid ? this.m_targetView.selectedBuy : this.m_targetView.selectedSell;
                bool select = !list.Contains(gridLocation);

                if (sameGrid)
                {
                    int itemCost = Trading.GetBuyCost(RefugeesGame.GetPlayerGroup(), null, item);
                    // Selecting adds the price and deselecting subtracts it, e.g. a 12-cost item
                    // clicked twice moves buyCost 0 → 12 → 0.
                    m_targetView.buyCost += (select ? itemCost : -itemCost);
                }
                else
                {
                    int itemCost = Trading.GetSellCost(RefugeesGame.GetPlayerGroup(), null, item);
                    m_targetView.sellCost += (select ? itemCost : -itemCost);
                }

                if (select)
                {
                    list.Add(gridLocation);
                    grid.SelectCell(gridLocation);
                }
                else
                {
                    list.Remove(gridLocation);
                    grid.ReleaseCell(gridLocation);
                }
            }

            // Runs even when the clicked cell is empty, so the window is refreshed on every click.
            m_targetView.UpdateWindow();
        }

        public override void ProcessDrag(UIItemsGrid grid)
        {
        }

        public override void ProcessDragEnd()
        {
        }

        public override void ProcessEnter(UIItemsGrid grid)
        {
        }

        public override int GetSelectionStatus(UIItemsGrid grid)
        {
            return 1;
        }

        protected override List<ContextMenuItem> GetItemContextInfo(UIItemsGrid grid, Item item)
        {
            var baseList = base.GetItemContextInfo(grid, item);

            if (item != null)
            {
                // Only items with a cost property get a price line, and items whose info id is
                // "sell_item" are left out; the price shown is the buy price in the trader grid
                // and the sell price elsewhere.
                if (item.properties.HasProperty(PROPERTIES.COST_ID) && (item.itemInfo == null || item.itemInfo.id != "sell_item"))
                {
                    int itemCost = grid == m_targetView.tradeInventory ? Trading.GetBuyCost(RefugeesGame.GetPlayerGroup(), null, item) : Trading.GetSellCost(RefugeesGame.GetPlayerGroup(), null, item);
                    baseList.Add(new ContextMenuItem(new LText("cost_f", itemCost)));
                }
            }

            return baseList;
        }
    }

    #endregion

    /// <summary>
    /// Loads the prefab by its Resources path, instantiates it and points the trader grid at the
    /// given inventory.
    /// </summary>
    public static UITradeView Init(GridInventory inventory, string prefab)
    {
        var temp = Resources.Load<GameObject>(prefab);

        var result = Instantiate(temp);
        var trade = result.GetComponent<UITradeView>();
        trade.tradeInventory.inventory = inventory;

        // Passing false keeps the prefab's local layout instead of preserving its world position
        // under the canvas.
        trade.transform.SetParent(CanvasExtension.GetCanvas().transform, false);

        return trade;
    }

    void Start()
    {
        buyButton.onClick.AddListener(Buy);
        sellButton.onClick.AddListener(Sell);
        // Close goes through Hide, which destroys the window and then runs onDone.
        closeButton.onClick.AddListener(Hide);

        MessageSystem.Notify(EVENT_GROUPS.GAME_MODE_EVENT_GROUP, EVENTS.TRADE_OPEN);
    }

    public void Show()
    {
        // Empties the trade result strings so a reader does not see items from an earlier trade
        // before anything is bought or sold.
        ValuesStorage.Main.SetString("TRADE_SOLD_ITEMS", string.Empty);
        ValuesStorage.Main.SetString("TRADE_BOUGHT_ITEMS", string.Empty);

        UpdateWindow();
    }

    public void Hide()
    {
        MessageSystem.Notify(EVENT_GROUPS.GAME_MODE_EVENT_GROUP, EVENTS.TRADE_CLOSE);

        // onDone still runs after the destroy request, because the object is only destroyed later
        // in the frame.
        DestroyObject(this.gameObject);

        if (onDone != null)
        {
            onDone();
        }
    }

    public void BindOnShow(System.Action action)
    {
    }

    public void BindOnHide(System.Action action)
    {
        onDone += action;
    }

    /// <summary>
    /// Collects the items under the selected trader cells and asks the player group inventory
    /// whether all of them fit together.
    /// </summary>
    public bool CanFitBuyItems()
    {
        var playerItems = new List<Item>();
        foreach (var idx in selectedBuy)
        {
            var item = tradeInventory.GetItem(idx);
            playerItems.Add(item);
        }

        return playerInventories.groupGrid.inventory.CanFitItems(playerItems.ToArray());
    }

    /// <summary>
    /// Mirror of CanFitBuyItems: the player's selected items must all fit in the trader inventory.
    /// </summary>
    public bool CanFitSellItems()
    {
        var tradeItems = new List<Item>();
        foreach (var idx in selectedSell)
        {
            var item = playerInventories.groupGrid.GetItem(idx);
            tradeItems.Add(item);
        }

        return tradeInventory.inventory.CanFitItems(tradeItems.ToArray());
    }

    public void UpdateWindow()
    {
        // The controller is made once and reassigned to both grids on every refresh.
        if (m_tradeController == null)
        {
            m_tradeController = new TradeGridController();
            m_tradeController.m_targetView = this;
        }

        playerInventories.controller = m_tradeController;
        tradeInventory.controller = m_tradeController;

        playerInventories.UpdateWindow();

        if (!tradeInventory.DidGenerate())
        {
            tradeInventory.GenerateGrid();
        }
        tradeInventory.UpdateCells();

        var playerGroup = RefugeesGame.GetPlayerGroup();

        int playerCurrency = (int)playerGroup.currency;

        // Only the buy side needs money, e.g. currency 40 and buyCost 50 leave Buy disabled.
        bool cost = playerCurrency >= buyCost;

        // The "#000" format pads to at least three digits, e.g. 5 shows as $005 and 1234 as $1234.
        currencyText.localizationID = new LText(false, "${0}", playerCurrency.ToString("#000"));
        buyText.localizationID = new LText(false, "${0}", buyCost.ToString("#000"));
        sellText.localizationID = new LText(false, "${0}", sellCost.ToString("#000"));

        if (infoLayout != null)
        {
            // Turning the layout group off and on again makes it lay out the texts anew after
            // their content changed.
            infoLayout.enabled = false;
            infoLayout.enabled = true;
        }

        // Buy needs enough currency, at least one selection and room in the player inventory; Sell
        // needs a selection and room in the trader inventory.
        buyButton.interactable = cost && selectedBuy.Count > 0 && CanFitBuyItems();
        sellButton.interactable = selectedSell.Count > 0 && CanFitSellItems();
    }

    public void Buy()
    {
        List<Item> removedItems = new List<Item>();

        foreach (var buyItem in selectedBuy)
        {
            // Every selected item is taken out before any is added to the player, so the cell
            // locations in selectedBuy still match the trader grid while looping.
            Item item = tradeInventory.TakeItem(buyItem);

            removedItems.Add(item);
        }

        //deduct cost from the bank
        RefugeesGame.GetPlayerGroup().currency -= buyCost;

        // Both lists are cleared because the taken items leave their stored locations pointing at
        // empty or different cells.
        selectedBuy.Clear();
        selectedSell.Clear();

        tradeInventory.ReleaseAllCells();
        playerInventories.groupGrid.ReleaseAllCells();

        var items = new StringBuilder();
        for (int i = 0; i < removedItems.Count; i++)
        {
            var item = removedItems[i];
            playerInventories.groupGrid.inventory.AddItem(item);

            // The id is stored before each PLAYER_ADD_ITEM event, so a listener can read which
            // item was just added.
            ValuesStorage.Main.SetString("PLAYER_LAST_ADDED_ITEM", item.InstanceID);

            MessageSystem.Notify(EVENT_GROUPS.GAME_MODE_EVENT_GROUP, EVENTS.PLAYER_ADD_ITEM);

            if (i > 0)
                items.Append(",");

            items.Append(item.InstanceID);
        }

        // The bought items' ids are joined with commas, e.g. "a,b,c".
        ValuesStorage.Main.SetString("TRADE_BOUGHT_ITEMS", items.ToString());

        //add cost to the value
        var boughtCost = ValuesStorage.Main.GetInt("ITEMS_BOUGHT_TOTAL_COST");
        // The stored total keeps growing over trades, e.g. 100 stored plus a buyCost of 30 becomes
        // 130.
        boughtCost += buyCost;
        ValuesStorage.Main.SetInt("ITEMS_BOUGHT_TOTAL_COST", boughtCost);

        MessageSystem.Notify(EVENT_GROUPS.GAME_MODE_EVENT_GROUP, EVENTS.TRADE_BUY);
        MessageSystem.Notify(EVENT_GROUPS.GAME_MODE_EVENT_GROUP, EVENTS.TRADE);

        // Both totals go back to zero to match the now empty selections before the window is
        // redrawn.
        buyCost = 0;
        sellCost = 0;

        UpdateWindow();
    }

    public void Sell()
    {
        List<Item> removedItems = new List<Item>();
        foreach (var sellItem in selectedSell)
        {
            // As in Buy, all items are taken first so the stored locations stay valid during the
            // loop.
            Item item = playerInventories.groupGrid.TakeItem(sellItem);

            removedItems.Add(item);
        }

        RefugeesGame.GetPlayerGroup().currency += sellCost;

        selectedBuy.Clear();
        selectedSell.Clear();

        tradeInventory.ReleaseAllCells();
        playerInventories.groupGrid.ReleaseAllCells();

        // Sold items are added to the trader in one call, with no per-item event as Buy sends.
        tradeInventory.inventory.AddItems(removedItems.ToArray());

        var items = new StringBuilder();
        for (int i = 0; i < removedItems.Count; i++)
        {
            var item = removedItems[i];

            if (i > 0)
                items.Append(",");

            items.Append(item.InstanceID);
        }

        //add total item cost to the "sell" value
        var soldCost = ValuesStorage.Main.GetInt("ITEMS_SOLD_TOTAL_COST");
        // Keeps a running sum of sell prices across trades, alongside the comma-joined ids of the
        // items just sold.
        soldCost += sellCost;
        ValuesStorage.Main.SetInt("ITEMS_SOLD_TOTAL_COST", soldCost);
        ValuesStorage.Main.SetString("TRADE_SOLD_ITEMS", items.ToString());

        MessageSystem.Notify(EVENT_GROUPS.GAME_MODE_EVENT_GROUP, EVENTS.TRADE_SELL);
        MessageSystem.Notify(EVENT_GROUPS.GAME_MODE_EVENT_GROUP, EVENTS.TRADE);

        buyCost = 0;
        sellCost = 0;

        UpdateWindow();
    }
}
