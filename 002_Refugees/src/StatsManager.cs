/// <summary>
/// Starts the statistic recorders and the counters that record into ValuesStorage.
/// </summary>
public static class StatsManager
{
    static BattleCounter s_battleCounter;
    static HealCounter s_healCounter;

    public static void Init()
    {
        Statistic.Init<PlayerStatisticRecorder>();

        if (s_battleCounter == null)
        {
            s_battleCounter = new BattleCounter();
            s_battleCounter.Activate();
        }

        if (s_healCounter == null)
        {
            s_healCounter = new HealCounter();
            s_healCounter.Activate();
        }
    }
}
