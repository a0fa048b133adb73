/*
 * Passive item effect for the pawn-take-health event: it adds the item's defense property to the
 * incoming amount, so 10 with defense 3 becomes 13; other event types leave the value untouched.
 */
using Refugees.Game.Entities;
using Refugees.EditorAttributes;

using PT = Refugees.Game.PROPERTIES;
using EVENTS = Refugees.Game.EVENTS;
using TAGS = Refugees.Game.TAGS;

[HelpWindowItem("Passive Item's skills", "Decreases recevied damdage")]
public class Bulletproof_West : Item_Passive_Action
{
    public override void Apply<T>(Item item, PawnsGroup group, string type, ref T value)
    {
        if (type != EVENTS.PAWN_TAKE_HEALTH)
            return;

        int defense = item.properties.GetPropertyValue<int>(PT.DEFENSE_ID);
        int damageI = cast_obj<int>(value);
        damageI += defense;

        value = cast_obj<T>(damageI);
    }
}
