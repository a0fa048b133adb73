/*
 * Cooking result values; a copy of the struct shares the same foundItems list.
 */
using Refugees.Game.Entities;
using System.Collections.Generic;

namespace Refugees.Game
{
    public struct CookInfo
    {
        public int energyConsumed;
        public List<Item> foundItems;
        public int caloriesConsumed;
        public int targetCaloriesAmount;
    }

}
