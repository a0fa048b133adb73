/*
 * Builds a hexagon map and answers spatial queries on its layout. Columns are 0.75 units apart,
 * odd columns are shifted half a unit in z, and each cell holds one flat Tile. The two position
 * lookups rebuild the same layout to find the nearest cell centre. GetNeighbors keeps the cells
 * that touch a cell in the staggered layout.
 */
using Refugees;
using Refugees.Common.Types;
using System;
using System.Collections.Generic;
using UnityEngine;
[ExecuteInEditMode]
public class HexagonMap : Map
{
    public override void GenerateGrid()
    {
        tilesGrid = new Tile[width, length];
        Vector3 pos = Vector3.zero;
        for (int x = 0; x < width; ++x)
        {
            for (int z = 0; z < length; ++z)
            {
                pos.z = z;
                // Example: cell (3, 2) lands at (2.25, 0, 2.5) and cell (2, 2) at (1.5, 0, 2).
                if (x % 2 != 0)
                {
                    pos.z += 0.5f;
                }
                Tile tile = new GameObject($"tile_{x}x{z}", new Type[] { typeof(SpriteRenderer) }).AddComponent<Tile>();
                tile.location = new IntVector2(x, z);
                tile.type = TILE_TYPE.NORMAL;
                tile.GetComponent<SpriteRenderer>().sprite = hexagon;
                tile.transform.parent = transform;
                tile.transform.eulerAngles = new Vector3(90f, 0f, 0f);
                tile.transform.position = pos;
                // Same thin one-unit box as the square map, so raycasts can hit the flat sprite.
                var coll = tile.gameObject.AddComponent<BoxCollider>();
                coll.center = new Vector3(.5f, .5f, 0);
                coll.size = new Vector3(1, 1, .05f);
                tilesGrid[x, z] = tile;
                allTiles.Add(tile);
            }
            pos.x += .75f;
        }
    }
    public override IntVector2 GetTileLocationByVectorLocation(Vector3 position)
    {
        // Must mirror GenerateGrid's layout, or lookups would pick a cell other than the one drawn
        // there.
        Vector3[,] positions = new Vector3[width, length];
        Vector3 cachePosition = new Vector3();
        for (int i = 0; i < width; ++i)
        {
            for (int j = 0; j < length; ++j)
            {
                cachePosition.z = j;
                if (i % 2 != 0)
                {
                    cachePosition.z = j + 0.5f;
                }
                positions[i, j] = cachePosition;
            }
            cachePosition.x += 0.75f;
        }

        // Returned only when the map has no cells.
        IntVector2 location = IntVector2.max;
        float offsetToNextTile = Mathf.Infinity;

        for (int i = 0; i < width; ++i)
        {
            for (int j = 0; j < length; ++j)
            {
                // Nearest centre by 3D distance, where the first of equal candidates wins.
                // Example: (1.6, 0, 1.1) is about 0.14 from (2, 1) at (1.5, 0, 1) and picks it.
                float currentOffset = Vector3.Distance(position, positions[i, j]);
                if (currentOffset < offsetToNextTile)
                {
                    offsetToNextTile = currentOffset;
                    location = new IntVector2(i, j);
                }
            }
        }
        return location;
    }

    public override Vector3 GetTileWorldLocationByVectorLocation(Vector3 position)
    {
        Vector3[,] positions = new Vector3[width, length];
        Vector3 cachePosition = new Vector3();
        for (int i = 0; i < width; ++i)
        {
            for (int j = 0; j < length; ++j)
            {
                cachePosition.z = j;
                if (i % 2 != 0)
                {
                    cachePosition.z = j + 0.5f;
                }
                positions[i, j] = cachePosition;
            }
            cachePosition.x += 0.75f;
        }
        // (Infinity, 0, 0) comes back when the map has no cells.
        Vector3 result = new Vector3(Mathf.Infinity, 0);
        float offsetToNextTile = Mathf.Infinity;

        for (int i = 0; i < width; ++i)
        {
            for (int j = 0; j < length; ++j)
            {
                float currentOffset = Vector3.Distance(position, positions[i, j]);
                if (currentOffset < offsetToNextTile)
                {
                    offsetToNextTile = currentOffset;
                    // The chosen cell centre with y = 0, even for inputs above the plane.
                    result = positions[i, j];
                }
            }
        }
        return result;
    }
    public override List<Tile> GetNeighbors(Tile tile)
    {
        List<Tile> result = new List<Tile>();
        if (tile == null)
        {
            return result;
        }
        // Scans the 3 by 3 block around the cell. Straight up and down always pass the filter, and
        // two of the four diagonals are dropped, leaving at most six before the bounds check.
        for (int i = -1; i <= 1; ++i)
        {
            for (int j = -1; j <= 1; ++j)
            {
                if (i == 0 && j == 0)
                {
                    continue;
                }
                int x = tile.location.x + i;
                int y = tile.location.y + j;
                // Side cells stay only in the rows that touch a staggered column: for odd columns
                // the rows below, for even ones the rows above. Example: from (2,2), (1,3) and
                // (3,3) are dropped but (1,1) and (3,1) are kept.
                if ((j >= 0 && (x % 2 != 0) && y != tile.location.y && i != 0) || (j < 0 && (x % 2 == 0) && y != tile.location.y && i != 0))
                {
                    continue;
                }
                IntVector2 location = new IntVector2(x, y);
                // Out-of-range cells are skipped, so edge cells return fewer.
                if (IsLocationInBounds(location))
                {
                    result.Add(GetTileByLocation(location));
                }
            }
        }
        return result;
    }
}
