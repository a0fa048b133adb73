/// <summary>
/// Counts battles entered and battles won. Between Activate and Deactivate it listens to the
/// game-mode event group. Each ENTER_BATTLE or WIN_BATTLE event reads its counter from
/// ValuesStorage.Main and stores it back one higher. Other events are ignored.
/// </summary>
public class BattleCounter : GameListener {
    const string BATTLE_COUNTER_ID = "battle_count_id";
    const string WIN_BATTLE_COUNTER_ID = "battle_win_count_id";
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
        if (ev == Refugees.Game.EVENTS.WIN_BATTLE)
            ValuesStorage.Main.SetInt(WIN_BATTLE_COUNTER_ID, ValuesStorage.Main.GetInt(WIN_BATTLE_COUNTER_ID) + 1);
        else if (ev == Refugees.Game.EVENTS.ENTER_BATTLE)
            ValuesStorage.Main.SetInt(BATTLE_COUNTER_ID, ValuesStorage.Main.GetInt(BATTLE_COUNTER_ID) + 1);
    }
}
