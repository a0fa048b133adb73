/*
 * Lays fog tiles on the same staggered column layout HexagonMap uses, plus a border ring
 * borderWidth cells wide. It reveals cells within a distance of a given location. Data flows as in
 * the square variant: FillFogOfWar fills the base arrays and position table, and ClearView queues
 * tiles for UpdateView.
 */
using Refugees;
using Refugees.Common.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HexagonFogOfWar : FogOfWar
{
    protected override void FillFogOfWar()
    {
        // pos.x starts borderWidth columns to the left and gains 0.75 per column, so column x sits
        // at 0.75 times x. With borderWidth 3, column -3 is at -2.25 and column 0 at 0. The z set
        // here is overwritten in the loop.
        Vector3 pos = new Vector3(-borderWidth * .75f, height, -borderWidth * .5f / 2);
        for (int x = -borderWidth; x < width + borderWidth; ++x)
        {
            for (int z = -borderWidth; z < length + borderWidth; ++z)
            {
                IntVector2 index = new IntVector2(x, z);
                pos.y = height + UnityEngine.Random.Range(-yOffset, yOffset);
                pos.z = z;
                // Odd columns are shifted half a cell in z, negative ones included, since -1 % 2
                // is -1.
                if (x % 2 != 0)
                {
                    pos.z = z + .5f;
                }
                var tile = CreateFogTile(pos, index);
                if (x >= 0 && x < width && z >= 0 && z < length)
                {
                    allTiles[x, z] = tile;
                    storedTransformPositions.Add(index, new Vector2(tile.transform.position.x, tile.transform.position.z));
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
                    // Border tiles drop 10 units and stay outside the arrays, so ClearView never
                    // reaches them.
                    tile.transform.position -= new Vector3(0, 10, 0);
                }
                tile.isStatic = true;
            }
            pos.x += .75f;
        }
    }

    public override void ClearView(IntVector2 location, int radius, List<IntVector2> mask = null)
    {
        // Threshold is radius + 0.5 on stored positions. Example with radius 1 from (2,2) at (1.5,
        // 2): (3,2) at (2.25, 2.5) lies about 0.9 away and clears, while (4,2) at (3, 2) lies
        // exactly 1.5 away and stays.
        float diameter = radius + .5f;
        var tilePos = storedTransformPositions[location];
        
        // Columns are only 0.75 apart, so the x scan reaches twice as far as the z scan.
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
