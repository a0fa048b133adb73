/*
 * Camp actions and inventory moves are driven as a player would drive them, by issuing clicks and
 * drags through Program.Play. Each test first starts a fresh game with GameFixture.StartGame and
 * then reads the group's and pawns' state directly to check the result. The clicks follow the
 * HUD's own order: the opening button (Camp, Heal or Inventory) comes first, then the inner
 * controls under its layout or window. Shared static tuning, such as Camp.huntSuccessChance, is
 * put back in a finally block.
 */
using Refugees.Entities;
using Refugees.Game;
using Refugees.Game.Entities;
using Refugees.Host;
using UnityEngine;
using Xunit;

namespace Refugees.Tests
{
    /// <summary>
    /// The camp (cook, hunt, the feed and heal windows) and the player's inventories (moving items between grids), driven
    /// through the HUD's buttons in a started game.
    /// </summary>
    [FromMainMenu]
    public class CampTests
    {
        [Fact]
        public void Cook_FromTheCampMenu_FillsHungerUsesFoodAndCostsEnergy()
        {
            // Three cans guarantee that food is there to cook, and hunger at 10 leaves room for
            // the cook to refill every pawn.
            PawnsGroup group = GameFixture.StartGame();
            for (int i = 0; i < 3; i++) group.inventory.AddItem(EntityManager.Instantiate<Item>("canned_food"));
            foreach (Pawn p in group.GetPawns()) p.hunger.value = 10;
            // The food count and energy are captured before the clicks, so the asserts can measure
            // what cooking consumed.
            int food = group.inventory.GetAllItemsOfType(TAGS.FOOD).Count;
            int energy = group.energy.value;

            Program.Play("@click HUD(Clone)/CampButton");
            Program.Play("@click HUD(Clone)/CampLayout/Cook");

            // Every pawn is expected to end at its own hunger.maxValue, not at a fixed number.
            Assert.All(group.GetPawns(), p => Assert.Equal(p.hunger.maxValue, p.hunger.value));
            // Only a strict drop in food is checked, since the test does not fix how many items
            // the cook uses.
            Assert.True(group.inventory.GetAllItemsOfType(TAGS.FOOD).Count < food);
            Assert.Equal(energy - Camp.cookEnergyConsumption, group.energy.value);
        }

        [Fact]
        public void Hunt_FromTheCampMenu_BringsItsItemsIntoALootWindow()
        {
            GameFixture.StartGame();
            // The old chance is saved so that the finally block can restore it even if a click
            // throws, which keeps it from leaking into other tests.
            int chance = Camp.huntSuccessChance;
            Camp.huntSuccessChance = 300;   // sure, whatever the falling odds of the hunts before
            try
            {
                Program.Play("@click HUD(Clone)/CampButton");
                Program.Play("@click HUD(Clone)/CampLayout/Hunt");
            }
            finally { Camp.huntSuccessChance = chance; }

            UILootView view = Object.FindObjectOfType<UILootView>();
            Assert.NotNull(view);
            // The loot is read from the window's own grid, not from the group's inventory.
            Item[] loot = view.lootGrid.inventory.GetAllItems();
            Assert.NotEmpty(loot);
            Assert.All(loot, item => Assert.Contains(item.dataID, Camp.huntItems));
        }

        [Fact]
        public void HealWindow_BandageOnAWoundedPawn_RaisesItsHealthAndUsesTheBandage()
        {
            PawnsGroup group = GameFixture.StartGame();
            Item bandage = EntityManager.Instantiate<Item>("bandage");
            group.inventory.AddItem(bandage);
            Pawn pawn = group.GetPawns()[0];
            // Health is set to 40 so that the bandage's raise is visible.
            pawn.health.value = 40;

            Program.Play("@click HUD(Clone)/HealButton");
            // Item, then pawn, then Heal: the bandage is picked before its target and the heal is
            // applied before the window closes.
            Program.Play("@click CampHealWin/Items/Item1");
            Program.Play("@click CampHealWin/Pawns/Pawn1");
            Program.Play("@click CampHealWin/Heal");
            Program.Play("@click CampHealWin/Close");

            // The expected value is 40 plus the bandage's HEAL_ID property, so a bandage with 25
            // there must leave health at 65.
            Assert.Equal(40 + bandage.properties.GetPropertyValue<int>(PROPERTIES.HEAL_ID), pawn.health.value);
            Assert.False(group.inventory.ContainsItem("bandage"));
            Assert.False(RefugeesGame.GetPlayer().TakeItemsFromPlayerByID(bandage)); // it is no longer there to take
        }

        [Fact]
        public void Inventory_WeaponDraggedFromTheGroupGridOntoAPawnsSlot_IsEquipped()
        {
            PawnsGroup group = GameFixture.StartGame();
            Item bat = EntityManager.Instantiate<Item>("bat");
            group.inventory.AddItem(bat);
            Program.Play("@click HUD(Clone)/InventoryButton");

            // The source name comes from where the bat landed in the grid, so a bat at (2,0) is
            // dragged from GroupGrid/item_2x0.
            Program.Play(string.Format("@drag GroupGrid/item_{0}x{1} Member1/Weapon/Slot", bat.inventoryLocation.x, bat.inventoryLocation.y));
            Program.Play("@click PlayerInventories(Clone)/Hide");

            // Same demands the very Item object that was added, not an equal copy.
            Assert.Same(bat, group.GetPawns()[0].weapon);
            Assert.False(group.inventory.ContainsItem(bat));
        }

        [Fact]
        public void Inventory_FoodDraggedOntoAWeaponSlot_IsRefusedAndStaysInTheGroupGrid()
        {
            PawnsGroup group = GameFixture.StartGame();
            // This relies on the started game's group already holding food.
            Item meat = group.inventory.GetAllItemsOfType(TAGS.FOOD)[0];
            Program.Play("@click HUD(Clone)/InventoryButton");

            Program.Play(string.Format("@drag GroupGrid/item_{0}x{1} Member1/Weapon/Slot", meat.inventoryLocation.x, meat.inventoryLocation.y));
            Program.Play("@click PlayerInventories(Clone)/Hide");

            // The slot is expected to stay empty, which assumes the first pawn starts with no
            // weapon.
            Assert.Null(group.GetPawns()[0].weapon);
            Assert.True(group.inventory.ContainsItem(meat));
        }

        [Fact]
        public void Hunt_WhereTheLastHuntWas_IsRefused()
        {
            PawnsGroup group = GameFixture.StartGame();
            // The last hunt location is stored as the group's current woldLocation, so the hunt
            // counts as a repeat at this spot.
            ValuesStorage.Main.SetIntVector2(Camp.HUNT_LAST_LOCATION_ID, group.woldLocation);
            int energy = group.energy.value;

            Program.Play("@click HUD(Clone)/CampButton");
            Program.Play("@click HUD(Clone)/CampLayout/Hunt");

            // A refused hunt disables campOption3 and spends no energy.
            Assert.False(PlayerHUD.instance.campMode.campOption3.interactable);
            Assert.Equal(energy, group.energy.value);
        }
    }
}
