/*
 * Map variant whose tiles list their neighbours explicitly instead of deriving them from grid
 * position. Both position lookups rebuild a width by length grid of points at (i, 0, j) and
 * brute-force the nearest one. One returns its indices and the other returns the point itself.
 */
using Refugees.Common.Types;
using Refugees.Util;
using System.Collections.Generic;
using UnityEngine;

public class MetroMap : Map
{
    /// <summary>
    /// tile must be a MetroTile or the cast throws; null gives an empty list. The array is copied
    /// into a new list, so callers can change the result without touching the tile.
    /// </summary>
    public override List<Tile> GetNeighbors(Tile tile)
    {
        List<Tile> neighbours = new List<Tile>();

        if (tile == null)
        {
            return neighbours;
        }

        neighbours.AddRange(((MetroTile)tile).neighbours);

        return neighbours;
    }

    public override void GenerateGrid()
    {

    }

    public override IntVector2 GetTileLocationByVectorLocation(Vector3 position)
    {
        // Rebuilt on every call, so each lookup costs width times length.
        Vector3[,] tileLocations = new Vector3[width, length];

        Vector3 position3D = new Vector3();
        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < length; j++)
            {
                // x comes from i and z from j, so the nearest index depends on both.
                position3D.x = i;
                position3D.z = j;
                // Vector3 is a struct, so each slot receives its own copy even though one variable
                // is reused.
                tileLocations[i, j] = position3D;
            }
        }

        // Returned unchanged when width or length is 0.
        IntVector2 minTileLocation = IntVector2.max;
        float minDist = Mathf.Infinity;
        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < length; j++)
            {
                // position's y is compared against 0 for every cell, adding the same amount to
                // each distance, so it never changes which cell wins.
                float dist = Vector3.Distance(position, tileLocations[i, j]);

                // Strict less-than keeps the first minimum, so ties go to the lowest i, then the
                // lowest j; (2.4, 5, 0.6) resolves to (2, 1).
                if (dist < minDist)
                {
                    minDist = dist;

                    minTileLocation = new IntVector2(i, j);
                }
            }
        }

        return minTileLocation;
    }

    public override Vector3 GetTileWorldLocationByVectorLocation(Vector3 position)
    {
        Vector3[,] tileLocations = new Vector3[width, length];

        Vector3 position3D = new Vector3();
        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < length; j++)
            {
                position3D.x = i;
                position3D.z = j;
                tileLocations[i, j] = position3D;
            }
        }

        // With an empty grid the result is (Infinity, 0, 0).
        Vector3 minTileLocation = new Vector3(Mathf.Infinity, 0);
        float minDist = Mathf.Infinity;
        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < length; j++)
            {
                float dist = Vector3.Distance(position, tileLocations[i, j]);
                if (dist < minDist)
                {
                    minDist = dist;

                    minTileLocation = tileLocations[i, j];
                }
            }
        }

        return minTileLocation;
    }
}
