/*
 * Passive item effect run on each game move: if the item carries a stress property, each pawn in
 * the group has TakeStress called with that flat amount.
 */
using Refugees.Game;
using Refugees.Game.Entities;
using Refugees.EditorAttributes;

using PT = Refugees.Game.PROPERTIES;
using EVENTS = Refugees.Game.EVENTS;
using TAGS = Refugees.Game.TAGS;

[HelpWindowItem("Passive Item's skills", "Decreases group's stress every move")]
public class New_Day_Stress : Item_Passive_Action
{
    public override void Apply<T>(Item item, PawnsGroup group, string type, ref T value)
    {
        if (type != EVENTS.GAME_MOVE)
            return;

        // Without a stress property the effect does nothing, and the passed value is never read or
        // changed.
        if (!item.properties.HasProperty(PT.STRESS_ID))
            return;

        int relax_flat = item.properties.GetPropertyValue<int>(PT.STRESS_ID);
        foreach (EntityPtr<Pawn> pawn_ptr in group.pawns)
        {
            Pawn pawn = pawn_ptr.GetValue();
            pawn.TakeStress(new StressChangeInfo(relax_flat));
        }
    }
}
