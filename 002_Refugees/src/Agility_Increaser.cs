/*
 * Passive item effect that, when the agility value is requested, adds the item's own agility
 * property to it; requests for any other value pass through unchanged.
 */
using Refugees.Game.Entities;
using Refugees.EditorAttributes;
using PT = Refugees.Game.PROPERTIES;

[HelpWindowItem("Passive Item's skills", "Increases incoming agility")]
public class Agility_Increaser : Item_Passive_Action
{
    public override void Apply<T>(Item item, PawnsGroup group, string type, ref T value)
    {
        if (type != PT.AGILITY_ID)
            return;
        
        int agility_add = item.properties.GetPropertyValue<int>(PT.AGILITY_ID);

        int agility = cast_obj<int>(value);

        agility = agility + agility_add;

        value = cast_obj<T>(agility);
    }
}
