/*
 * Applies daily hunger on each NEW_DAY world event. Every pawn of the player group with hunger
 * left loses hungerLose hunger, while each pawn already at zero hunger loses healthLose health
 * instead. Both amounts come from the gameplay config at activation. If any pawn is starving the
 * group is stopped, and didStop limits that to a single Stop call until a day passes with no
 * starving pawn.
 */
using Refugees.Common.Abstract;
using Refugees.Common.Events;
using Refugees.Game;
using Refugees.Game.Entities;
using Refugees.Game.Controllers;
using Refugees.Config;

public class HungerRule : Rule, IListener
{
    private bool didStop;

    // Rules
    private int hungerLose = 1;
    private int healthLose = 10;

    public HungerRule() { }

    public override void Activate()
    {
        base.Activate();
        // The defaults of 1 hunger and 10 health apply when the config map is missing.
        ConfigMap map = CONFIG_LOADER.GAMEPLAY_CONFIG;
        if (map != null)
        {
            map.GetInt("hungerRule_hungerLose", ref hungerLose);
            map.GetInt("hungerRule_healthLose", ref healthLose);
        }

        MessageSystem.RegisterListener(EVENT_GROUPS.WORLD_EVENT_GROUP, this);
    }

    public override void Deactivate()
    {
        base.Deactivate();
        MessageSystem.UnregisterListener(EVENT_GROUPS.WORLD_EVENT_GROUP, this);
    }

    public void OnNotify(EventID ev)
    {
        if(ev == EVENTS.NEW_DAY)
        {
            PawnsGroup playerGroup = RefugeesGame.GetPlayerGroup();
            if (playerGroup == null)
            {
                return;
            }

            bool needCamp = false;
            foreach(Pawn pawn in playerGroup.pawns)
            {
                if ((int)pawn.hunger != 0)
                {
                    pawn.TakeHunger(new HungerChangeInfo(hungerLose));
                }
                else
                {
                    // A single pawn at zero hunger is enough to stop the whole group.
                    needCamp = true;
                    pawn.TakeHealth(new HealthChangeInfo(healthLose));
                }
            }

            if (needCamp)
            {
                if (!didStop)
                {
                    WorldPGManager manager = WorldPGManager.instance;
                    if (manager != null && manager.ControllerExist(playerGroup.InstanceID))
                    {
                        WPGController controller = manager.GetController(playerGroup.InstanceID);
                        controller.groupComponent.Stop();
                    }
                    didStop = true;
                }
            }
            else
            {
                if (didStop)
                {
                    didStop = false;
                }
            }

            // The UI is refreshed after every NEW_DAY, whether or not anything changed.
            MessageSystem.Notify(EVENT_GROUPS.UI_EVENT_GROUP, EVENTS.UI_REFRESH);
        }
    }
}
