/*
 * On any notification, inserts one openInventory player action through ActionsHighway.InsertNext
 * if the player group has a pawn with health at or below zero. Activate and Deactivate are empty,
 * so this rule registers for no event group and leaves the active flag kept by Rule untouched.
 */
using Refugees.Common.Abstract;
using Refugees.Common.Events;
using Refugees.Game;
using Refugees.Game.Entities;

public class DeadInventoryRule : Rule, IListener
{

    public DeadInventoryRule() { }

    public override void Activate()
    {
    }

    public override void Deactivate()
    {
    }

    public void OnNotify(EventID ev)
    {
        PawnsGroup playerGroup = RefugeesGame.GetPlayerGroup();
        if(playerGroup == null)
        {
            return;
        }

        for (int i = 0; i < playerGroup.pawns.Count; i++)
        {
            Pawn pawn = playerGroup.pawns[i];
            if ((int)pawn.health <= 0)
            {
                ActionsHighway.InsertNext(new PlayerActions() { actionType = PLAYER_ACTIONS.openInventory }, null);
                // One action is enough however many pawns are down.
                break;
            }
        }
    }
}
