/*
 * Passive item effect for camp cooking: it takes the cook info passed in, removes half of its
 * consumed energy, so 10 energy becomes 5, then hands the info back.
 */
using Refugees.Game;
using Refugees.Game.Entities;
using Refugees.EditorAttributes;
using EVENTS = Refugees.Game.EVENTS;

[HelpWindowItem("Passive Item's skills", "Deacreses incoming cook energy by half of incoming value")]
public class Camp_Cook_Saver : Item_Passive_Action
{
    public override void Apply<T>(Item item, PawnsGroup group, string type, ref T value)
    {
        if (type != EVENTS.CAMP_COOK)
            return;

        CookInfo cookInfo = cast_obj<CookInfo>(value);
        cookInfo.energyConsumed -= cookInfo.energyConsumed / 2;
        value = cast_obj<T>(cookInfo);
    }
}
