/*
 * Counts world GAME_MOVE events and turns every CONSTANTS.DAY_MOVES_LENGTH of them into a new day.
 * On each new day the session advances, each PawnsGroup entity gets OnNewDay, and the UI is told
 * to refresh. The running count is saved and loaded with the rule, so a partly elapsed day
 * survives a save.
 */
using System.Collections.Generic;
using Refugees.Common.Abstract;
using Refugees.Common.Events;
using Refugees.Game;
using Refugees.Game.Entities;

public class DaysRule : Rule, IListener
{
    private int daysCount;

    public DaysRule() { }

    public override void Activate()
    {
        base.Activate();
        MessageSystem.RegisterListener(EVENT_GROUPS.WORLD_EVENT_GROUP, this);
    }

    public override void Deactivate()
    {
        base.Deactivate();
        MessageSystem.UnregisterListener(EVENT_GROUPS.WORLD_EVENT_GROUP, this);
    }

    public void OnNotify(EventID ev)
    {
        if (ev == EVENTS.GAME_MOVE)
        {
            // The count is incremented before the modulo, so the day ends on the move that brings
            // it to a multiple of the length; resetting it to zero keeps it from growing.
            if (++daysCount % CONSTANTS.DAY_MOVES_LENGTH == 0)
            {
                daysCount = 0;
                RefugeesGame.GetCurrentSession().NewDay();

                List<PawnsGroup> groups = EntityManager.GetAllInstance<PawnsGroup>();
                foreach (PawnsGroup group in groups)
                {
                    group.OnNewDay(null);
                }

                MessageSystem.Notify(EVENT_GROUPS.UI_EVENT_GROUP, EVENTS.UI_REFRESH);
            }
        }
    }

    public override void OnSerialize(FastSerialization.SMAP map)
    {
        base.OnSerialize(map);

        map.Ints["daysCount"] = daysCount;
    }

    public override void OnDeserialize(FastSerialization.SMAP map)
    {
        base.OnDeserialize(map);

        daysCount = map.Ints["daysCount"];
    }
}
