/*
 * Rolls for a random trigger event when the player group steps onto a new world tile. On
 * PLAYER_MOVED, moves are rejected while the action queue is busy. Check also rejects a repeat of
 * the last location, city and generated-event tiles, marked tiles and tiles shared with another
 * living group. Moves that pass roll eventChance percent. GetRandomEvent then draws from the
 * configured event names without repeats until all have been used, and a drawn event that differs
 * from the previous one stops the group and invokes a new instance of that trigger.
 */
using Refugees.Common.Abstract;
using Refugees.Common.Events;
using Refugees.Common.Types;
using Refugees.Game;
using Refugees.Game.Controllers;
using Refugees.Game.Entities;
using System.Collections.Generic;

namespace Refugees.Game.Rules
{
    public class RandomEventsRule : Rule, IListener
    {
        /// <summary>
        /// A percent chance out of 100, 15 unless the gameplay config overrides it.
        /// </summary>
        private int eventChance = 15;
        private string[] events;
        private HashSet<string> usedEvents = new HashSet<string>();
        private string lastEvent;
        private IntVector2 lastPlayerLocaiton;

        /// <summary>
        /// The config is read only on the first activation, so later Activate calls keep the loaded
        /// values.
        /// </summary>
        private bool loaded;

        public RandomEventsRule() { }

        public override void Activate()
        {
            base.Activate();
            if(!loaded)
            {
                CONFIG_LOADER.GAMEPLAY_CONFIG.GetInt("randomEvents_eventChance", ref eventChance);
                string eventsList = string.Empty;
                CONFIG_LOADER.GAMEPLAY_CONFIG.GetString("randomEvents_events", ref eventsList);
                events = eventsList.SplitAndTrimBegingAndEnd(",".ToCharArray(), " ".ToCharArray());
                loaded = true;
            }

            MessageSystem.RegisterListener(EVENT_GROUPS.WORLD_EVENT_GROUP, this);
        }

        public override void Deactivate()
        {
            base.Deactivate();
            MessageSystem.UnregisterListener(EVENT_GROUPS.WORLD_EVENT_GROUP, this);
        }

        private string GetRandomEvent()
        {
            // Once every configured name has been drawn, the history resets; with events a, b and
            // c, all three are drawn once in some order before any can recur.
            if (usedEvents.IsSupersetOf(events))
            {
                usedEvents.Clear();
            }

            string result;
            // With at least one configured name, the reset above leaves an unused name for this
            // loop to find.
            do
            {
                result = events.GetRandom();
            } while (usedEvents.Contains(result));

            usedEvents.Add(result);

            return result;
        }

        public void OnNotify(EventID ev)
        {
            if(ev == EVENTS.PLAYER_MOVED)
            {
                if (!ActionsHighway.IsEmpty())
                {
                    return;
                }

                PawnsGroup playerGroup = RefugeesGame.GetPlayerGroup();
                if(playerGroup == null)
                {
                    return;
                }

                IntVector2 playerLocation = playerGroup.woldLocation;
                if (Check(playerLocation))
                {
                    if (Refugees.Common.Random.RandomChance(eventChance, 100))
                    {
                        string eventName = GetRandomEvent();
                        // After a reset the first draw can equal the last event; in that case
                        // nothing fires, but lastEvent is still updated.
                        if(eventName != lastEvent)
                        {
                            WorldPGManager manager = WorldPGManager.instance;
                            if(manager != null)
                            {
                                WPGController controller = manager.GetController(playerGroup.InstanceID);
                                controller.groupComponent.Stop();
                            }

                            Trigger new_event = TriggersManager.GetTriggerAsNew(eventName);
                            new_event.Invoke();
                        }

                        lastEvent = eventName;
                    }
                }
                // Updated on each handled move, including moves that rolled no event, so staying
                // on a tile is not treated as a new step; the early returns above leave it
                // unchanged.
                lastPlayerLocaiton = playerLocation;
            }
        }

        private bool Check(IntVector2 playerLocation)
        {
            if (playerLocation == lastPlayerLocaiton)
            {
                return false;
            }

            if (!ActionsHighway.IsEmpty())
            {
                return false;
            }

            World world = RefugeesGame.GetWorld();
            MapInfo map = world.map;
            TileInfo tile = map.GetTileInfoAt(playerLocation);
            if (tile != null && tile.tags != null)
            {
                if (tile.tags.Contains(TAGS.GENERATED_EVENT) || tile.tags.Contains(TAGS.CITY))
                {
                    return false;
                }
            }

            for (int i = 0; i < world.marks.Count; i++)
            {
                if (world.marks[i] != null && (IntVector2)world.marks[i].location == playerLocation)
                {
                    return false;
                }
            }

            List<PawnsGroup> groups = EntityManager.GetAllInstance<PawnsGroup>();
            for (int i = 0; i < groups.Count; i++)
            {
                PawnsGroup group = groups[i];
                if (group != RefugeesGame.GetPlayerGroup() &&
                    PawnsGroupUtility.IsAlive(group) && (IntVector2)group.woldLocation == playerLocation)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
