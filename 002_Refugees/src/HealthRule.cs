/*
 * Removes dead pawns from the player group on every world event except UI_REFRESH. When some pawns
 * died but others survive, it queues the player_pawns_death trigger along with a funeral sprite
 * chosen by the survivor and death counts.
 */
using Refugees.Common.Abstract;
using Refugees.Common.Events;
using Refugees.Common.Types;
using Refugees.Game;
using Refugees.Game.Entities;

public class HealthRule : Rule, IListener
{
    public HealthRule() { }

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
        if(ev == EVENTS.UI_REFRESH)
        {
            return;
        }

        PawnsGroup playerGroup = RefugeesGame.GetPlayerGroup();
        if (playerGroup == null)
        {
            return;
        }

        int killed = 0;
        int aliveBefore = playerGroup.pawns.Count;
        for (int i = 0; i < playerGroup.pawns.Count; i++)
        {
            Pawn pawn = playerGroup.pawns[i];
            if ((int)pawn.health == 0)
            {
                // Decrementing i after RemoveAt makes the loop re-read the pawn that slid into the
                // removed slot.
                playerGroup.pawns.RemoveAt(i--);
                killed++;
            }
        }

        // Nothing is queued when no pawn remains.
        if (killed != 0 && playerGroup.pawns.Count != 0)
        {
            // For 4 pawns of which 1 died, the path ends in funeral_3_1.
            string spritePath = string.Format("Sprites/Events/funeral_{0}_{1}", aliveBefore - killed, killed);
            ValuesStorage.Main.SetString("FUNERAL_SPRITE", spritePath);

            ActionsHighway.PushAction(new TriggersAction(TriggersAction.TriggerActionType.invoke_new, (SStringProperty)"player_pawns_death"), null);

            MessageSystem.Notify(Refugees.Common.Events.EventGroup.NULL, Refugees.Game.EVENTS.UI_REFRESH);
        }
    }
}
