/*
 * Drives a non-player group across the world map toward city tiles, a few tiles per turn. On an
 * Attach call that acts, the group picks a new city if it has no target or has reached it,
 * choosing the one the fewest other groups target, and stores it in its "targetLocation" property.
 * It then walks a path cut to three points. OnMoved ends the turn on arrival or when the group can
 * no longer move. Meeting the player's group stops both groups, fires one of the triggers and can
 * queue this group's removal.
 */
using System.Collections.Generic;
using Refugees.Common.Types;
using Refugees.Game.Entities;
using Refugees.Pathfinding;
using UnityEngine;

namespace Refugees.Game.Controllers
{
    public class AIWPGRefugee : WPGBehaviour
    {
        IntVector2 targetLocation;
        public bool removeOnCollisionWithPlayer;
        int moves = 0;
        int movesDelay = 5;
        int moveMaxLength = 3;

        public override void Attach(WPGController controller)
        {
            // Only one Attach in five acts. On the acting call moves goes from 0 to 1; the next
            // calls find 1, 2, 3 and 4 and bump it, and the one that reaches 5 resets it to 0, so
            // the sixth call acts again. Skipped calls return before base.Attach, so nothing is
            // hooked or moved on them.
            if (moves++ != 0)
            {
                if (moves % movesDelay == 0)
                {
                    moves = 0;
                }

                return;
            }

            base.Attach(controller);
            PawnsGroup group = this.target.Target;

            // The property is created as zero, so the check below treats a fresh group as having
            // no target.
            if (!group.properties.HasProperty("targetLocation"))
            {
                group.properties.AddProperty("targetLocation", IntVector2.zero);
            }

            targetLocation = group.properties.GetPropertyValue<IntVector2>("targetLocation");
            Map map = Map.GetInstance();

            // A new target is chosen when there is none yet or the group stands on it. The old
            // target and the current tile are left out, so the group does not pick the place it is
            // at or the place it just reached.
            if (targetLocation == IntVector2.zero || (IntVector2)group.woldLocation == targetLocation)
            {
                IntVector2 oldTarget = targetLocation;
                List<Tile> cities = map.GetTilesWithTags("city");
                List<IntVector2> validCities = new List<IntVector2>();

                for (int i = 0; i < cities.Count; i++)
                {                    
                    if (cities[i].location == oldTarget || cities[i].location == (IntVector2)group.woldLocation)
                    {
                        continue;
                    }

                    validCities.Add(cities[i].location);
                }

                PawnsGroup playerGroup = RefugeesGame.GetPlayerGroup();
                List<PawnsGroup> inWorld = PawnsGroupUtility.GetValidForWorld(EntityManager.GetAllInstance<PawnsGroup>(), group, playerGroup);
                targetLocation = FindLeastHeadedTarget(inWorld, validCities);
                group.properties.SetPropertyValue("targetLocation", targetLocation);
            }

            Tile cTile =  this.target.groupComponent.currentTile;
            Path path = Pathfinding.Pathfinding.FindPath(cTile, map.GetTileByLocation(targetLocation), TILE_TYPE.NORMAL);
            
            // Cuts points from the end so that at most moveMaxLength (3) are walked this turn; a
            // 7-point path keeps its first three.
            while (path.Count > moveMaxLength)
            {
                path.RemovePointAt(path.Count - 1);
            }

            this.target.groupComponent.m_onMovedTo += OnMoved;

            if (path && path.Count != 0)
            {
                this.target.groupComponent.MoveAlong(path);
            }
        }

        /// <summary>
        /// Finds the target with the lowest heading group
        /// </summary>
        IntVector2 FindLeastHeadedTarget(List<PawnsGroup> groups, List<IntVector2> targets)
        {
            IntVector2 targetLocation = IntVector2.zero;
            // For each target, counts the groups whose targetLocation equals it and keeps the
            // lowest count. The strict comparison keeps the earliest target on a tie, and an empty
            // target list gives IntVector2.zero. With A targeted by two groups and B by one, B
            // wins.
            int minUsageCount = int.MaxValue;

            for (int j = 0; j < targets.Count; j++)
            {
                int usageCount = 0;

                for (int i = 0; i < groups.Count; i++)
                {
                    if (!groups[i].properties.HasProperty("targetLocation"))
                    {
                        continue;
                    }

                    IntVector2 currentTargetLocation = groups[i].properties.GetPropertyValue<IntVector2>("targetLocation");

                    if (currentTargetLocation == targets[j])
                    {
                        usageCount++;
                    }
                }

                if (usageCount < minUsageCount)
                {
                    minUsageCount = usageCount;
                    targetLocation = targets[j];
                }
            }

            return targetLocation;
        }

        void OnMoved(Tile from, Tile to)
        {
            // && binds tighter than ||, so the turn ends when the current tile is the target, or
            // when CanMove fails whatever the tile.
            if (this.target.groupComponent.currentTile != null && this.target.groupComponent.currentTile.location == targetLocation || !this.target.groupComponent.CanMove())
            {
                this.target.EndTurn();
            }
        }

        public override void Detach()
        {   
            if (this.target != null && this.target.groupComponent != null)
            {
                this.target.groupComponent.m_onMovedTo -= OnMoved;
            }

            base.Detach();
        }

        public override void OnMeetOtherGroup(WPGController other)
        {
            base.OnMeetOtherGroup(other);

            if (other == null)
            {
                return;
            }

            string playerGroupID = RefugeesGame.GetPlayerGroup().InstanceID;

            // Only contact with the player's group reacts. Both walkers are stopped before the
            // trigger action and then the removal action are queued.
            if (other.Target.InstanceID == playerGroupID)
            {
                other.groupComponent.Stop();
                this.target.groupComponent.Stop();

                string trigger = triggers.GetRandom();
                ActionsHighway.PushAction(new TriggersAction(TriggersAction.TriggerActionType.invoke, (SStringProperty) trigger));

                if (removeOnCollisionWithPlayer)
                {
                    ActionsHighway.PushAction(new RemovePawnsGroup(this.target.Target.InstanceID));
                }
            }
        }
    }
}
