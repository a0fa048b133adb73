/*
 * Builds a square map of Tile objects, one per integer cell lying flat at (x, 0, z), and answers
 * spatial queries on it. Neighbour lookup takes all eight surrounding cells that
 * IsLocationInBounds accepts. The two position lookups brute-force the nearest cell centre and
 * return either its index or its position.
 */
using Refugees;
using Refugees.Common.Types;
using System;
using System.Collections.Generic;
using UnityEngine;

public class GridMap : Map
{
    public override void GenerateGrid()
    {
        // tilesGrid is replaced on each call, while allTiles is appended to.
        tilesGrid = new Tile[width, length];
        Vector3 pos = Vector3.zero;
        for (int x = 0; x < width; ++x)
        {
            for (int z = 0; z < length; ++z)
            {
                pos.x = x;
                pos.z = z;
                // The SpriteRenderer is added with the GameObject, so GetComponent below finds it.
                Tile tile = new GameObject($"tile_{x}x{z}", new Type[] { typeof(SpriteRenderer) }).AddComponent<Tile>();
                tile.location = new IntVector2(x, z);
                tile.type = TILE_TYPE.NORMAL;
                tile.GetComponent<SpriteRenderer>().sprite = hexagon;
                tile.transform.parent = transform;
                // A 90 degree turn about X lays the sprite flat on the XZ plane.
                tile.transform.eulerAngles = new Vector3(90f, 0f, 0f);
                tile.transform.position = pos;
                var coll = tile.gameObject.AddComponent<BoxCollider>();
                // A thin box, one unit square, offset half a unit along the tile's local x and y,
                // so raycasts can hit the flat tile.
                coll.center = new Vector3(.5f, .5f, 0);
                coll.size = new Vector3(1, 1, .05f);
                tilesGrid[x, z] = tile;
                allTiles.Add(tile);
            }
        }
    }

    public override List<Tile> GetNeighbors(Tile tile)
    {
        List<Tile> result = new List<Tile>();
        if (tile == null)
        {
            return result;
        }
        // The eight offsets cover every cell of the 3 by 3 block except the centre.
        // IsLocationInBounds trims them, so a corner cell gets 3 neighbours, an edge cell 5 and an
        // interior cell 8, always in this order.
        var currentPosition = tile.location;
        var toTop = currentPosition + new IntVector2(0, 1);
        var toBot = currentPosition + new IntVector2(0, -1);
        var toTopLeft = currentPosition + new IntVector2(-1, -1);
        var toLeft = currentPosition + new IntVector2(-1, 0);
        var toBotLeft = currentPosition + new IntVector2(-1, 1);
        var toTopRight = currentPosition + new IntVector2(1, -1);
        var toRight = currentPosition + new IntVector2(1, 0);
        var toBotRight = currentPosition + new IntVector2(1, 1);
        if (IsLocationInBounds(toTop))
        {
            result.Add(GetTileByLocation(toTop));
        }
        if (IsLocationInBounds(toBot))
        {
            result.Add(GetTileByLocation(toBot));
        }
        if (IsLocationInBounds(toTopLeft))
        {
            result.Add(GetTileByLocation(toTopLeft));
        }
        if (IsLocationInBounds(toLeft))
        {
            result.Add(GetTileByLocation(toLeft));
        }
        if (IsLocationInBounds(toBotLeft))
        {
            result.Add(GetTileByLocation(toBotLeft));
        }
        if (IsLocationInBounds(toTopRight))
        {
            result.Add(GetTileByLocation(toTopRight));
        }
        if (IsLocationInBounds(toRight))
        {
            result.Add(GetTileByLocation(toRight));
        }
        if (IsLocationInBounds(toBotRight))
        {
            result.Add(GetTileByLocation(toBotRight));
        }
        return result;
    }
    public override IntVector2 GetTileLocationByVectorLocation(Vector3 position)
    {
        // Candidate positions are rebuilt on every call, costing width times length work and an
        // allocation.
        Vector3[,] positions = new Vector3[width, length];
        Vector3 cachePosition = new Vector3();
        for (int i = 0; i < width; ++i)
        {
            for (int j = 0; j < length; ++j)
            {
                // Each candidate lies at the cell's (x, 0, z) position.
                cachePosition.x = i;
                cachePosition.z = j;
                positions[i, j] = cachePosition;
            }
        }

        // Stays IntVector2.max only when width or length is zero.
        IntVector2 location = IntVector2.max;
        float offsetToNextTile = Mathf.Infinity;

        for (int i = 0; i < width; ++i)
        {
            for (int j = 0; j < length; ++j)
            {
                // Uses full 3D distance, so the input's y adds the same amount to every candidate
                // and does not change the winner. Strict < keeps the first of equally near cells,
                // lowest i then lowest j. Example: (2.4, 5, 3.6) picks (2, 4).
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
                cachePosition.x = i;
                cachePosition.z = j;
                positions[i, j] = cachePosition;
            }
        }
        // Returned unchanged, as (Infinity, 0, 0), when the map has no cells.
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
                    // Returns the chosen cell's position with y = 0, not the input's y.
                    result = positions[i, j];
                }
            }
        }
        return result;
    }
}
