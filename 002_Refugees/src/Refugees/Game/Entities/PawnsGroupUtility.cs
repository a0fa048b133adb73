/*
 * Static helpers and extension methods for PawnsGroup. They write a group reference to XML and
 * read one back, query the pawns, and filter lists of groups for the world. They also manage items
 * through the group's GridInventory and, for some removals, the pawns' weapon slots. CanFitItems
 * is a trial run: it really adds the items, takes out the ones that went in, and restores each
 * item's inventoryLocation.
 */
using System.Collections.Generic;
using System.Xml;
using Refugees.Common.Types;
using UnityEngine;

namespace Refugees.Game.Entities
{
    public static class PawnsGroupUtility
    {
        /// <summary>
        /// Writes an element with only identifying attributes: instanceID when the group has one,
        /// and dataID in every case. No pawn or inventory content is written.
        /// </summary>
        public static void Write(PawnsGroup group, XmlWriter writter, string elementName = "group")
        {
            writter.WriteStartElement(elementName);
            if (group.InstanceID != null)
                writter.WriteAttributeFast("instanceID", group.InstanceID);

            writter.WriteAttributeFast("dataID", group.dataID);

            writter.WriteEndElement();
        }
        /// <summary>
        /// Reads to the end of the reader. For each node it either looks up the live instance by
        /// instanceID, only once the game is initialized, or otherwise instantiates a group from
        /// dataID. group ends as the result for the last node that had either attribute, or null if
        /// none did.
        /// </summary>
        public static void Read(XmlReader reader, out PawnsGroup group)
        {
            group = null;

            while (reader.Read())
            {
                if (RefugeesGame.IsInitialized() && reader.MoveToAttribute("instanceID"))
                    group = EntityManager.GetInstance<PawnsGroup>(reader.Value);
                else if (reader.MoveToAttribute("dataID"))
                    group = EntityManager.Instantiate<PawnsGroup>(reader.Value);
            }
        }

        public static string[] GetPawnsIDs(this PawnsGroup group)
        {
            string[] ids = new string[group.pawns.Count];

            for (int i = 0; i < ids.Length; i++)
                ids[i] = group.pawns[i].GetValue().InstanceID;

            return ids;
        }
        /// <summary>
        /// A null group counts as dead. Otherwise the group is alive when any pawn's health, after
        /// an int cast, is above 0.
        /// </summary>
        public static bool IsAlive(this PawnsGroup group)
        {
            if (group == null)
                return false;

            for (int i = 0; i < group.pawns.Count; i++)
            {
                if ((int)group.pawns[i].GetValue().health > 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns a filtered copy and leaves the input list untouched. The i-- after RemoveAt
        /// stops the next element from being skipped.
        /// </summary>
        public static List<PawnsGroup> GetValidForWorld(this List<PawnsGroup> list)
        {
            var result = new List<PawnsGroup>(list);
            for (int i = 0; i < result.Count; i++)
            {
                if (!result[i].IsAlive() || result[i].woldLocation == IntVector2.zero)
                {
                    result.RemoveAt(i);
                    i--;
                }
            }
            return result;
        }
        /// <summary>
        /// Groups listed in mask, compared with ==, are kept even when dead or at IntVector2.zero.
        /// </summary>
        public static List<PawnsGroup> GetValidForWorld(this List<PawnsGroup> list, params PawnsGroup[] mask)
        {
            var result = new List<PawnsGroup>(list);
            for (int i = 0; i < result.Count; i++)
            {
                bool isMask = false;
                for (int m = 0; m < mask.Length; m++)
                {
                    if (result[i] == mask[m])
                    {
                        isMask = true;
                        break;
                    }
                }
                if (isMask)
                    continue;

                if (!result[i].IsAlive() || result[i].woldLocation == IntVector2.zero)
                {
                    result.RemoveAt(i);
                    i--;
                }
            }
            return result;
        }

        #region Items Management
        public static bool CanFitItem(this PawnsGroup group, Item item)
        {
            return group.inventory.CanFitItem(item);
        }
        /// <summary>
        /// Each item is placed with first-fit AddItem, the placed ones are taken out again, and
        /// every inventoryLocation is restored from the cache. Success means all items were placed
        /// together. A duplicate item in the list makes Dictionary.Add throw ArgumentException.
        /// </summary>
        public static bool CanFitItems(this PawnsGroup group, List<Item> items)
        {
            if (items == null || items.Count == 0)
                return false;

            var cache = new Dictionary<Item, IntVector2>();
            foreach (var item in items)
                cache.Add(item, item.inventoryLocation);
            List<Item> addedItems;
            bool success = group.AddItemsToGroup(items, out addedItems); // ustawia pozycje itemów w inventory
            group.TakeItemsFromGroup(addedItems);
            foreach (var item in items)
                item.inventoryLocation = cache[item];

            return success;
        }
        /// <summary>
        /// Only the inventory is searched, by data ID and instance ID.
        /// </summary>
        public static bool TakeItemFromGroup(this PawnsGroup group, Item item)
        {
            if (group.inventory.ContainsItem(item))
            {
                group.inventory.TakeItem(item);
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// For each item, a pawn's weapon slot is checked first and cleared on a match; otherwise
        /// the item is taken from the inventory. A group with no pawns takes the item from the
        /// inventory directly.
        /// </summary>
        public static void TakeItemsFromGroup(this PawnsGroup group, IEnumerable<Item> items)
        {
            foreach (var item in items)
            {
                if (item == null)
                    continue;
                // The loop stops at the first removal. If the first pawn's weapon does not match
                // but the inventory holds the item, the inventory copy is taken, even when a later
                // pawn wields it.
                for (int j = 0; j < group.pawns.Count; j++)
                {
                    if (group.pawns[j].GetValue().weapon == item)
                    {
                        group.pawns[j].GetValue().weapon = null;
                        break;
                    }
                    else if (group.inventory.ContainsItem(item))
                    {
                        group.inventory.TakeItem(item);
                        break;
                    }
                }
                if (group.pawns.Count == 0 && group.inventory.ContainsItem(item))
                    group.inventory.TakeItem(item);
            }
        }
        /// <summary>
        /// The inventory is tried first, by data ID, one item per entry. Only when it lacks that ID
        /// is the first pawn whose weapon has the ID disarmed. Null input returns at once.
        /// </summary>
        public static void TakeItemsFromGroup(this PawnsGroup group, IEnumerable<string> items)
        {
            if (items == null)
                return;

            foreach (var item in items)
            {
                if (group.inventory.ContainsItem(item))
                    group.inventory.TakeItem(item);
                else
                {
                    foreach (Pawn pawn in group.pawns)
                        if (pawn.weapon != null && pawn.weapon.dataID == item)
                        {
                            pawn.weapon = null;
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Null entries are skipped and failed placements are ignored.
        /// </summary>
        public static void AddItemsToGroup(this PawnsGroup group, IEnumerable<Item> items)
        {
            foreach (var item in items)
            {
                if (item == null)
                    continue;
                group.inventory.AddItem(item);
            }
        }
        /// <summary>
        /// Returns true only when every item was placed. added lists the placed items in input
        /// order, so a caller can undo a partial add.
        /// </summary>
        public static bool AddItemsToGroup(this PawnsGroup group, List<Item> items, out List<Item> added)
        {
            added = new List<Item>();
            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];
                if (group.inventory.AddItem(item))
                    added.Add(item);
            }
            return items.Count == added.Count;
        }

        /// <summary>
        /// Presence is checked by data ID only, so two requested items with the same ID are
        /// satisfied by a single match.
        /// </summary>
        public static bool GroupHasItems(this PawnsGroup group, List<Item> items)
        {
            var groupItems = group.GetAllItems(false);
            foreach (var item in items)
                if (!groupItems.ContainsItem(item.dataID))
                    return false;
            return true;
        }
        public static bool GroupHasItems(this PawnsGroup group, params string[] items)
        {
            List<Item> groupItems = group.GetAllItems(true);
            foreach (var item in items)
            {
                if (!groupItems.ContainsItem(item))
                    return false;
            }
            return true;
        }
        #endregion
    }
}
