/*
 * Exercises trading and looting through the console and the UI. Console commands create trader or
 * chest triggers, clicks on grid cells and buttons move items and currency, and the assertions
 * read the group's inventory, its currency and the counters in ValuesStorage.Main. The price rules
 * are checked directly through Trading, and the loot generator is checked both from its presets
 * and from a small hand-made config. Every window that a test opens is closed again, and the close
 * is checked to leave the action highway empty.
 */
using System.Linq;
using Refugees.Common.Types;
using Refugees.Config;
using Refugees.Entities;
using Refugees.Game;
using Refugees.Game.Entities;
using Refugees.Host;
using UnityEngine;
using Xunit;

namespace Refugees.Tests
{
    /// <summary>
    /// Trading and looting: the triggers trader and chest (Data/Triggers), the trade and loot windows, the
    /// loot generator's presets, and the rules of a price (the currency, a trader's passive item).
    /// </summary>
    [FromMainMenu]
    public class TradeTests
    {
        static UITradeView OpenTrader()
        {
            // The console invokes a new instance of the trader trigger, and the window it opens is
            // then found in the scene.
            Program.Play("trigger invoke_new trader");
            return Object.FindObjectOfType<UITradeView>();
        }

        [Fact]
        public void Trader_BuyAnItemAndSellOne_CurrencyMovesByThePrices()
        {
            PawnsGroup group = GameFixture.StartGame();
            int currency = (int)group.currency;
            // The counter is read first, so the assertion below checks the increase alone.
            int bought = ValuesStorage.Main.GetInt("ITEMS_BOUGHT_TOTAL_COST");
            UITradeView view = OpenTrader();
            Item pistol = view.tradeInventory.GetItem(new IntVector2(1, 0));
            // This checks that cell 1,0 holds pistol_03, the item whose price of 6 the assertions
            // below use.
            Assert.Equal("pistol_03", pistol.dataID);

            Program.Play("@click TraderGrid/item_1x0");
            Program.Play("@click Buy");
            Assert.Equal(currency - 6, (int)group.currency);
            Assert.Contains(pistol, group.inventory.GetAllItems());
            // The bought item has left the trader's cell.
            Assert.Null(view.tradeInventory.GetItem(new IntVector2(1, 0)));
            Assert.Equal(bought + 6, ValuesStorage.Main.GetInt("ITEMS_BOUGHT_TOTAL_COST"));

            // Selling pays half the cost: the group's meat (cost 2) brings 1.
            Item meat = group.inventory.GetAllItems().First(i => i.dataID == "meat");
            // The meat's grid cell is built into the click path from its current location, since
            // the test does not know in advance where it sits.
            Program.Play(string.Format("@click GroupGrid/item_{0}x{1}", meat.inventoryLocation.x, meat.inventoryLocation.y));
            Program.Play("@click Sell");
            // 6 paid and 1 received: the currency ends 5 below its start.
            Assert.Equal(currency - 6 + 1, (int)group.currency);
            Assert.Contains(meat, view.tradeInventory.inventory.GetAllItems());

            Program.Play("@click Close");
            Assert.Null(Object.FindObjectOfType<UITradeView>());
            // Closing the window leaves no actions waiting on the highway.
            Assert.True(ActionsHighway.IsEmpty());
        }

        [Fact]
        public void Trader_TwoItemsBought_TheirIdsInTradeBoughtItems()
        {
            GameFixture.StartGame();
            UITradeView view = OpenTrader();
            // Instance IDs of the items in cells 0,0 and 1,0 are taken before the purchase moves
            // them.
            string[] ids = { view.tradeInventory.GetItem(new IntVector2(0, 0)).InstanceID, view.tradeInventory.GetItem(new IntVector2(1, 0)).InstanceID };

            Program.Play("@click TraderGrid/item_0x0");
            Program.Play("@click TraderGrid/item_1x0");
            Program.Play("@click Buy");
            // TRADE_BOUGHT_ITEMS holds the IDs joined by commas; both sides are sorted, so only
            // the set of IDs is compared and not their order.
            Assert.Equal(ids.OrderBy(id => id), ValuesStorage.Main.GetString("TRADE_BOUGHT_ITEMS").Split(',').OrderBy(id => id));
            // Nothing was sold, so the sold list is the empty string.
            Assert.Equal(string.Empty, ValuesStorage.Main.GetString("TRADE_SOLD_ITEMS"));
            Program.Play("@click Close");
        }

        [Fact]
        public void Trader_PurchaseRefusedForWantOfCurrency()
        {
            PawnsGroup group = GameFixture.StartGame();
            // 10 is below the rifle's cost of 14.
            group.currency.value = 10;
            UITradeView view = OpenTrader();

            Program.Play("@click TraderGrid/item_3x0"); // the rifle, cost 14
            // The Buy button is disabled, and the click on it below changes neither the currency
            // nor the trader's cell.
            Assert.False(view.buyButton.interactable);
            Program.Play("@click Buy");
            Assert.Equal(10, (int)group.currency);
            Assert.Equal("rifle", view.tradeInventory.GetItem(new IntVector2(3, 0)).dataID);
            Program.Play("@click Close");
        }

        [Fact]
        public void TradersPassiveItemInTheGroupLowersThePrice()
        {
            PawnsGroup group = GameFixture.StartGame();
            Item pistol = EntityManager.Instantiate<Item>("pistol"); // cost 8
            Assert.Equal(8, Trading.GetBuyCost(group, null, pistol));

            // A quarter off (integer division): 8 - 8 / 4 = 6.
            Item charm = EntityManager.Instantiate<Item>("bat");
            // The bat only carries the TRADE_ID property and a Trader_Passive action; the discount
            // comes from having it in the group's inventory.
            charm.properties.AddProperty(PROPERTIES.TRADE_ID, 4);
            charm.passiveAction = new Trader_Passive();
            group.inventory.AddItem(charm);
            Assert.Equal(6, Trading.GetBuyCost(group, null, pistol));
        }

        [Fact]
        public void Chest_ItemsTakenIntoTheGroupsGrid()
        {
            PawnsGroup group = GameFixture.StartGame();
            Program.Play("trigger invoke_new chest");
            UILootView view = Object.FindObjectOfType<UILootView>();
            Item bat = view.lootGrid.GetItem(new IntVector2(1, 0));
            Assert.Equal("bat", bat.dataID);

            // Two clicks move an item: the loot's cell, then a free cell of the group's grid.
            Program.Play("@click LootGrid/item_1x0");
            Program.Play("@click GroupGrid/item_9x2");
            // The same object now sits in the group's grid, and the loot cell is empty: the item
            // was moved, not copied.
            Assert.Same(bat, group.inventory.GetItem(new IntVector2(9, 2)));
            Assert.Null(view.lootGrid.GetItem(new IntVector2(1, 0)));

            Program.Play("@click Hide");
            Assert.Null(Object.FindObjectOfType<UILootView>());
            Assert.True(ActionsHighway.IsEmpty());
        }

        [Fact]
        public void RandomLoot_GeneratedFromThePresets()
        {
            GameFixture.StartGame();
            // OpenRandomLoot is pushed onto the highway with no argument, and a quarter second of
            // frames lets its window open.
            ActionsHighway.PushAction(new OpenRandomLoot(), null);
            EngineHost.Wait(0.25f);
            UILootView view = Object.FindObjectOfType<UILootView>();
            Item[] items = view.lootGrid.inventory.GetAllItems();

            Assert.NotEmpty(items);
            // Every generated item comes from the list of items the presets name.
            Assert.All(items, i => Assert.Contains(i.dataID, new[] { "meat", "canned_food", "bandage", "pills", "bat", "pistol_03", "pistol", "machinegun" }));
            // The presets cover every difficulty, so the generator ends at the highest one too.
            Assert.NotEmpty(PlayerItemsGenerator.GenerateInventory(DifficultyManager.MAX_DIFFICULTY, 10, 3, 5).GetAllItems());
            Program.Play("@click Hide");
        }

        [Fact]
        public void LootInventory_RollsAgainUntilTheMinimumAmount()
        {
            GameFixture.StartGame();
            // A config for a single preset: food always chosen, one cell per roll, canned_food as
            // the only food.
            var config = new ConfigMap();
            config.Set("foodItemsChance", 100);
            config.Set("maxCellsAmount", 1); // one item a roll
            config.Set("food_0", "canned_food");
            var generator = new InventoryGenerator();
            generator.LoadParameters(config);
            // The preset applies over the range 0 to 100.
            generator.LoadPresets(config, "food_0", InventoryGenerator.LOOT_TYPE.FOOD, new RangeU(0, 100));

            // With one item per roll, three items show that the generator rolled again until it
            // reached its minimum amount.
            Assert.Equal(3, generator.GenerateLootInventory(50, 10, 3, 3).GetAllItems().Length);
        }
    }
}
