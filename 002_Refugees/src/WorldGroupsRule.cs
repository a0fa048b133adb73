/*
 * Keeps the world map populated with AI pawn groups and links them to the player through encounter
 * triggers. On MAP_UPDATE, UpdateGroups tops up non-player groups on random city tiles kept apart
 * from existing groups and fraction territory. It then creates controllers for new groups and
 * removes dead or unplaced ones. On GAME_MOVE, StartGroups starts a turn for every non-player
 * controller. GetTriggers, a public query, picks an encounter trigger from a nearby group's
 * behaviour component, and justAskedGroups records which groups already interrupted the player.
 * Without a WorldPGManager instance, all controller work is skipped.
 */
using Refugees.Common.Events;
using Refugees.Game.Controllers;
using Refugees.Game;
using Refugees.Game.Entities;
using Refugees.Common.Types;
using UnityEngine;
using FastSerialization;
using System.Collections.Generic;
using Refugees.Common.Abstract;
using Random = Refugees.Common.Random;

public class WorldGroupsRule : Rule, IListener
{
    /// <summary>
    /// Minimum Distance2 from a new group's tile to every busy tile; a closer candidate tile is
    /// rejected.
    /// </summary>
    const int AVOID_PLAYER_SPAWN_DIST = 5;

    /// <summary>
    /// Target size of the world-valid group list that UpdateGroups spawns toward.
    /// </summary>
    private int perfectGroupsAmount = 12;
    /// <summary>
    /// Maps a group_type tag to the Resources path of its controller prefab; UpdateGroups indexes
    /// it directly, so every group_type it meets must appear here.
    /// </summary>
    private readonly Dictionary<string, string> groupsPrefabs = new Dictionary<string, string>()
    {
        {"refugees", "Prefabs/World/Controllers/Refugees"},
        {"soliders", "Prefabs/World/Controllers/Soliders"},
        {"red_light", "Prefabs/World/Controllers/RedLight"},
        {"marauders", "Prefabs/World/Controllers/Marauders"},
        {"journalists", "Prefabs/World/Controllers/Journalists"},
        {"fanatics", "Prefabs/World/Controllers/Fanatics"},
        {"custom", "Prefabs/World/Controllers/Custom"}
    };
    public string groupTemplateID = "group_template";
    /// <summary>
    /// Ids of groups whose same-tile trigger already fired. An id leaves the list only once that
    /// group is no longer within Distance2 2 of the player, so the group can't interrupt again
    /// until it has moved away.
    /// </summary>
    private List<string> justAskedGroups = new List<string>();

    public override void Activate()
    {
        base.Activate();
        MessageSystem.RegisterListener(EVENT_GROUPS.WORLD_EVENT_GROUP, this);
        MessageSystem.RegisterListener(EVENT_GROUPS.GAME_MODE_EVENT_GROUP, this);
    }

    public override void Deactivate()
    {
        base.Deactivate();
        MessageSystem.UnregisterListener(EVENT_GROUPS.WORLD_EVENT_GROUP, this);
        MessageSystem.UnregisterListener(EVENT_GROUPS.GAME_MODE_EVENT_GROUP, this);
    }

    public void OnNotify(EventID ev)
    {
        if (ev == EVENTS.MAP_UPDATE)
        {
            UpdateGroups();
        }
        else if (ev == EVENTS.GAME_MOVE)
        {
            StartGroups();
        }
    }


    /// <summary>
    /// Bails with false when more than one action is queued. The first pass finds an aggressive
    /// group on the player's tile that hasn't asked yet, inserts its trigger straight into the
    /// action queue and returns false. The second pass returns the trigger of any other nearby
    /// group through the out list with true. Both store the other group's id under
    /// OTHER_GROUP_ID_INTER before the trigger runs.
    /// </summary>
    public bool GetTriggers(out List<Trigger> triggers)
    {
        triggers = new List<Trigger>();
        if (ActionsHighway.GetLength() > 1)
        {
            return false;
        }
        List<PawnsGroup> allGroups = PawnsGroupUtility.GetValidForWorld(EntityManager.GetAllInstance<PawnsGroup>());
        PawnsGroup playerGroup = RefugeesGame.GetPlayerGroup();
        foreach (PawnsGroup pg in allGroups)
        {
            // A zero location marks a group with no world position; the player's own group is
            // skipped too.
            if (pg.woldLocation == IntVector2.zero || pg.InstanceID == playerGroup.InstanceID)
            {
                continue;
            }
            if (playerGroup.woldLocation.Value == pg.woldLocation.Value && pg.tags != null)
            {
                // Only these four tags force an immediate encounter when sharing the player's
                // tile.
                if (pg.tags.Contains("fanatics") || pg.tags.Contains("marauders")
                    || pg.tags.Contains("red_light") || pg.tags.Contains("soliders"))
                {
                    WorldPGManager wpgMgmr = WorldPGManager.instance;
                    if (wpgMgmr != null)
                    {
                        WPGController controller = wpgMgmr.GetController(pg.InstanceID);
                        if (controller != null
                            && controller.behaviourComponent != null
                            && controller.behaviourComponent.triggers != null
                            && controller.behaviourComponent.triggers.Length > 0
                            && !justAskedGroups.Contains(pg.InstanceID))
                        {
                            // Marked before queuing so the second pass and later calls skip this
                            // group.
                            justAskedGroups.Add(pg.InstanceID);
                            Trigger t = TriggersManager.GetTriggerAsNew(controller.behaviourComponent.triggers.GetRandom());
                            ValuesStorage.Main.SetString("OTHER_GROUP_ID_INTER", pg.InstanceID);
                            // The trigger goes into the queue instead of the out list, so false
                            // tells the caller there is nothing for it to run.
                            ActionsHighway.InsertNext(new PushVoidAction(t.Invoke), new LogInfo("pg.InstanceID"));
                            return false;
                        }
                    }
                }
            }
        }


        foreach (PawnsGroup pg in allGroups)
        {
            if (pg.woldLocation == IntVector2.zero || pg.InstanceID == playerGroup.InstanceID)
            {
                continue;
            }
            // Groups within Distance2 2 count as nearby. This pass doesn't add to justAskedGroups,
            // so the same nearby group can supply a trigger on each call.
            if (IntVector2.Distance2(playerGroup.woldLocation, pg.woldLocation) < 2)
            {
                if (justAskedGroups.Contains(pg.InstanceID))
                {
                    continue;
                }

                WorldPGManager wpgMgmr = WorldPGManager.instance;
                if (wpgMgmr != null)
                {
                    WPGController controller = wpgMgmr.GetController(pg.InstanceID);
                    if (controller != null
                        && controller.behaviourComponent != null
                        && controller.behaviourComponent.triggers != null
                        && controller.behaviourComponent.triggers.Length != 0)
                    {
                        Trigger t = TriggersManager.GetTriggerAsNew(controller.behaviourComponent.triggers.GetRandom());
                        ValuesStorage.Main.SetString("OTHER_GROUP_ID_INTER", pg.InstanceID);
                        triggers.Add(t);
                        return true;
                    }
                }

            }
            else if (justAskedGroups.Contains(pg.InstanceID))
            {
                justAskedGroups.Remove(pg.InstanceID);
            }
        }
        // Every add returns at once, so reaching here means the list is empty and the result is
        // false.
        return triggers.Count > 0;
    }

    /// <summary>
    /// Spawns groups until the world-valid count reaches perfectGroupsAmount, then creates and
    /// destroys controllers to match the entity list.
    /// </summary>
    private void UpdateGroups()
    {
        List<PawnsGroup> allGroups = EntityManager.GetAllInstance<PawnsGroup>();
        List<PawnsGroup> worldGroups = PawnsGroupUtility.GetValidForWorld(allGroups);
        int wgCount = worldGroups.Count;
        MapInfo mapInfo = RefugeesGame.GetWorld().map;
        if (mapInfo == null)
        {
            return;
        }
        List<TileInfo> city_tiles = mapInfo.GetTilesWithTags("city");

        // Busy tiles hold every world group's tile plus the first fraction's territory, so spawns
        // avoid both.
        List<IntVector2> busyTiles = new List<IntVector2>();
        foreach (PawnsGroup pg in worldGroups)
        {
            busyTiles.Add(pg.woldLocation);
        }

        WorldConqueror worldConqueror = RefugeesGame.GetRules().GetRule<WorldConqueror>();
        if (worldConqueror != null && worldConqueror.fractions.Length > 0)
        {
            WorldFraction fraction = worldConqueror.fractions[0];
            busyTiles.AddRange(fraction.locations);
        }

        // With no city tiles there is nowhere to spawn, and the controller sync below is skipped
        // as well.
        if (city_tiles.Count == 0)
        {
            return;
        }

        // Integer division: with 7 group types and 12 groups it gives 0, so the type starts
        // cycling after the first spawn. The cycle starts from a random type.
        int incity_grp_min = CONSTANTS.GROUP_TYPES.Length / perfectGroupsAmount;
        int incity_grp_type = Random.Range(0, CONSTANTS.GROUP_TYPES.Length);

        // wgCount grows on every pass, including rejected tiles. With 9 groups and a target of 12,
        // only three tiles are tried, so the loop can end short of the target.
        while (wgCount++ < perfectGroupsAmount)
        {
            IntVector2 location = city_tiles[Random.Range(0, city_tiles.Count)].location;

            bool shouldContinue = true;

            // A tile is rejected if occupied or closer than AVOID_PLAYER_SPAWN_DIST to any busy
            // tile.
            if (busyTiles.Contains(location))
            {
                shouldContinue = false;
            }
            else
            {
                for (int i = 0; i < busyTiles.Count; i++)
                {
                    if (IntVector2.Distance2(location, busyTiles[i]) < AVOID_PLAYER_SPAWN_DIST)
                    {
                        shouldContinue = false;
                        break;
                    }
                }
            }

            if (!shouldContinue)
            {
                continue;
            }

            ushort diff = (ushort)DifficultyManager.CalculateDifficulty(RefugeesGame.GetPlayerGroup());

            // Wraps the cycling index back to the first type.
            if (incity_grp_type >= CONSTANTS.GROUP_TYPES.Length)
            {
                incity_grp_type = 0;
            }

            Tag groupType = CONSTANTS.GROUP_TYPES[incity_grp_type];

            // wgCount is already incremented here, so the type advances only after the count
            // passes incity_grp_min.
            if (wgCount > incity_grp_min)
            {
                incity_grp_type++;
            }

            PawnsGroup playerGroup = RefugeesGame.GetPlayerGroup();
            PawnGroupGenerator.PawnsGroupGeneratorSettings settings = new PawnGroupGenerator.PawnsGroupGeneratorSettings()
            {
                difficulty = diff,
                templateID = groupTemplateID,
                groupType = groupType,
                amount = Random.Range(1, 5)
            };

            // Each group is generated with 1 to 4 as its amount, at a zero vector, and then moved
            // to the chosen tile. That tile joins busyTiles so later spawns in this loop keep
            // their distance.
            PawnsGroup grp = PawnGroupGenerator.GeneratePawnGroup(playerGroup, settings, new IntVector2());
            grp.woldLocation.Value = location;

            worldGroups.Add(grp);
            busyTiles.Add(location);
        }


        // Each placed non-player world group without a controller gets one built from its
        // group_type prefab; groups with no group_type property stay without a controller.
        WorldPGManager wpgMgmr = WorldPGManager.instance;
        if (wpgMgmr != null)
        {
            string playerGroupID = RefugeesGame.GetPlayerGroup().InstanceID;
            foreach (PawnsGroup pg in worldGroups)
            {
                if (pg.InstanceID != playerGroupID)
                {
                    if (pg.woldLocation != IntVector2.zero)
                    {
                        if (!wpgMgmr.ControllerExist(pg.InstanceID))
                        {
                            if (!pg.properties.HasProperty("group_type"))
                            {
                                continue;
                            }
                            Tag groupType = pg.properties.GetPropertyValue<Tag>("group_type");
                            wpgMgmr.CreateController(pg, Resources.Load<GameObject>(groupsPrefabs[groupType]));
                        }
                    }
                }
            }
            // Scans all groups, not just world-valid ones. Dead or unplaced non-player groups lose
            // their controller and entity together. Those that never had a controller are left in
            // EntityManager.
            foreach (PawnsGroup pg in allGroups)
            {
                if (!PawnsGroupUtility.IsAlive(pg) || pg.woldLocation == IntVector2.zero)
                {
                    if (pg.InstanceID != playerGroupID)
                    {
                        if (wpgMgmr.ControllerExist(pg.InstanceID))
                        {
                            wpgMgmr.DestroyController(pg.InstanceID);
                            EntityManager.DeleteInstance(pg.InstanceID);
                        }
                    }
                }
            }

        }
    }

    /// <summary>
    /// Returns controllers whose target is alive and stands on the given tile; the array is empty
    /// when there is no manager.
    /// </summary>
    public WPGController[] GetControllersAt(IntVector2 location)
    {
        List<WPGController> list = new List<WPGController>();

        WorldPGManager wpgMgmr = WorldPGManager.instance;
        if (wpgMgmr != null)
        {
            List<WPGController> allControllers = wpgMgmr.GetAllControllers();
            foreach (WPGController controller in allControllers)
            {
                if (PawnsGroupUtility.IsAlive(controller.Target) && controller.Target.woldLocation == location)
                {
                    list.Add(controller);
                }
            }
        }

        return list.ToArray();
    }

    /// <summary>
    /// Starts one turn per controller whose target exists and isn't the player's group.
    /// </summary>
    private void StartGroups()
    {
        WorldPGManager wpgMgmr = WorldPGManager.instance;
        if (wpgMgmr != null)
        {
            string playerGroupID = RefugeesGame.GetPlayerGroup().InstanceID;
            List<WPGController> allControllers = wpgMgmr.GetAllControllers();
            foreach (WPGController controller in allControllers)
            {
                if (controller.Target != null && controller.Target.InstanceID != playerGroupID)
                {
                    controller.StartTurn();
                }
            }
        }
    }

    /// <summary>
    /// Mirrors the first pass of GetTriggers without the justAskedGroups check, comparing against
    /// the literal id player_group. After queuing the first matching trigger it raises UI_REFRESH
    /// and stops.
    /// </summary>
    private void CollisionCheck()
    {
        PawnsGroup playerGroup = RefugeesGame.GetPlayerGroup();
        List<PawnsGroup> allGroups = PawnsGroupUtility.GetValidForWorld(EntityManager.GetAllInstance<PawnsGroup>());
        foreach (PawnsGroup pg in allGroups)
        {
            if (pg.woldLocation == IntVector2.zero || pg.InstanceID == "player_group")
            {
                continue;
            }
            if (playerGroup.woldLocation == pg.woldLocation && pg.tags != null)
            {
                if (pg.tags.Contains("fanatics") || pg.tags.Contains("marauders") 
                    || pg.tags.Contains("red_light") || pg.tags.Contains("soliders") )
                {
                    WorldPGManager wpgMgmr = WorldPGManager.instance;
                    if (wpgMgmr != null)
                    {
                        WPGController controller = wpgMgmr.GetController(pg.InstanceID);
                        if (controller != null 
                            && controller.behaviourComponent != null
                            && controller.behaviourComponent.triggers != null
                            && controller.behaviourComponent.triggers.Length > 0)
                        {

                            Trigger t = TriggersManager.GetTriggerAsNew(controller.behaviourComponent.triggers.GetRandom());
                            ValuesStorage.Main.SetString("OTHER_GROUP_ID_INTER", pg.InstanceID);
                            ActionsHighway.InsertNext(new PushVoidAction(t.Invoke), new LogInfo("pg.InstanceID"));
                            MessageSystem.Notify(EVENT_GROUPS.UI_EVENT_GROUP, EVENTS.UI_REFRESH);
                            return;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Saves only the base Rule state; justAskedGroups and the spawn settings aren't written.
    /// </summary>
    public override void OnSerialize(SMAP map)
    {
        base.OnSerialize(map);
    }

    public override void OnDeserialize(SMAP map)
    {
        base.OnDeserialize(map);
    }
}
