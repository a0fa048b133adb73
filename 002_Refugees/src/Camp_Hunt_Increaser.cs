/*
 * Passive item effect for camp hunting: it raises the hunt info's success chance by half of
 * itself, so a chance of 40 becomes 60; other event types pass through.
 */
using Refugees.Game;
using Refugees.Game.Entities;
using Refugees.EditorAttributes;
using EVENTS = Refugees.Game.EVENTS;

[HelpWindowItem("Passive Item's skills", "Increases incoming hunt success chance while resting")]
public class Camp_Hunt_Increaser : Item_Passive_Action
{
    public override void Apply<T>(Item item, PawnsGroup group, string type, ref T value)
    {
        if (type != EVENTS.CAMP_HUNT)
            return;

        HuntInfo huntInfo = cast_obj<HuntInfo>(value);
        huntInfo.successChance += huntInfo.successChance / 2;
        value = cast_obj<T>(huntInfo);
    }
}
