/*
 * Picks candidate grid locations around a point from a flat list of TileInfo records. It keeps
 * only offsets whose column and row offsets both lie outside the min band and inside the max
 * square. FindAtDistance filters by a type bit mask and accepts targets at most two columns behind
 * the origin. FindAtDistanceInDirection accepts only targets two or more columns ahead and drops
 * tiles tagged as a city or generated event.
 */
using System;
using System.Collections.Generic;
using Refugees.Common.Types;
using Range = Refugees.Common.Types.Range;
using Refugees.Game;

public static class LocationsUtility
{
    public static List<IntVector2> FindAtDistance(IntVector2 from, Range distRange, List<TileInfo> tiles, TILE_TYPE walkType)
    {
        List<IntVector2> locations = new List<IntVector2>();
        int max = distRange.max;
        int min = distRange.min;

        for (int x = -max; x <= max; x++)
        {
            for (int y = -max; y <= max; y++)
            {
                // Both offsets must exceed min in absolute value, so the square minus a
                // cross-shaped band remains; with min 1 and max 3, x and y each range over {-3,
                // -2, 2, 3}, giving 16 offsets.
                if (x >= -min && x <= min || y >= -min && y <= min)
                {
                    continue;
                }

                IntVector2 on = from + new IntVector2(x, y);

                // Drops offsets with x below -2; in the min 1, max 3 example the x = -3 column
                // goes, leaving 12 offsets.
                if (on.x < (from.x - 2))
                {
                    continue;
                }

                for (int i = 0; i < tiles.Count; i++)
                {
                    // walkType is used as a bit mask, so any shared bit with the tile's type
                    // qualifies. The break keeps a location from being added twice when the list
                    // holds duplicate records.
                    if (tiles[i].location == on && (walkType & tiles[i].type) != 0)
                    {
                        locations.Add(on);
                        break;
                    }
                }
            }
        }

        return locations;
    }

    public static List<IntVector2> FindAtDistanceInDirection(IntVector2 from, Range distRange, List<TileInfo> tiles)
    {
        List<IntVector2> locations = new List<IntVector2>();
        int max = distRange.max;
        int min = distRange.min;

        for (int x = -max; x <= max; x++)
        {
            for (int y = -max; y <= max; y++)
            {
                if (x >= -min && x <= min || y >= -min && y <= min)
                {
                    continue;
                }

                IntVector2 on = from + new IntVector2(x, y);

                // Only offsets two or more columns to the right of from survive.
                if (on.x < (from.x + 2))
                {
                    continue;
                }

                // A location with no tile record passes this tag test but is then dropped by the
                // existence scan below.
                TileInfo tile = GetTile(tiles, on);
                if (tile != null && tile.tags != null && (tile.tags.Contains(TAGS.CITY) || tile.tags.Contains(TAGS.GENERATED_EVENT)))
                {
                    continue;
                }

                for (int i = 0; i < tiles.Count; i++)
                {
                    if (tiles[i].location == on)
                    {
                        locations.Add(on);
                        break;
                    }
                }
            }
        }

        return locations;
    }

    /// <summary>
    /// Linear search returning the first record at that location, or null.
    /// </summary>
    private static TileInfo GetTile(List<TileInfo> tiles, IntVector2 at)
    {
        for (int i = 0; i < tiles.Count; i++)
        {
            if (tiles[i].location == at)
            {
                return tiles[i];
            }
        }

        return null;
    }
}
