/*
 * Passive item effect for heal events: it scales the incoming heal by a fraction stored on the
 * item, so heal 20 with 0.5 becomes 30.
 */
using Refugees.Game.Entities;
using Refugees.EditorAttributes;
using Refugees.Common;
using PT = Refugees.Game.PROPERTIES;
using EVENTS = Refugees.Game.EVENTS;

[HelpWindowItem("Passive Item's skills", "Decreases cost for items in the store")]
public class Heal_Increaser : Item_Passive_Action
{
    public override void Apply<T>(Item item, PawnsGroup group, string type, ref T value)
    {
        if (type != EVENTS.HEAL)
            return;
        
        float heal_improvement = item.properties.GetPropertyValue<float>(PT.HEAL_ID);

        int heal_value = cast_obj<int>(value);

        // The product is truncated before it is added, so 15 with 0.3 adds 4, giving 19.
        heal_value = heal_value + (int)((heal_value) * heal_improvement);

        value = cast_obj<T>(heal_value);
    }
}
