/*
 * Hunting values: amount range, success chance, energy cost and found items; copies of the struct
 * share one item list.
 */
using Refugees.Common.Abstract;
using Refugees.Common.Types;
using Refugees.Game.Entities;
using System.Collections.Generic;

namespace Refugees.Game
{
    public struct HuntInfo
    {
        public int minAmount;
        public int maxAmount;
        public int successChance;
        public List<Item> foundItems;
        public int energyCost;
    }


}
