using Refugees.Config;
using Refugees.Util;
using Refugees.Game.Entities;

using UnityEngine;

using PROPERTIES = Refugees.Game.PROPERTIES;

public static class Trading
{
    #region Trading Cost Calculations

    // -1 == error
    /*
    For the sell option ->
    player selling to group
    buyer is group, seller is player
    items are items to buy 
    */
    public static int GetSellCost(PawnsGroup buyer, PawnsGroup seller, params Item[] items)
    {
        // Returns -1 when there are no items. Items without a cost property add nothing.
        if (items == null || items.Length == 0)
            return -1;

        int SummaryValue = 0;
        for (int i = 0; i < items.Length; i++)
        {
            int value;
            if (items[i].properties.GetValue<int>(PROPERTIES.COST_ID, out value))
            {
                // Selling pays half the cost, rounded down, before the buyer's modifiers. For
                // example, 7 becomes 3.
                value = Mathf.FloorToInt(value / 2f);
                buyer.CalculateItemCost(items[i], true, ref value);
                SummaryValue += value;
            }
        }

        return SummaryValue;
    }
    /*
    For the buy option ->
    player buying from group
    buyer is player, seller is group
    items are items to sell
    */
    public static int GetBuyCost(PawnsGroup buyer, PawnsGroup seller, params Item[] items)
    {
        // Returns -1 when there are no items. Buying uses the full cost, then the buyer's
        // modifiers.
        if (items == null || items.Length == 0)
            return -1;

        int SummaryValue = 0;
        for (int i = 0; i < items.Length; i++)
        {
            int value;
            if (items[i].properties.GetValue<int>(PROPERTIES.COST_ID, out value))
            {
                buyer.CalculateItemCost(items[i], false, ref value);
                SummaryValue += value;
            }
        }

        return SummaryValue;
    }
    #endregion
}
