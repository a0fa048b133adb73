/*
 * Tile grid kept both as a flat list and as a 2D array indexed [x, y], with bounds-checked lookup
 * by grid location and nearest-match lookup by world position.
 */
using Refugees.Common.Types;
using System.Collections.Generic;
using UnityEngine;

public class WorldMap
{
    public int width;
    public int length;
    public Tile[,] allTiles2D;
    public List<Tile> allTiles;
    public Dictionary<string, List<Tile>> tilesByGroups;

    /// <summary>
    /// Returns the first tile in list order whose transform.position lies strictly within threshold
    /// of position, else null; it compares the transform origin, not GetCenterWorld.
    /// </summary>
    public Tile FindTileByPosition(Vector3 position, float threshold = 0.1f)
    {
        foreach (Tile tile in allTiles)
        {
            if (Vector3.Distance(tile.transform.position, position) < threshold)
            {
                return tile;
            }
        }

        return null;
    }

    public bool IsLocationInBounds(IntVector2 location)
    {
        return !(location.x < 0 || location.x >= width
              || location.y < 0 || location.y >= length);
    }

    /// <summary>
    /// Out-of-range locations give null instead of an index exception, using the same test as
    /// IsLocationInBounds.
    /// </summary>
    public Tile GetTileByLocation(IntVector2 location)
    {
        if (!(location.x < 0 || location.x >= width
             || location.y < 0 || location.y >= length))
        {
            return allTiles2D[location.x, location.y];
        }

        return null;
    }
}
