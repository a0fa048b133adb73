/*
 * Passive item effect run on each game move: if the item has a heal property, every pawn in the
 * group gets that flat amount added as health.
 */
using Refugees.Game;
using Refugees.Game.Entities;
using Refugees.EditorAttributes;

using PT = Refugees.Game.PROPERTIES;
using EVENTS = Refugees.Game.EVENTS;
using TAGS = Refugees.Game.TAGS;

[HelpWindowItem("Passive Item's skills", "Increases group health every day")]
public class New_Day_Health : Item_Passive_Action
{
    public override void Apply<T>(Item item, PawnsGroup group, string type, ref T value)
    {
        if (type != EVENTS.GAME_MOVE)
            return;

        // Without a heal property the effect does nothing, and the passed value is never read or
        // changed.
        if (!item.properties.HasProperty(PT.HEAL_ID))
            return;

        int heal_flat = item.properties.GetPropertyValue<int>(PT.HEAL_ID);
        foreach (EntityPtr<Pawn> pawn_ptr in group.pawns)
        {
            Pawn pawn = pawn_ptr.GetValue();
            pawn.AddHealth(new HealthChangeInfo(heal_flat));
        }
    }
}
