/*
 * Static entry point for loot: both public methods build one shared inventory generator on first
 * use, loading its parameters and six loot preset families from the gameplay config, then delegate
 * to it. One generates a loot grid for a difficulty, the other lists items the player's group
 * needs.
 */
using Refugees.Entities;
using Refugees.Common.Types;
using Refugees.Config;
using Refugees.Util;
using System.Collections.Generic;


namespace Refugees.Game.Entities
{
    public static class PlayerItemsGenerator
    {
        static private InventoryGenerator generator;
        static private bool loaded = false;
        /// <summary>
        /// Every preset family is registered with the same range, every difficulty (0 to 100): a
        /// difficulty outside all ranges would give no loot.
        /// </summary>
        static Common.Types.RangeU range1 = new Common.Types.RangeU(0, DifficultyManager.MAX_DIFFICULTY);

        private static void Load()
        {
            generator = new InventoryGenerator();
            ConfigMap map = CONFIG_LOADER.GAMEPLAY_CONFIG;
            // With no gameplay config the generator is left without presets, yet loaded is still
            // set, so loading is never retried.
            if (map != null)
            {
                generator.LoadParameters(map);
                generator.LoadPresets(map, "food_0", InventoryGenerator.LOOT_TYPE.FOOD, range1);
                generator.LoadPresets(map, "medicine_0", InventoryGenerator.LOOT_TYPE.MEDICINE, range1);
                generator.LoadPresets(map, "weapon_0", InventoryGenerator.LOOT_TYPE.WEAPON, range1);
                generator.LoadPresets(map, "random_0", InventoryGenerator.LOOT_TYPE.RANDOM, range1);
                generator.LoadPresets(map, "stress_0", InventoryGenerator.LOOT_TYPE.STRESS, range1);
                generator.LoadPresets(map, "one_time_items_0", InventoryGenerator.LOOT_TYPE.ONE_TIME, range1);
            }
            loaded = true;
        }
        
        static public GridInventory GenerateInventory(ushort difficulty, int width, int height, int minItemsAmount)
        {
            // The first call to either method pays the cost of reading the config.
            if (!loaded) Load();
            return generator.GenerateLootInventory(difficulty, width, height, minItemsAmount);
        }

        static public List<Item> FindWhatPlayerNeeds(ushort difficulty)
        {
            if (!loaded) Load();
            // Needs are judged against the player group as RefugeesGame returns it at the moment
            // of the call.
            return generator.FindWhatGroupNeeds(RefugeesGame.GetPlayerGroup(), difficulty);
        }
    }
}
