/*
 * Times code with stopwatches kept in a static dictionary by id: StartWatch starts one and returns
 * its id, GetMilliseconds reads it (-1 if the id is unknown), and StopWatch stops and removes it.
 * The overloads without an id use the newest id issued.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

public static class DebugWatches
{
    public class DebugWatch : Stopwatch
    {
    }

    private static UInt16 totalWatches = 0;

    private static Dictionary<UInt16, DebugWatch> watches = new Dictionary<UInt16, DebugWatch>();

    public static UInt16 StartWatch()
    {
        DebugWatch stopWatch = new DebugWatch();
        stopWatch.Start();

        // Ids start at 1; after 65535 the counter wraps to 0, and Add throws if that id is still
        // held.
        watches.Add(++totalWatches, stopWatch);
        return totalWatches;
    }

    public static Int64 GetMilliseconds(UInt16 id)
    {
        if (watches.ContainsKey(id))
            return watches[id].ElapsedMilliseconds;

        return -1;
    }

    public static Int64 GetMilliseconds()
    {
        return GetMilliseconds(totalWatches);
    }

    public static bool StopWatch(UInt16 id)
    {
        if (watches.ContainsKey(id))
        {
            var stopWatch = watches[id];
            watches.Remove(id);
            stopWatch.Stop();

            return true;
        }

        return false;
    }

    public static bool StopWatch()
    {
        return StopWatch(totalWatches);
    }

}
