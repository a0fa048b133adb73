/*
 * Passive item effect that, when the loot chance value is requested, adds the item's own loot
 * chance property to it, so 20 plus 5 gives 25.
 */
using Refugees.Game.Entities;
using Refugees.EditorAttributes;
using PT = Refugees.Game.PROPERTIES;

[HelpWindowItem("Passive Item's skills", "Increases incoming loot chance")]
public class Loot_Chance_Increaser : Item_Passive_Action
{
    public override void Apply<T>(Item item, PawnsGroup group, string type, ref T value)
    {
        if (type != PT.LOOT_CHANCE_ID)
            return;

        int loot_chance = item.properties.GetPropertyValue<int>(PT.LOOT_CHANCE_ID);

        int value_int = cast_obj<int>(value);

        value_int = value_int + loot_chance;

        value = cast_obj<T>(value_int);
    }
}
