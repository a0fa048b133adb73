/*
 * Appends event points on the map's generated-event tiles without clearing the list. Types are
 * dealt from a pool of loot, quest and trade without repeats and refilled once empty, so in
 * distance order each run of three points gets one of each type.
 */
using System.Collections.Generic;
using Refugees.Config;
using Refugees.Util;
using Refugees.Game.Entities;

using UnityEngine;

using TAGS = Refugees.Game.TAGS;

public static class WorldPointGenerator
{
    /// <summary>
    /// Places one active event point on each tile tagged as a generated event; a map without such
    /// tiles gets none (the first tile is the sort origin).
    /// </summary>
    static public void GeneratePoints(Map map, List<EventPoint> points)
    {
        List<Tile> allTilesWithEventTag = new List<Tile>();
                
        foreach(Tile tile in map.allTiles)
        {
            if(tile != null && tile.tags.Contains(TAGS.GENERATED_EVENT))
                allTilesWithEventTag.Add(tile);
        }

        var l1 = new List<POINT_TYPE>() 
        { 
            POINT_TYPE.LOOT,
            POINT_TYPE.QUEST,
            POINT_TYPE.TRADE,
        };

        if (allTilesWithEventTag.Count == 0)
            return;

        var l2 = new List<POINT_TYPE>(l1);

        // Nearest to the first found tile comes first, so the dealing of types follows distance.
        allTilesWithEventTag.SortByDistance(allTilesWithEventTag[0].location);
        for (int i = 0; i < allTilesWithEventTag.Count; i++)
        {
            var point = new EventPoint();

            // With seven tiles the first three and the next three points each get all three types
            // in random order; the seventh gets any type.
            if (l2.Count == 0)
                l2 = new List<POINT_TYPE>(l1);

            // UnityEngine's integer Random.Range excludes its upper bound, so value is always a
            // valid index into l2.
            int value = Random.Range(0, l2.Count);

            point.pointType = l2[value];
            l2.RemoveAt(value);

            point.location = allTilesWithEventTag[i].location;
            point.active = true;

            points.Add(point);
        }
    }

    /// <summary>
    /// Orders ascending by Distance2 from origin; List.Sort is unstable, so tiles at equal distance
    /// may come in any order.
    /// </summary>
    public static void SortByDistance(this List<Tile> list, Refugees.Common.Types.IntVector2 origin)
    {
        list.Sort((a, b) => { return Refugees.Common.Types.IntVector2.Distance2(origin, a.location).CompareTo(Refugees.Common.Types.IntVector2.Distance2(origin, b.location)); });

    }
}
