/*
 * Extends arrays of GridInventory and Player with queries and removals that span several
 * inventories. A player's inventories are a one-element array holding the inventory of the
 * player's pawns group. The removal helpers go through the requested items in order. For each item
 * they try the inventories in order and take from the first one that yields it.
 */
using System.Collections.Generic;
using Refugees.Game;
using Refugees.Game.Entities;

namespace Refugees.Entities
{
    public static class GridInventoryExtension
    {
        public static List<Item> GetAllItemsWithAttribute(this GridInventory[] inventories, string attributeID)
        {
            var list = new List<Item>();
            for (int j = 0; j < inventories.Length; j++)
                list.AddRange(inventories[j].GetAllItems().GetAllItemsWithAttribute(attributeID));

            return list;
        }

        public static List<Item> GetAllPlayerItemsWithAttributes(this Player player, params string[] attributes)
        {
            List<Item> list = new List<Item>();
            GridInventory[] inventories = player.GetAllPlayerInventories();
            // Items are gathered per attribute, so an item that has two of the requested
            // attributes appears twice.
            for (int o = 0; o < attributes.Length; o++)
            {
                List<Item> items = GetAllItemsWithAttribute(inventories, attributes[o]);
                list.AddRange(items);
            }
            return list;
        }

        /// <summary>
        /// Moves on after the first inventory that yields the item. It stops at the first item that no
        /// inventory yields and returns false; the items taken before it stay taken.
        /// </summary>
        public static bool TakeItemsFromInventories(this GridInventory[] inventories, params Item[] items)
        {
            int i;

            for (i = 0; i < items.Length; i++)
            {
                int j;
                for (j = 0; j < inventories.Length; j++)
                {
                    var item = inventories[j].TakeItem(items[i]);
                    if (item != null)
                        break;
                }
                // j reaching the array length means no inventory yielded items[i]. The loop then
                // stops with i below items.Length, so the result is false.
                if (j == inventories.Length)
                    break;
            }
            return i == items.Length;
        }
        /// <summary>
        /// Matches by data ID only, so any item of that kind is taken, not necessarily the instance
        /// passed in.
        /// </summary>
        public static bool TakeItemsFromInventoriesByID(this GridInventory[] inventories, params Item[] items)
        {
            int i;
            for (i = 0; i < items.Length; i++)
            {
                int j;
                for (j = 0; j < inventories.Length; j++)
                {
                    var item = inventories[j].TakeItem(items[i].dataID);
                    if (item != null)
                        break;
                }
                if (j == inventories.Length)
                    break;
            }
            return i == items.Length;
        }
        /// <summary>
        /// Each entry removes one item with that data ID, so two equal IDs need two such items.
        /// </summary>
        public static bool TakeItemsFromInventories(this GridInventory[] inventories, params string[] items)
        {
            int removed;

            for (removed = 0; removed < items.Length; removed++)
            {
                int j;
                for (j = 0; j < inventories.Length; j++)
                {
                    var item = inventories[j].TakeItem(items[removed]);
                    if (item != null)
                        break;
                }
                if (j == inventories.Length)
                    break;
            }

            return removed == items.Length;
        }
        public static bool TakeItemsFromPlayerByID(this Player player, params Item[] items)
        {
            // Searches only the pawns group's inventory; pawns' weapon slots are not looked at.
            var inventories = new GridInventory[] { player.pawnsGroup.GetValue().inventory };
            return inventories.TakeItemsFromInventoriesByID(items);
        }
        public static GridInventory[] GetAllPlayerInventories(this Player player)
        {
            var playerInventories = new GridInventory[]
            {
                player.pawnsGroup.GetValue().inventory
            };
            return playerInventories;
        }
    }
}
