/*
 * Passive item effect on cost values: it subtracts the cost divided by the item's trade property,
 * so cost 100 with trade 4 becomes 75 by integer division.
 */
using Refugees.Game.Entities;
using Refugees.EditorAttributes;
using PT = Refugees.Game.PROPERTIES;

[HelpWindowItem("Passive Item's skills", "Decreases cost for items in the store")]
public class Trader_Passive : Item_Passive_Action
{
    public override void Apply<T>(Item item, PawnsGroup group, string type, ref T value)
    {
        if (type != PT.COST_ID)
            return;
        
        int increase = item.properties.GetPropertyValue<int>(PT.TRADE_ID);

        int cost = cast_obj<int>(value);

        cost = cost - (cost / increase);

        value = cast_obj<T>(cost);
    }
}
