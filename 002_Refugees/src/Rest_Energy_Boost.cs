/*
 * Passive item effect for camp resting: it doubles both the energy and the stress restored in the
 * rest info, so 5 energy and 3 stress become 10 and 6.
 */
using Refugees.Game;
using Refugees.Game.Entities;
using Refugees.EditorAttributes;
using EVENTS = Refugees.Game.EVENTS;

[HelpWindowItem("Passive Item's skills", "Increases incoming energy and stress value while resting")]
public class Rest_Energy_Boost : Item_Passive_Action
{
    public override void Apply<T>(Item item, PawnsGroup group, string type, ref T value)
    {
        if (type != EVENTS.CAMP_REST)
            return;

        RestInfo restInfo = cast_obj<RestInfo>(value);
        restInfo.energyRestored += restInfo.energyRestored;
        restInfo.stressRestored += restInfo.stressRestored;
        value = cast_obj<T>(restInfo);
    }
}
