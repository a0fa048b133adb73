/*
 * Grid path searches over the Map singleton's tiles. The two FindPath overloads run A*, keeping
 * scores in each Tile's gCost, hCost and parent fields. RetracePath then follows parent links back
 * from the finish, and the two overloads differ only in which neighbours may be entered. The
 * FindPathLinear overloads instead step tile by tile in one direction, taking the staggered column
 * layout into account, and stop at the target or the map edge. Returned paths leave out the
 * starting tile.
 */
using Refugees.Common.Types;
using Refugees.Game;
using Refugees.Util;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Refugees.Pathfinding
{
    public static class Pathfinding
    {
        /// <summary>
        /// Equal tiles give Path.Empty, as does a finish that cannot be reached.
        /// </summary>
        public static Path FindPath(Tile start, Tile finish)
        {
            if (start == finish)
            {
                return Path.Empty;
            }

            Path wayPath = Path.Empty;
            Map map = Map.GetInstance();

            List<Tile> openSet = new List<Tile>();
            HashSet<Tile> closedSet = new HashSet<Tile>();
            openSet.Add(start);

            while (openSet.Count > 0)
            {
                // Linear scan for the lowest fCost, with ties going to the lower hCost; the open
                // set is a plain list, so each pick costs its length.
                Tile currentNode = openSet[0];
                for (int i = 1; i < openSet.Count; i++)
                {
                    if (openSet[i].fCost < currentNode.fCost || openSet[i].fCost == currentNode.fCost
                                                             && openSet[i].hCost < currentNode.hCost)
                    {
                        currentNode = openSet[i];
                    }
                }

                openSet.Remove(currentNode);
                closedSet.Add(currentNode);

                if (currentNode == finish)
                {
                    return RetracePath(start, finish);
                }

                foreach (Tile neighbour in map.GetNeighbors(currentNode))
                {
                    // Closed tiles are final; null and UNWALKBALE neighbours are never entered.
                    if (neighbour == null || neighbour.type == TILE_TYPE.UNWALKBALE || closedSet.Contains(neighbour))
                    {
                        continue;
                    }

                    // Step cost is grid distance times the entered tile's walk cost; a neighbour
                    // whose type is neither NORMAL nor SLOW adds 0.
                    int newCostToNeighbour = currentNode.gCost + GetDistance(currentNode, neighbour) * neighbour.GetWalkCost();
                    // A tile not yet in the open set has its scores overwritten, whatever values
                    // it still holds from earlier searches. A tile already open is updated only
                    // when this route is cheaper.
                    if (newCostToNeighbour < neighbour.gCost || !openSet.Contains(neighbour))
                    {
                        neighbour.gCost = newCostToNeighbour;
                        neighbour.hCost = GetDistance(neighbour, finish);
                        neighbour.parent = currentNode;

                        if (!openSet.Contains(neighbour))
                        {
                            openSet.Add(neighbour);
                        }
                    }
                }
            }

            // Open set exhausted without reaching finish.
            return wayPath;
        }

        public static Path FindPath(Tile start, Tile finish, TILE_TYPE type)
        {
            if (start == finish)
            {
                return Path.Empty;
            }

            Path wayPath = Path.Empty;
            Map map = Map.GetInstance();

            List<Tile> openSet = new List<Tile>();
            HashSet<Tile> closedSet = new HashSet<Tile>();
            openSet.Add(start);

            while (openSet.Count > 0)
            {
                Tile currentNode = openSet[0];
                for (int i = 1; i < openSet.Count; i++)
                {
                    if (openSet[i].fCost < currentNode.fCost || openSet[i].fCost == currentNode.fCost
                                                             && openSet[i].hCost < currentNode.hCost)
                    {
                        currentNode = openSet[i];
                    }
                }

                openSet.Remove(currentNode);
                closedSet.Add(currentNode);

                if (currentNode == finish)
                {
                    return RetracePath(start, finish);
                }

                foreach (Tile neighbour in map.GetNeighbors(currentNode))
                {
                    // Only neighbours whose type equals type exactly are entered, so finish must
                    // have that type too; start is never checked.
                    if (neighbour == null || neighbour.type != type || closedSet.Contains(neighbour))
                    {
                        continue;
                    }

                    int newCostToNeighbour = currentNode.gCost + GetDistance(currentNode, neighbour) * neighbour.GetWalkCost();
                    if (newCostToNeighbour < neighbour.gCost || !openSet.Contains(neighbour))
                    {
                        neighbour.gCost = newCostToNeighbour;
                        neighbour.hCost = GetDistance(neighbour, finish);
                        neighbour.parent = currentNode;

                        if (!openSet.Contains(neighbour))
                        {
                            openSet.Add(neighbour);
                        }
                    }
                }
            }

            return wayPath;
        }

        public static Path FindPathLinear(Tile from, Tile to)
        {
            if (from == to)
            {
                return Path.Empty;
            }

            Path wayPath = new Path();

            Map map = Map.GetInstance();

            // Each step recomputes the world-space direction to the target from x and z.
            Tile target = from;
            while (target != to)
            {
                Vector3 dir = Vector3.Normalize(to.GetCenterWorld() - target.GetCenterWorld());

                IntVector2 offset = new IntVector2();
                // An axis moves only when it carries at least half of the normalized direction; a
                // 45-degree heading (about 0.707 on each axis) moves on both.
                if (Mathf.Abs(dir.x) >= 0.5f)
                {
                    offset.x = (int)Mathf.Sign(dir.x);
                }
                if (Mathf.Abs(dir.z) > 0.5f)
                {
                    offset.y = (int)Mathf.Sign(dir.z);
                }

                // Diagonal moves keep the same row when heading up from an even column or down
                // from an odd one, matching the column stagger.
                if (offset.x != 0 && offset.y > 0 && target.location.x % 2 == 0)
                {
                    offset.y = 0;
                }
                else if (offset.x != 0 && offset.y < 0 && target.location.x % 2 != 0)
                {
                    offset.y = 0;
                }

                IntVector2 next = target.location + offset;

                target = map.GetTileByLocation(next);
                // Stepping off the map ends the walk with the tiles gathered so far.
                if (target == null)
                {
                    return wayPath;
                }

                wayPath.AddPoint(target);
            }

            if (wayPath.Count == 0)
            {
                return Path.Empty;
            }

            return wayPath;
        }

        public static Path FindPathLinear(Tile from, IntVector2 dir)
        {
            if (dir == IntVector2.zero)
            {
                return Path.Empty;
            }

            Path wayPath = new Path();

            Map map = Map.GetInstance();

            Tile target = from;
            while (target != null)
            {
                IntVector2 offset = dir;
                // On even columns a horizontal move drops the row change. Dir (1, 1) from (2, 5)
                // therefore goes to (3, 5), then (4, 6), zigzagging until it leaves the map.
                if (offset.x != 0 && target.location.x % 2 == 0)
                {
                    offset.y = 0;
                }

                IntVector2 next = target.location + offset;
                target = map.GetTileByLocation(next);
                if (target == null)
                {
                    return wayPath;
                }

                wayPath.AddPoint(target);
            }

            // Reached only when from is null, because otherwise the loop exits through the return
            // above.
            if (wayPath.Count == 0)
            {
                return Path.Empty;
            }

            return wayPath;
        }

        /// <summary>
        /// Walks parent links from finish back to start, then reverses. start is left out and
        /// finish is included, so A to B to C yields B, C.
        /// </summary>
        static Path RetracePath(Tile start, Tile finish)
        {
            Path path = new Path();
            Tile currentTile = finish;

            while (currentTile != start)
            {
                path.AddPoint(currentTile);
                currentTile = currentTile.parent;
            }

            path.Reverse();

            return path;
        }

        /// <summary>
        /// Both branches reduce to the larger axis difference: (0, 0) to (3, 1) gives 1 + 2 = 3.
        /// </summary>
        public static int GetDistance(Tile nodeA, Tile nodeB)
        {
            int dstX = Mathf.Abs(nodeA.location.x - nodeB.location.x);
            int dstY = Mathf.Abs(nodeA.location.y - nodeB.location.y);

            if (dstX > dstY)
            {
                return dstY + (dstX - dstY);
            }
            return dstX + (dstY - dstX);
        }
    }
}
