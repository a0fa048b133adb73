/*
 * Passive item effect that adds the item's luck property to the luck value whenever that value is
 * requested; other requests return the value unchanged.
 */
using Refugees.Game.Entities;
using Refugees.EditorAttributes;
using PT = Refugees.Game.PROPERTIES;

[HelpWindowItem("Passive Item's skills", "Increases incoming luck value")]
public class Luck_Increaser : Item_Passive_Action
{
    public override void Apply<T>(Item item, PawnsGroup group, string type, ref T value)
    {
        if (type != PT.LUCK_ID)
            return;

        int luck_add = item.properties.GetPropertyValue<int>(PT.LUCK_ID);

        int luck = cast_obj<int>(value);
        
        luck = luck + luck_add;

        value = cast_obj<T>(luck);
    }
}
