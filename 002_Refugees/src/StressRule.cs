/*
 * Raises stress events for the player group as it moves and adds stress while the group has no
 * energy. On each PLAYER_MOVED, a move counter gates the event roll. When a roll succeeds and the
 * group has at least two pawns, the first pawn with stress of at least STRESS_MIN is picked and
 * another random pawn is chosen as its partner. The group is then stopped and three actions are
 * queued: store the partner id, store the pawn id, and invoke a trigger that GetTriggerForPawn
 * picks from the pawn's stress tier.
 */
using System;
using System.Collections.Generic;
using Refugees.Common.Abstract;
using Refugees.Common.Events;
using Refugees.Common.Types;
using Refugees.Game;
using Refugees.Game.Entities;
using Refugees.Game.Controllers;
using Refugees.Config;

public class StressRule : Rule, IListener
{
    private int movesCounter;
    // RULES VARIABLES
    private int movesThreshold = 3;
    private int stressAmount = 5;
    /// <summary>
    /// Only this value is read from the gameplay config; movesThreshold and stressAmount keep their
    /// defaults.
    /// </summary>
    private int stressEventChance = 30;

    private readonly int STRESS_MIN = 30;
    private readonly int STRESS_MID = 60;
    private readonly int STRESS_MAX = 100;

    /// <summary>
    /// Recent picks from the lowest tier, oldest first, used to avoid repeating those events.
    /// </summary>
    private List<string> _usedStressEventsMin = new List<string>();

    private readonly string[] STRESS_EVENTS_MIN = new string[]
    {
        "stress_event_01_01",
        "stress_event_01_02",
        "stress_event_01_03"
    };

    private readonly string[] STRESS_EVENTS_MID = new string[]
    {
        "stress_event_02_01",
        "stress_event_02_02"
    };

    private readonly string[] STRESS_EVENTS_MAX = new string[]
    {
        "stress_event_03_01",
        "stress_event_03_02"
    };

    public StressRule() { }

    public override void Activate()
    {
        base.Activate();

        if(CONFIG_LOADER.GAMEPLAY_CONFIG != null)
        {
            CONFIG_LOADER.GAMEPLAY_CONFIG.GetInt("stress_eventChance", ref stressEventChance);
        }

        MessageSystem.RegisterListener(EVENT_GROUPS.WORLD_EVENT_GROUP, this);
    }

    public override void Deactivate()
    {
        base.Deactivate();
        MessageSystem.UnregisterListener(EVENT_GROUPS.WORLD_EVENT_GROUP, this);
    }

    private string GetTriggerForPawn(Pawn pawn)
    {
        string result;
        if ((int)pawn.stress == STRESS_MAX)
        {
            result = STRESS_EVENTS_MAX.GetRandom();
        }
        else if((int)pawn.stress >= STRESS_MID)
        {
            result = STRESS_EVENTS_MID.GetRandom();
        }
        else if((int)pawn.stress >= STRESS_MIN)
        {
            bool remove_last = false;
            // Once all three names have been used, the middle entries are dropped and the oldest
            // is removed after the draw, so picks cycle without an immediate repeat. Starting
            // empty, draws give a, b and c; then [a,c] excludes all but b, leaving [c,b].
            if (_usedStressEventsMin.Count == STRESS_EVENTS_MIN.Length)
            {
                remove_last = true;
                _usedStressEventsMin.RemoveRange(1, _usedStressEventsMin.Count - 2);
            }

            do
            {
                result = STRESS_EVENTS_MIN.GetRandom();
            } while (_usedStressEventsMin.Contains(result));

            if (remove_last)
            {
                _usedStressEventsMin.RemoveAt(0);
            }
            _usedStressEventsMin.Add(result);
        }
        else
        {
            // OnNotify calls this only for pawns at STRESS_MIN or above.
            throw new Exception("Pawn's stress is less then min");
        }

        return result;
    }

    public void OnNotify(EventID ev)
    {
        if(ev == EVENTS.PLAYER_MOVED)
        {
            PawnsGroup playerGroup = RefugeesGame.GetPlayerGroup();

            if (playerGroup == null || playerGroup.pawns.Count == 0)
            {
                return;
            }

            // The roll is made before the counter moves. Counter values 0 to 3 give no chance,
            // while value 4 allows the roll and resets the counter, so an event can come at most
            // once every five moves.
            bool needEvent = Refugees.Common.Random.RandomChance(stressEventChance, 100) && movesCounter > movesThreshold;

            if (movesCounter++ > movesThreshold)
            {
                movesCounter = 0;
            }

            if (needEvent && playerGroup.pawns.Count > 1)
            {
                foreach (Pawn pawn in playerGroup.pawns)
                {
                    if ((int)pawn.stress >= STRESS_MIN && needEvent)
                    {
                        string pawnID = pawn.InstanceID;
                        if (playerGroup.pawns.Count > 1)
                        {
                            PawnsGroup group = RefugeesGame.GetPlayerGroup();
                            Pawn other = null;
                            do
                            {
                                // Redraws until a pawn other than the stressed one comes up; the
                                // check above ensures there are at least two pawns.
                                other = (Pawn)group.pawns.GetRandom();
                            } while (other == pawn);

                            ActionsHighway.PushAction(new PushVoidAction(() =>
                            {
                                ValuesStorage.Main.SetString("OTHER_PLAYER_PAWN", other.InstanceID);
                            }), null);
                        }

                        WorldPGManager manager = WorldPGManager.instance;
                        if (manager != null && manager.ControllerExist(playerGroup.InstanceID))
                        {
                            WPGController controller = manager.GetController(playerGroup.InstanceID);
                            controller.groupComponent.Stop();
                        }

                        ActionsHighway.PushAction(new PushVoidAction(() =>
                        {
                            ValuesStorage.Main.SetString("PAWN_ID", pawnID);
                        }), null);

                        // The trigger name is chosen as soon as this action is created, whereas
                        // the two ids are written by the queued actions when they run.
                        ActionsHighway.PushAction(new TriggersAction(TriggersAction.TriggerActionType.invoke_new, (SStringProperty)GetTriggerForPawn(pawn)), null);

                        break;
                    }
                }
            }

            // Each move taken at zero energy adds stressAmount stress to every pawn.
            if ((int)playerGroup.energy == 0)
            {
                foreach (Pawn pawn in playerGroup.pawns)
                {
                    pawn.AddStress(new StressChangeInfo(stressAmount));
                }
            }

            MessageSystem.Notify(EVENT_GROUPS.UI_EVENT_GROUP, EVENTS.UI_REFRESH);
        }
    }
}
