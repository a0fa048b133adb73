/// <summary>
/// Counts heals. Between Activate and Deactivate it listens to the game-mode event group, and each
/// HEAL event reads the stored integer under its key and writes it back plus one.
/// </summary>
public class HealCounter : GameListener
{
    public override void Activate()
    {
        base.Activate();
        MessageSystem.RegisterListener(Refugees.Game.EVENT_GROUPS.GAME_MODE_EVENT_GROUP, this);
    }
    public override void Deactivate()
    {
        base.Deactivate();
        MessageSystem.UnregisterListener(Refugees.Game.EVENT_GROUPS.GAME_MODE_EVENT_GROUP, this);
    }

    public override void OnNotify(Refugees.Common.Events.EventID ev)
    {
        if (ev == Refugees.Game.EVENTS.HEAL)
            ValuesStorage.Main.SetInt("HEAL_COUNT_ID", ValuesStorage.Main.GetInt("HEAL_COUNT_ID") + 1);
    }
}
