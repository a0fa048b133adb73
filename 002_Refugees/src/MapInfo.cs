/*
 * Holds one map's name, its flat list of TileInfo records and its fog-of-war state, with linear
 * lookups over the tile list. GetTilesInRadius measures distance in a staggered layout where odd
 * columns sit half a row higher. MapInfoUtility adds a tag filter as an extension method.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FastSerialization;
using Refugees.Common.Types;

public class MapInfo : IFSSerializable
{
    public string mapName;
    public List<TileInfo> tiles = new List<TileInfo>();
    public FogOfWarInfo fogOfWar = new FogOfWarInfo();

    public MapInfo() { }
    public MapInfo(string mapName, List<TileInfo> tiles)
    {
        this.mapName = mapName;
        this.tiles = tiles;
    }

    public TileInfo GetTileInfoAt(IntVector2 location)
    {
        foreach (TileInfo info in tiles)
        {
            if(info.location == location)
            {
                return info;
            }
        }

        return null;
    }

    /// <summary>
    /// Each tile's location becomes a float point, with odd columns shifted up by 0.5, and the
    /// centre tile itself is excluded. If no tile is at location, the centre stays (0, 0). With
    /// radius 1 at (2, 2), (3, 2) maps to (3, 2.5) at about 1.118, under 1.25, so it is kept. (3,
    /// 3) maps to (3, 3.5) at about 1.80 and is dropped, so six neighbours qualify.
    /// </summary>
    public List<TileInfo> GetTilesInRadius(IntVector2 location, int radius)
    {
        Vector2 S = new Vector2();

        List<Vector2> V = new List<Vector2>();
        List<TileInfo> others = new List<TileInfo>();
        List<TileInfo> cordsInRadius = new List<TileInfo>();

        for (int i = 0; i < tiles.Count; i++)
        {
            Vector2 cord = new Vector2();
            cord.x = tiles[i].location.x;
            cord.y = tiles[i].location.y;
            if(tiles[i].location.x % 2 != 0)
            {
                cord.y += 0.5f;
            }

            if(tiles[i].location == location)
            {
                S = cord;
            }
            else
            {
                V.Add(cord);
                others.Add(tiles[i]);
            }
        }

        for (int i = 0; i < V.Count; i++)
        {
            if (Vector2.Distance(S, V[i]) < radius + 0.25f)//hack
            {
                cordsInRadius.Add(others[i]);
            }
        }

        return cordsInRadius;
    }

#region Serialization
    /// <summary>
    /// Only mapName and fogOfWar are written; the tiles list is neither saved nor restored here, so
    /// a deserialized instance keeps whatever tiles it already held.
    /// </summary>
    public void OnSerialize(SMAP map)
    {
        map.Strings["mapName"] = mapName;
        map["fogOfWar"] = fogOfWar;
    }

    public void OnDeserialize(SMAP map)
    {
        mapName = map.Strings["mapName"];
        fogOfWar = (FogOfWarInfo)map["fogOfWar"];
    }
#endregion
}

public static class MapInfoUtility
{
    /// <summary>
    /// A tile is added once for every tag it matches, so a tile carrying two requested tags appears
    /// twice; passing no tags gives an empty list.
    /// </summary>
    public static List<TileInfo> GetTilesWithTags(this MapInfo map, params string[] tags)
    {
        List<TileInfo> list = new List<TileInfo>();

        foreach (TileInfo info in map.tiles)
        {
            foreach(string tag in tags)
            {
                if(info.tags.Contains(tag))
                {
                    list.Add(info);
                }
            }
        }

        return list;
    }
}
