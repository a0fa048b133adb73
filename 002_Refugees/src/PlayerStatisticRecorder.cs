/*
 * Statistic recorder that listens to world events while it is active and, on each new day, logs
 * the difficulty level computed for the player's group.
 */
using Refugees.Common.Events;

using Refugees.Game;
public class PlayerStatisticRecorder : Statistic.StatisticRecorder, Refugees.Common.Abstract.IListener
{
    public override void Activate()
    {
        MessageSystem.RegisterListener(EVENT_GROUPS.WORLD_EVENT_GROUP, this);
    }
    public override void Deactivate()
    {
        MessageSystem.UnregisterListener(EVENT_GROUPS.WORLD_EVENT_GROUP, this);
    }

    public void OnNotify(EventID ev)
    {
        if (ev == EVENTS.NEW_DAY)
        {
            DebugConsole.Log(string.Format("Current difficulty level for generation is {0}", DifficultyManager.CalculateDifficulty(RefugeesGame.GetPlayerGroup())));
        }
    }


}
