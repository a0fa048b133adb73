/*
 * Maintains world fractions that spread over map tiles each new day. It wipes out non-player
 * groups standing on those tiles and sometimes fires a danger-level trigger when the player walks
 * into fraction territory. Activate registers the rule for world events, places itself in the
 * world's conquere slot, and reads three comma-separated trigger lists plus a percent chance from
 * the gameplay config. OnNotify then drives everything from NEW_DAY, PAWNS_GROUP_MOVED and
 * PLAYER_MOVED events. lastPlayerLocation is shared between calls so the same tile can't fire
 * twice in a row until the next day resets it. Only the fractions array is saved and restored.
 */
using System;
using System.Collections.Generic;
using FastSerialization;
using Refugees.Config;
using Refugees.Common.Events;
using Refugees.Game;
using Refugees.Game.Entities;
using Refugees.Game.Controllers;
using Refugees.Common.Types;
using Refugees.Common;
using UnityEngine;
using Refugees.Common.Abstract;
using Random = Refugees.Common.Random;

public class WorldConqueror : Rule, IFSSerializable, IListener
{
    /// <summary>
    /// Starts with one fraction whose location list is empty; OnDeserialize replaces the whole
    /// array, so these values stand only until a save is loaded.
    /// </summary>
    public WorldFraction[] fractions = new WorldFraction[] {
		new WorldFraction{ 
        name = "EA",
        id = "electroinc_arts",
        entryPoint = new IntVector2(14, 15),
        locations = new List<IntVector2>(),
        expansionPassSpeed = 0.5f,
        color = new Color(1, 0, 0, 0.5f)
		}
    };

    /// <summary>
    /// Maps each danger level to its pool of trigger ids; a value is null when no gameplay config
    /// was available at activation.
    /// </summary>
    private Dictionary<DangerLevel, string[]> triggers;
    private IntVector2 lastPlayerLocation;
    /// <summary>
    /// Percent chance, out of 100, that a qualifying event fires a trigger; the config value, when
    /// present, overrides this default.
    /// </summary>
    private int triggerChance = 15;

    public override void Activate()
    {
        base.Activate();
        MessageSystem.RegisterListener(EVENT_GROUPS.WORLD_EVENT_GROUP, this);

        if (RefugeesGame.GetWorld().conquere == null)
        {
            RefugeesGame.GetWorld().conquere = this;
        }

        triggers = new Dictionary<DangerLevel, string[]>();

        string[] low = null;
        string[] medium = null;
        string[] high = null;

        ConfigMap gameplayConfig = CONFIG_LOADER.GAMEPLAY_CONFIG;
        if (gameplayConfig != null)
        {
            string rawStringLow = string.Empty;
            // The string starts empty so the split always has input; items are split on commas and
            // stray spaces are trimmed from their ends.
            gameplayConfig.GetString("world_conqueror_low_triggers", ref rawStringLow);
            low = rawStringLow.SplitAndTrimBegingAndEnd(new char[] { ',' }, new char[] { ' ' });

            string rawStringMedium = string.Empty;
            gameplayConfig.GetString("world_conqueror_medium_triggers", ref rawStringMedium);
            medium = rawStringMedium.SplitAndTrimBegingAndEnd(new char[] { ',' }, new char[] { ' ' });

            string rawStringHigh = string.Empty;
            gameplayConfig.GetString("world_conqueror_high_triggers", ref rawStringHigh);
            high = rawStringHigh.SplitAndTrimBegingAndEnd(new char[] { ',' }, new char[] { ' ' });

            gameplayConfig.GetInt("world_conqueror_triggerChance", ref triggerChance);
        }

        // All three levels are always added, possibly with null values, so the triggers[level]
        // lookup in OnNotify finds a key and only needs its null check.
        triggers.Add(DangerLevel.low, low);
        triggers.Add(DangerLevel.medium, medium);
        triggers.Add(DangerLevel.high, high);

        // Claims the slot regardless of any earlier owner, which is why Deactivate checks identity
        // before clearing it.
        RefugeesGame.GetWorld().conquere = this;
    }


    public override void Deactivate()
    {
        base.Deactivate();
        World world = RefugeesGame.GetWorld();
        // Clears the shared slot only if it still points here, so a conqueror that took it later
        // keeps it.
        if (world.conquere == this)
        {
            world.conquere = null;
        }
        MessageSystem.UnregisterListener(EVENT_GROUPS.WORLD_EVENT_GROUP, this);
    }

    public void OnNotify(EventID ev)
    {
        // Fractions grow before the purge below runs, so groups on newly taken tiles die the same
        // day; the reset lets the player's current tile fire again.
        if (ev == EVENTS.NEW_DAY)
        {
            for (int i = 0; i < fractions.Length; ++i)
            {
                fractions[i].Expand();
            }
            lastPlayerLocation = new IntVector2(-1, -1);
        }

        if (ev == EVENTS.PAWNS_GROUP_MOVED 
            || ev == EVENTS.NEW_DAY
            || ev == EVENTS.PLAYER_MOVED)
        {
            PawnsGroup playerGroup = RefugeesGame.GetPlayerGroup();
            if (playerGroup == null)
            {
                return;
            }
            string playerGroupID = playerGroup.InstanceID;
            List<PawnsGroup> allGroups = EntityManager.GetAllInstance<PawnsGroup>();
            WorldPGManager wpgMgmr = WorldPGManager.instance;


            // A player step alone doesn't purge. On a new day or a group move, each non-player
            // group on fraction territory has every pawn dealt 1000 health damage and its world
            // controller destroyed.
            if (ev == EVENTS.NEW_DAY || ev == EVENTS.PAWNS_GROUP_MOVED)
            {
                for (int i = 0; i < fractions.Length; ++i)
                {
                    for (int j = 0; j < allGroups.Count; ++j)
                    {
                        if (fractions[i].locations.Contains((IntVector2)allGroups[j].woldLocation)
                            && allGroups[j].InstanceID != playerGroupID)
                        {
                            foreach (Pawn pwn in allGroups[j].pawns)
                            {
                                pwn.TakeHealth(new HealthChangeInfo(1000));
                            }

                            if (wpgMgmr != null)
                            {
                                wpgMgmr.DestroyController(allGroups[j].InstanceID);
                            }
                        }
                    }
                }
            }


            PawnsGroup player_group = RefugeesGame.GetPlayerGroup();
            // Triggers roll only while the player is alive and no action is queued, so a new one
            // never stacks on a pending one.
            if (player_group != null && PawnsGroupUtility.IsAlive(player_group) && ActionsHighway.IsEmpty())
            {
                if (ev == EVENTS.NEW_DAY || ev == EVENTS.PLAYER_MOVED)
                {
                    // With the default of 15, about 15 rolls in 100 pass; PAWNS_GROUP_MOVED never
                    // reaches this roll.
                    bool doTrigger = Random.RandomChance(triggerChance, 100);
                    if (doTrigger)
                    {
                        for (int i = 0; i < fractions.Length; ++i)
                        {
                            // The first fraction holding the player's tile queues one random
                            // trigger from that tile's danger-level list, provided the tile
                            // differs from lastPlayerLocation and the list is non-empty; break
                            // stops the search.
                            if (fractions[i].locations.Contains(playerGroup.woldLocation)
                                && (IntVector2)playerGroup.woldLocation != lastPlayerLocation
                                && doTrigger)
                            {
                                lastPlayerLocation = playerGroup.woldLocation;
                                DangerLevel level = fractions[i].GetDangerLevel(playerGroup.woldLocation);
                                if (triggers[level] != null && triggers[level].Length > 0)
                                {
                                    doTrigger = false;
                                    ActionsHighway.PushAction(new TriggersAction(TriggersAction.TriggerActionType.invoke_new, (SStringProperty)triggers[level].GetRandom()));
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    public override void OnSerialize(SMAP map)
    {
        // Triggers and triggerChance are rebuilt from config in Activate, so they aren't written
        // here.
        map["fractions"] = ((IEnumerable<WorldFraction>)fractions).ToFS_SerializationList();
    }

    public override void OnDeserialize(SMAP map)
    {
        fractions = (WorldFraction[])map.GetObjAs<FS_SerializationList<WorldFraction>>("fractions");
    }

}
