/*
 * Drains the player group's energy for each step on the world map and stops the group when energy
 * reaches zero. A tile's cost is computed the same way in two places: GetWalkCost sums it over a
 * whole path, and OnNotify charges it on PLAYER_MOVED for the tile the group now occupies.
 * energyMult is read from the gameplay config at activation, and didStop carries the stopped state
 * across notifications.
 */
using UnityEngine;
using Refugees.Common.Abstract;
using Refugees.Common.Events;
using Refugees.Common.Types;
using Refugees.Game;
using Refugees.Game.Entities;
using Refugees.Game.Controllers;
using Refugees.Config;
using Refugees.Pathfinding;

public class GroupEnergyRule : Rule, IListener
{
    /// <summary>
    /// Set once the group has been halted at zero energy and cleared on the next step that leaves
    /// energy nonzero, so Stop is called once per exhaustion rather than on every move.
    /// </summary>
    private bool didStop;

    // Rules
    private int energyMult = 3;

    public GroupEnergyRule() { }

    public override void Activate()
    {
        base.Activate();
        ConfigMap map = CONFIG_LOADER.GAMEPLAY_CONFIG;
        if(map != null)
        {
            // Tile base costs are multiplied by this value; the default of 3 applies when the
            // config map is missing.
            map.GetInt("groupEnergyRule_energyMult", ref energyMult);
        }

        MessageSystem.RegisterListener(EVENT_GROUPS.WORLD_EVENT_GROUP, this);
    }

    public override void Deactivate()
    {
        base.Deactivate();
        MessageSystem.UnregisterListener(EVENT_GROUPS.WORLD_EVENT_GROUP, this);
    }

    public int GetWalkCost(PawnsGroup group, ref Path path)
    {
        int result = 0;

        for (int i = 0; i < path.Count; i++)
        {
            Tile tile = path[i];

            int locBaseCost;
            // Only NORMAL and SLOW tiles have a base cost; any other type starts at zero before
            // the group's GetMoveCost adjustment.
            switch (tile.type)
            {
                case TILE_TYPE.NORMAL:
                    locBaseCost = CONSTANTS.WALK_COST_NORMAL;
                    break;

                case TILE_TYPE.SLOW:
                    locBaseCost = CONSTANTS.WALK_COST_SLOW;
                    break;

                default:
                    locBaseCost = 0;
                    break;
            }

            int walkCost = locBaseCost * energyMult;
            // The group can change the cost through the ref before the overload surcharge is
            // added.
            group.GetMoveCost(ref walkCost);
            int cost = walkCost;
            // A group below the maximum pawn count may carry only its share of the inventory; each
            // whole multiple of that share that is filled adds another walkCost.
            if (group.pawns.Count != CONSTANTS.GROUP_MAX_PAWNS)
            {
                int maxCells = group.inventory.width * group.inventory.height;
                int currentlyFilled = group.inventory.GetFilledCellsAmount();

                // The division happens first. With a 6x5 inventory, a maximum of 5 pawns and 3
                // pawns present, the share is 30 / 5 * 3 = 18 cells; 20 filled cells give
                // needPawns = 20 / 18 = 1, so the step costs walkCost twice.
                int allowedFilledCells = maxCells / CONSTANTS.GROUP_MAX_PAWNS *
                    group.pawns.Count;

                if (allowedFilledCells < currentlyFilled)
                {
                    int needPawns = currentlyFilled / allowedFilledCells;
                    cost += walkCost * needPawns;
                }
            }

            result += cost;
        }

        return result;
    }

    public void OnNotify(EventID ev)
    {
        if (ev == EVENTS.PLAYER_MOVED)
        {
            PawnsGroup playerGroup = RefugeesGame.GetPlayerGroup();
            if (playerGroup == null)
            {
                return;
            }

            MapInfo map = RefugeesGame.GetWorld().map;
            TileInfo locTile = map.GetTileInfoAt(playerGroup.woldLocation);
            if (locTile == null)
            {
                return;
            }

            int locBaseCost;
            switch (locTile.type)
            {
                case TILE_TYPE.NORMAL:
                    locBaseCost = CONSTANTS.WALK_COST_NORMAL;
                    break;

                case TILE_TYPE.SLOW:
                    locBaseCost = CONSTANTS.WALK_COST_SLOW;
                    break;

                default:
                    locBaseCost = 0;
                    break;
            }

            int walkCost = locBaseCost * energyMult;
            playerGroup.GetMoveCost(ref walkCost);
            int stepEnergyCost = walkCost;
            if (playerGroup.pawns.Count != CONSTANTS.GROUP_MAX_PAWNS)
            {
                int maxCells = playerGroup.inventory.width * playerGroup.inventory.height;
                int currentlyFilled = playerGroup.inventory.GetFilledCellsAmount();

                int allowedFilledCells = maxCells / CONSTANTS.GROUP_MAX_PAWNS *
                    playerGroup.pawns.Count;

                if (allowedFilledCells < currentlyFilled)
                {
                    int needPawns = currentlyFilled / allowedFilledCells;
                    stepEnergyCost += walkCost * needPawns;
                }
            }

            playerGroup.energy -= stepEnergyCost;

            // Only an energy value of exactly zero, read as int, counts as exhausted.
            bool needCamp = (int)playerGroup.energy == 0;
            if (needCamp)
            {
                // The camp tutorial runs once, because a ValuesStorage flag is stored after the
                // first run.
                if (!ValuesStorage.Main.GetBool("tutorial_camp_energy"))
                {
                    CampTutorial.actionsHighway = ActionsHighway.instance;
                    CampTutorial.RunTutorial();
                    ValuesStorage.Main.SetBool("tutorial_camp_energy", true);
                }

                if (!didStop)
                {
                    WorldPGManager pgManager = WorldPGManager.instance;
                    if (pgManager != null && pgManager.ControllerExist(playerGroup.InstanceID))
                    {
                        WPGController controller = pgManager.GetController(playerGroup.InstanceID);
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

            MessageSystem.Notify(EVENT_GROUPS.UI_EVENT_GROUP, EVENTS.UI_REFRESH);
        }
    }
}
