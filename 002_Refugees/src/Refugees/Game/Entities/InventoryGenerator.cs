/*
 * Builds loot for the player's group from presets keyed by loot type and difficulty range.
 * LoadParameters and LoadPresets fill the tuning values and preset ID lists from config.
 * GenerateLootInventory then calls FindWhatGroupNeeds repeatedly and puts the result into a new
 * GridInventory. FindWhatGroupNeeds looks up the preset for each loot type whose range holds the
 * difficulty, rolls chances raised by the group's luck, and instantiates items through
 * EntityManager. It finally deletes random extras above maxCellsAmount. The set of one-time items
 * already handed out belongs to the generator instance and is shared by all of its calls.
 */
using Refugees.Common;
using Refugees.Common.Types;
using Refugees.Config;
using Refugees.Entities;
using Refugees.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Refugees.Game.Entities
{
	public class InventoryGenerator
	{
		/// <summary>
		/// Categories that presets are stored under; each one has its own branch in
		/// FindWhatGroupNeeds.
		/// </summary>
		public enum LOOT_TYPE
		{
			MEDICINE,
			FOOD,
			WEAPON,
			STRESS,
			RANDOM,
			ONE_TIME
		}

        /// <summary>
        /// For each loot type, maps difficulty ranges to item ID lists. An ID repeated in a list is
        /// more likely to be picked, and it yields that many copies whenever it is picked.
        /// </summary>
        private Dictionary<LOOT_TYPE, Dictionary<RangeU, string[]>> itemsPresets = new Dictionary<LOOT_TYPE, Dictionary<RangeU, string[]>>();

        /// <summary>
        /// Base chance values for each category; FindWhatGroupNeeds adds the group's luck to each
        /// before rolling. maxCellsAmount caps the number of returned items, not grid cells.
        /// </summary>
        private int healthItemsChance = 15;
        private int weaponItemsChance = 1;
        private int foodItemsChance = 15;
        private int stressItemsChance = 5;
        private int randomItemsChance = 10;
        private int maxCellsAmount = 12;
        private int oneTimeItemsChance = 2;

        /// <summary>
        /// IDs of one-time items this generator has already given out; an ID in this set is never
        /// generated again by this instance.
        /// </summary>
        private HashSet<string> foundOneTimeItems = new HashSet<string>();

        public InventoryGenerator()
        {

        }

        /// <summary>
        /// Reads each tuning value by reference into its field; until this runs, the initialisers
        /// above are in effect.
        /// </summary>
        public void LoadParameters( ConfigMap config )
        {
            config.GetInt( "healthItemsChance", ref healthItemsChance );
            config.GetInt( "weaponItemsChance", ref weaponItemsChance );
            config.GetInt( "foodItemsChance", ref foodItemsChance );
            config.GetInt( "stressItemsChance", ref stressItemsChance );
            config.GetInt( "randomItemsChance", ref randomItemsChance );
            config.GetInt( "maxCellsAmount", ref maxCellsAmount );
            config.GetInt( "oneTimeItemsChance", ref oneTimeItemsChance );
        }

        /// <summary>
        /// Parses a comma-separated ID list, trims spaces around each entry, and stores the list
        /// under the given type and range. An empty or missing string is logged and leaves the
        /// presets unchanged. Loading the same type and range again replaces the earlier list.
        /// Example: "bandage, bandage ,pills" stores ["bandage","bandage","pills"].
        /// </summary>
        public void LoadPresets(ConfigMap config, string key, LOOT_TYPE type, RangeU range)
        {
            string arrStr = string.Empty;
            config.GetString(key, ref arrStr);

            if (string.IsNullOrEmpty(arrStr))
            {
                RDEBUG.LOG("Coudn't load {0} preset for items generator", key);
                return;
            }

            string[] arr = arrStr.Split(',');

            for( int i = 0; i < arr.Length; ++i )
                arr[i] = arr[i].TrimStart(' ').TrimEnd(' ');

            if (!itemsPresets.ContainsKey(type))
            {
                itemsPresets.Add(type, new Dictionary<RangeU, string[]>());
                itemsPresets[type].Add(range, arr);
            } else {
                itemsPresets[type][range] = arr;
            }
        }

		/// <summary>
		/// Returns a width by height grid filled with generated loot; the difficulty selects which
		/// preset ranges apply.
		/// </summary>
		public GridInventory GenerateLootInventory(ushort difficluty, int width = 6, int height = 3, int minItemsAmount = 1)
		{
			GridInventory inventory = new GridInventory(width, height, new Item[0]);

            // Re-generation for minimum amount
			List<Item> items = new List<Item>();
            // Results are gathered until minItemsAmount is reached; it stops early when there is
            // no group or no preset for this difficulty.
            PawnsGroup group = RefugeesGame.GetPlayerGroup();
            do
            {
                // Each pass appends to items, so the final count can exceed minItemsAmount. With
                // no player group, FindWhatGroupNeeds returns an empty list and the loop ends
                // after one pass.
                items.AddRange(FindWhatGroupNeeds(group, difficluty));
            } while (group != null && items.Count < minItemsAmount && HasPresets(difficluty));

            inventory.AddItems(items.ToArray());

			return inventory;
		}

		/// <summary>
		/// Returns newly instantiated items for the group, or an empty list for a null group. Each
		/// loot type is processed only when one of its preset ranges contains the difficulty.
		/// </summary>
		public List<Item> FindWhatGroupNeeds(PawnsGroup group, ushort difficulty)
		{
			List<Item> groupItems = new List<Item>();

			if (group == null)
				return groupItems;

			// Items the group already carries; they are used to cap the number of copies per ID.
			List<Item> thisGroupItems = group.GetAllItems(false);

            RangeU rangeMedicine, rangeWeapon, rangeFood, rangeStress, rangeRandom;

            int luck = 0;
            // The same luck value is added to every category chance below.
            group.GetLuck(ref luck);

            int healthItemsChance = this.healthItemsChance + luck;
            int weaponItemsChance = this.weaponItemsChance + luck;
            int foodItemsChance = this.foodItemsChance + luck;
            int stressItemsChance = this.stressItemsChance + luck;
            int randomItemsChance = this.randomItemsChance + luck;

            int maxCellsAmount = this.maxCellsAmount;

            if ( FindRange( LOOT_TYPE.MEDICINE, difficulty, out rangeMedicine ) )
			{
				string[] medicinePresets = itemsPresets[LOOT_TYPE.MEDICINE][rangeMedicine];
				List<Item> medicItems = new List<Item>();
				
				// One pick is made per pawn, and the group must hold fewer than 3 of the picked
				// ID.
				for( int i = 0; i < group.pawns.Count; ++i )
                {
                    string item = medicinePresets.GetRandom();

                    if (thisGroupItems.GetItems(item).Count < 3)
                    {
                        // When the roll fails, the item is still added for a pawn missing more
                        // than half its health. Example: with max 100 and health 40, 60 is missing
                        // and 60 > 50, so the item is added; with health 60, 40 is missing and 40
                        // ≤ 50, so it is skipped.
                        if (!Common.Random.RandomChance( healthItemsChance ))
                        {
                            if( group.pawns[i].GetValue().health.maxValue -
                                (int)group.pawns[i].GetValue().health <= group.pawns[i].GetValue().health.maxValue / 2 )
                                continue;
						}

						// Adds as many copies as the ID appears in the preset.
						AddItems(medicItems, item, GetSameStringAmount(medicinePresets, item));
                    }
                }

				groupItems.AddRange( medicItems );
			}

			if( FindRange(LOOT_TYPE.WEAPON, difficulty, out rangeWeapon) )
			{
				string[] weaponPreset = itemsPresets[LOOT_TYPE.WEAPON][rangeWeapon];

				if (weaponPreset.Length != 0)
				{
					List<Item> weaponItems = new List<Item>();

					// One pick is made per pawn; it is added only when the group holds fewer than
					// 3 of that ID and the weapon roll succeeds.
					for (int i = 0; i < group.pawns.Count; ++i)
					{
                        string item = weaponPreset.GetRandom();

                        if (thisGroupItems.GetItems(item).Count < 3)
                        {
                            if ( Refugees.Common.Random.RandomChance( weaponItemsChance ) )
                            {
                                AddItems(weaponItems, item, GetSameStringAmount(weaponPreset, item));
                            }
						}
					}

					groupItems.AddRange(weaponItems);
				}	
			}

			if (FindRange(LOOT_TYPE.STRESS, difficulty, out rangeStress))
			{
				string[] stressPreset = itemsPresets[LOOT_TYPE.STRESS][rangeStress];

				if (stressPreset.Length != 0)
				{
					List<Item> stressItems = new List<Item>();

					int targetsCount = 0;
					for (int i = 0; i < group.pawns.Count; ++i)
					{
                        if ((int)group.pawns[i].GetValue().stress > 0)
                        {
                            targetsCount += 1;
                        }
					}

                    // A single roll decides whether any stress items appear. If it succeeds, the
                    // number of picks comes from Common.Random.Range(1, 5), and each pick adds its
                    // preset copies.
                    if (Refugees.Common.Random.RandomChance(stressItemsChance))
                    {
                        int medsSpawned = Common.Random.Range( 1, 5 );
                        int medsIter = 0;

                        while (medsIter++ < medsSpawned) {

                            string item = stressPreset.GetRandom();
                            AddItems(stressItems, item, GetSameStringAmount(stressPreset, item));

                        }
                    }

					groupItems.AddRange(stressItems);
				}
			}

			if (FindRange(LOOT_TYPE.FOOD, difficulty, out rangeFood))
			{
				string[] foodPreset = itemsPresets[LOOT_TYPE.FOOD][rangeFood];

				if (foodPreset.Length != 0)
				{
					List<Item> foodItems = new List<Item>();

					int requiredCalories = 0;
					for (int i = 0; i < group.pawns.Count; ++i)
					{
                        // Sums the hunger value of every pawn.
                        requiredCalories += (int)group.pawns[i].GetValue().hunger;
                    }

					// (req - curs) result depends on hunger
					List<Item> allFoodItems = thisGroupItems.GetAllItemsOfType(TAGS.FOOD);

					int totalCurrentCalories = 0;
					for (int i = 0; i < allFoodItems.Count; ++i)
					{
						int cal;
						// Only food items that have a caloric property count toward the carried
						// total.
						if (allFoodItems[i].properties.GetValue(PROPERTIES.CALORIC_ID, out cal))
							totalCurrentCalories += cal;
					}

					// Food spawns on a successful roll, or without one when carried calories reach
					// the summed hunger. Example: hunger 30 + 40 = 70 with 80 carried calories
					// gives -10, so food is generated.
					if (Common.Random.RandomChance(foodItemsChance) || requiredCalories - totalCurrentCalories <= 0)
					{
                        int medsSpawned = Common.Random.Range( 2, 10 );
                        int medsIter = 0;

                        while (medsIter++ < medsSpawned) {

                            string item = foodPreset.GetRandom();
                            AddItems(foodItems, item, GetSameStringAmount(foodPreset, item));

                        }
					}

					groupItems.AddRange(foodItems);
				}
            }

            if (FindRange(LOOT_TYPE.RANDOM, difficulty, out rangeRandom) )
            {
                string[] randomPreset = itemsPresets[LOOT_TYPE.RANDOM][rangeRandom];

                // One roll gates the whole category. Then up to Range(0, 5) picks are made, each
                // skipped if the group already holds 3 of that ID; kept items go straight into
                // groupItems.
                if( Common.Random.RandomChance( randomItemsChance ) && randomPreset.Length != 0 )
                {
                    int loot = Common.Random.Range(0, 5);
                    int lootIter = 0;

                    while (lootIter++ < loot)
                    {
                        int itemIndex = Common.Random.Range(0, randomPreset.Length);
                        if (ItemsUtility.GetItems(thisGroupItems, randomPreset[itemIndex]).Count < 3)
                        {
                            string item = randomPreset[itemIndex];
                            AddItems(groupItems, item, GetSameStringAmount(randomPreset, item));
                        }
                            
                    }
                }
            }

            // one time unique items
            if (FindRange(LOOT_TYPE.ONE_TIME, difficulty, out rangeRandom))
            {
                string[] randomPreset = itemsPresets[LOOT_TYPE.ONE_TIME][rangeRandom];

                // Uses oneTimeItemsChance.
                if (Common.Random.RandomChance(oneTimeItemsChance) && randomPreset.Length != 0)
                {
                    int loot = Common.Random.Range(0, 5);
                    int lootIter = 0;

                    while (lootIter++ < loot)
                    {
                        int itemIndex = Common.Random.Range(0, randomPreset.Length);
                        // A one-time ID is skipped if the group already carries one or if this
                        // generator has handed it out before.
                        if (ItemsUtility.GetItems(thisGroupItems, randomPreset[itemIndex]).Count < 1)
                        {
                            string item = randomPreset[itemIndex];

                            if (foundOneTimeItems.Contains(item))
                                continue;

                            AddItems(groupItems, item, GetSameStringAmount(randomPreset, item));
                            // Recorded so that later picks in this loop, and later calls, skip
                            // this ID.
                            foundOneTimeItems.Add(item);
                        }
                    }
                }
            }

            // compress items
            while( groupItems.Count > maxCellsAmount )
            {
                // Removes a random item and deletes its entity until at most maxCellsAmount
                // remain, trimming across all categories. Example: with 15 items and a maximum of
                // 12, three removals happen.
                int rem = Refugees.Common.Random.Range(0, groupItems.Count);

                Item obj = groupItems[rem];
                groupItems.RemoveAt(rem);
                EntityManager.DeleteInstance(obj);
            }



            return groupItems;
		}		
		/* Helper functions */
		private bool HasPresets(ushort difficulty)
		{
			// True when any loot type has a non-empty preset for this difficulty;
			// GenerateLootInventory stops repeating when none does.
			foreach (LOOT_TYPE type in itemsPresets.Keys)
			{
				RangeU range;
				if (FindRange(type, difficulty, out range) && itemsPresets[type][range].Length != 0)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Returns the first stored range that contains diff; if ranges overlap, the one the
		/// dictionary enumerates first wins. On false, range is left at its default.
		/// </summary>
		private bool FindRange(LOOT_TYPE type, ushort diff, out RangeU range)
		{
            range = new Common.Types.RangeU();

			if (!itemsPresets.ContainsKey(type))
				return false;

			var enumerator = itemsPresets[type].Keys.GetEnumerator();
			while (enumerator.MoveNext()) {
				if (RangeUtil.IsInRange(enumerator.Current, diff))
				{
					range = enumerator.Current;
					return true;
				}
			}
			
			return false;
		}

        /// <summary>
        /// Instantiates amount new entities with the given ID and appends them; an amount of 0 adds
        /// nothing.
        /// </summary>
        private static void AddItems(List<Item> list, string key, int amount)
        {
            int sizing = 0;
            while (sizing++ < amount)
            {
                Item item = EntityManager.Instantiate<Item>(key);
                list.Add(item);
            }
        }

        /// <summary>
        /// Counts exact matches of key. For example, ["a","a","b"] with "a" gives 2.
        /// </summary>
        private int GetSameStringAmount( string[] array, string key )
        {
            int amt = 0;
            for (int i = 0; i < array.Length; ++i)
            {
                if( array[i] == key )
                {
                    ++amt;
                }
            }

            return amt;
        }
    }
}
