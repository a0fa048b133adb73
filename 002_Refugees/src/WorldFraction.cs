/*
 * Grows a faction's territory across the world map's tile locations, starting at an entry point.
 * Each Expand call adds expansionPassSpeed to a fractional counter. Each whole pass opens some
 * frontier locations (newLocations) and adds their unclaimed neighbours to both the frontier and
 * the owned list. When the frontier runs dry it is refilled from neighbours of owned locations.
 * ExpandAt defines the six-neighbour stagger, and Exist checks against a cache of every map
 * location built on the first Expand.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Refugees.Common.Types;
using Refugees.Util;
using FastSerialization;
using Refugees.Game;

public class WorldFraction : IFSSerializable
{
    public string name;
    public string id;
    public Color color;
    public List<IntVector2> locations;
    public IntVector2 entryPoint;

    public float expansionPassSpeed;
    private float expansionPassCount;
    private int expansionPass;

    public int expansionPassAmountMax = 5;
    public int expansionLengthCutoff = 5;

    /// <summary>
    /// Every location present on the world map; built lazily by Expand, not serialized, and
    /// required by Exist.
    /// </summary>
    private HashSet<IntVector2> locationsCache;

    private int expensions;
    /// <summary>
    /// Frontier: locations found but not yet opened.
    /// </summary>
    private List<IntVector2> newLocations = new List<IntVector2>();
    private HashSet<IntVector2> maxDangerlevelSet = new HashSet<IntVector2>();

    public void Expand()
    {
        // An empty cache is rebuilt too, so a map with no tiles is rescanned on every call.
        if(locationsCache == null || locationsCache.Count == 0)
        {
            locationsCache = new HashSet<IntVector2>();
            for (int i = 0; i < RefugeesGame.GetWorld().map.tiles.Count; i++)
            {
                locationsCache.Add(RefugeesGame.GetWorld().map.tiles[i].location);
            }
        }

        // The fraction is discarded, not carried over, once the count reaches 1. With speed 0.4
        // the count goes 0.4, 0.8, 1.2, giving one pass on the third call and then resetting to 0.
        expansionPassCount += expansionPassSpeed;
        expansionPass = Mathf.FloorToInt(expansionPassCount);
        if (expansionPassCount >= 1.0f)
        {
            expansionPassCount = 0;
        }

        // The first call on an empty faction seeds the entry point as owned, as the only frontier
        // entry and as an existing location.
        if (locations.Count == 0 && newLocations.Count == 0)
        {
            locations.Add(entryPoint);
            locationsCache.Add(entryPoint);
            newLocations.Add(entryPoint);
        }

        // Refill stops after expansionLengthCutoff owned locations have yielded anything; what it
        // finds joins the frontier only, not locations.
        if (newLocations.Count == 0)
        {
            int found = 0;
            List<IntVector2> foundLocs = new List<IntVector2>();
            for (int i = 0; i < locations.Count; i++)
            {
                if (ExpandAt(locations[i], foundLocs) > 0)
                {
                    found++;
                }

                if (found >= expansionLengthCutoff)
                {
                    break;
                }
            }

            newLocations.AddRange(foundLocs);

            RDEBUG.LOG("'new_locations' is empty: found {0} new locations", foundLocs.Count);
        }

        // No whole pass yet, so return before the pass loop and the expensions counter.
        if (expansionPass == 0)
        {
            return;
        }

        if(expansionPass > expansionPassAmountMax)
        {
            expansionPass = expansionPassAmountMax;
        }

        if (locationsCache != null && locationsCache.Count > 0)
        {
            // Each pass works on a snapshot of the frontier, so tiles found in this pass wait for
            // the next one.
            while (expansionPass-- > 0)
            {
                List<IntVector2> foundLocations = new List<IntVector2>();

                IntVector2[] locs = newLocations.ToArray();
                int locationsOpened = 0;
                for (int i = 0; i < locs.Length; i++)
                {
                    // An entry is skipped when Random.Range(0, 2) returns 1; skipped entries stay
                    // on the frontier.
                    if (Refugees.Common.Random.Range(0, 2) == 1)
                    {
                        continue;
                    }

                    // At most expansionLengthCutoff entries are opened per pass.
                    if (locationsOpened == expansionLengthCutoff)
                    {
                        break;
                    }
                    
                    ExpandAt(locs[i], foundLocations);
                    // Opened entries leave the frontier; what they revealed is added after the
                    // loop.
                    newLocations.Remove(locs[i]);
                    locationsOpened++;
                }

                newLocations.AddRange(foundLocations);
                locations.AddRange(foundLocations);
            }

            expansionPass = 0;
        }

        expensions++;
    }

    /// <summary>
    /// Loop variable y moves the column and x moves the row. The filter keeps six neighbours: row
    /// ±1 in the same column, the same row in adjacent columns, and one diagonal pair. That pair is
    /// row - 1 from an even column and row + 1 from an odd one, so from (2, 5) the result is (2,
    /// 4), (2, 6), (1, 5), (3, 5), (1, 4), (3, 4).
    /// </summary>
    private int ExpandAt(IntVector2 location, List<IntVector2> openedLocs)
    {
        int locationsAdded = 0;

        for (int y = -1; y <= 1; y++)
        {
            for (int x = -1; x <= 1; x++)
            {
                if (y == 0 && x == 0)
                {
                    continue;
                }

                IntVector2 neighboure = location;
                neighboure.x += y;
                neighboure.y += x;

                if((x >= 0 && neighboure.x % 2 != 0 && neighboure.y != location.y && y != 0)
                   ||
                   (x < 0 && neighboure.x % 2 == 0 && neighboure.y != location.y && y != 0))
                {
                    continue;
                }

                // A neighbour counts only if it exists on the map and is not owned, on the
                // frontier or already found in this batch, so the return value counts new tiles
                // only.
                if (!(locations.Contains(neighboure) || newLocations.Contains(neighboure) || openedLocs.Contains(neighboure)) && Exist(neighboure))
                {
                    openedLocs.Add(neighboure);

                    locationsAdded++;
                }
            }
        }

        return locationsAdded;
    }

    public DangerLevel GetDangerLevel(IntVector2 location)
    {
        return DangerLevel.high;
    }

    /// <summary>
    /// Counts offsets in the (2·range + 1) square that pass the same stagger filter and are owned
    /// or off the map. It needs locationsCache, so Expand must have run first.
    /// </summary>
    private int GetNeighboursAtDistanceCount(int range, IntVector2 location)
    {
        int count = 0;
        for (int y = -range; y <= range; y++)
        {
            for (int x = -range; x <= range; x++)
            {
                if (y == 0 && x == 0)
                {
                    continue;
                }

                IntVector2 toCheck = location + new IntVector2(y, x);

                if ((x >= 0 && toCheck.x % 2 != 0 && toCheck.y != location.y && y != 0)
                   ||
                   (x < 0 && toCheck.x % 2 == 0 && toCheck.y != location.y && y != 0))
                {
                    continue;
                }

                if (locations.Contains(toCheck) || !Exist(toCheck))
                {
                    count++;
                }
            }
        }

        return count;
    }

    /// <summary>
    /// Linear search; when no record matches, tile stays null and false is returned.
    /// </summary>
    private bool GetAt(IntVector2 location, List<TileInfo> tiles, out TileInfo tile)
    {
        tile = null;

        for (int i = 0; i < tiles.Count; i++)
        {
            if (tiles[i].location == location)
            {
                tile = tiles[i];

                return true;
            }
        }

        return false;
    }

    private bool Exist(IntVector2 location)
    {        
        return locationsCache.Contains(location);
    }

    /// <summary>
    /// Total map locations once the cache exists; before the first Expand, just the owned count.
    /// </summary>
    public int GetMaxLocationsAmount()
    {
        if (locationsCache == null)
        {
            return locations.Count;
        }

        return locationsCache.Count;
    }

    #region Serialization
    /// <summary>
    /// Keys differ from field names (expansionSpeed, expansionCount, expansionAmount) and must
    /// match OnDeserialize. The cache, expansionPassAmountMax and expansionLengthCutoff are not
    /// written.
    /// </summary>
    public void OnSerialize(SMAP map)
    {
        map.Strings["name"] = name;
        map.Strings["id"]  = id;
        map.Objects["color"] = color.ColorToSMAP();
        map["locations"] = locations.ToFS_SerializationList();
        map["newLocations"] = newLocations.ToFS_SerializationList();
        map["entryPoint"] = entryPoint;
        map.Floats["expansionSpeed"] = expansionPassSpeed;
        map.Floats["expansionCount"] = expansionPassCount;
        map.Ints["expansionAmount"] = expansionPass;
    }

    public void OnDeserialize(SMAP map)
    {
        name = map.Strings["name"];
        id = map.Strings["id"];
        color = map.Objects["color"].ColorFromSMAP();
        locations = map.GetObjAs<FS_SerializationList<IntVector2>>("locations");
        newLocations = map.GetObjAs<FS_SerializationList<IntVector2>>("newLocations");
        entryPoint = (IntVector2)map["entryPoint"];
        expansionPassSpeed = map.Floats["expansionSpeed"];
        expansionPassCount = map.Floats["expansionCount"];
        expansionPass = map.Ints["expansionAmount"];
    }
    #endregion
}
