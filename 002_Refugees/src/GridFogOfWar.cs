/*
 * Lays fog tiles on a square grid, one per integer x and z, plus a ring borderWidth cells wide
 * around the map. It reveals cells lying within a circle of a given radius. FillFogOfWar fills the
 * arrays and position table the base class reads. ClearView only queues tiles, leaving the fade to
 * UpdateView.
 */
using Refugees;
using Refugees.Common.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GridFogOfWar : FogOfWar
{
    protected override void FillFogOfWar()
    {
        // Each tile sits at world x and z equal to its index, at a height jittered by up to
        // yOffset.
        Vector3 pos = new Vector3(-borderWidth * .75f, height, -borderWidth * .5f / 2);
        for (int x = -borderWidth; x < width + borderWidth; ++x)
        {
            for (int z = -borderWidth; z < length + borderWidth; ++z)
            {
                IntVector2 index = new IntVector2(x, z);
                pos.x = x;
                pos.y = height + UnityEngine.Random.Range(-yOffset, yOffset);
                pos.z = z;
                var tile = CreateFogTile(pos, index);
                if (x >= 0 && x < width && z >= 0 && z < length)
                {
                    allTiles[x, z] = tile;
                    storedTransformPositions.Add(index, new Vector2(tile.transform.position.x, tile.transform.position.z));
                    // Cells already revealed in a kept info stay hidden and never become
                    // available.
                    if (info.maskedLocations.Contains(index))
                    {
                        tile.SetActive(false);
                    }
                    else
                    {
                        availableTiles[x, z] = tile;
                    }
                }
                else
                {
                    // Border tiles sit 10 units lower and stay out of the arrays, so they are
                    // never cleared.
                    tile.transform.position -= new Vector3(0, 10, 0);
                }
                tile.isStatic = true;
            }
        }
    }

    public override void ClearView(IntVector2 location, int radius, List<IntVector2> mask = null)
    {
        // A cell clears when its distance is below radius + 0.5. Example with radius 2: the cell
        // two across and one up lies about 2.24 away and clears; two across and two up lies about
        // 2.83 away and stays.
        float diameter = radius + .5f;
        // Throws KeyNotFoundException when location is outside the map.
        var tilePos = storedTransformPositions[location];
        
        for (int x = location.x - radius * 2 - 1; x < location.x + radius * 2 + 1; ++x)
        {
            for (int z = location.y - radius - 1; z < location.y + radius + 1 ; ++z)
            {
                if (x >= 0 && z >= 0 && x < width && z < length)
                {
                    var locationToCheck = new IntVector2(x, z);
                    var posToCheck = storedTransformPositions[locationToCheck];
                    var hit = Vector2.Distance(posToCheck, tilePos);
                    if(hit < diameter)
                    {
                        var go = availableTiles[x, z];
                        // Null means already cleared or masked, so a cell is never queued or
                        // recorded twice. mask receives only cells newly cleared by this call.
                        if (go != null)
                        {
                            fadeBlackQueue.Push(availableTiles[x, z]);
                            availableTiles[x, z] = null;
                            info.maskedLocations.Add(locationToCheck);
                            if (mask != null)
                            {
                                mask.Add(locationToCheck);
                            }
                        }
                    }
                }
            }
        }
    }
}
