/*
 * Registers for battle and game-mode events while active and unregisters from both groups on
 * deactivation. Its OnNotify has an empty body, so receiving events changes no game state.
 */
using Refugees.Common.Abstract;
using Refugees.Common.Events;
using Refugees.Config;
using Refugees.Game;
using Refugees.Game.Entities;

public class ExpirienceRule : Rule, IListener
{
    private bool gaindXP;
    private int gainedXP;

    private bool didLevelup;
    private int newLevel;

    public ExpirienceRule() { }

    public override void Activate()
    {
        base.Activate();
        MessageSystem.RegisterListener(EVENT_GROUPS.BATTLE_EVENT_GROUP, this);
        MessageSystem.RegisterListener(EVENT_GROUPS.GAME_MODE_EVENT_GROUP, this);
    }

    public override void Deactivate()
    {
        base.Deactivate();
        MessageSystem.UnregisterListener(EVENT_GROUPS.BATTLE_EVENT_GROUP, this);
        MessageSystem.UnregisterListener(EVENT_GROUPS.GAME_MODE_EVENT_GROUP, this);
    }

    public void OnNotify(EventID ev)
    {
    }
}
