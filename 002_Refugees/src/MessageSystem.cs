/*
 * Routes event IDs to listeners grouped by EventGroup through one static registry.
 * RegisterListener adds a listener to a group's list, and UnregisterListener removes it. Notify
 * calls OnNotify on every listener of one group, or of all groups when the group is
 * EventGroup.NULL. Notify works on a copy of each list, so a listener may register or unregister
 * during its own callback without disturbing the loop.
 */
using System.Collections.Generic;

using Refugees.Common.Events;
using Refugees.Common.Abstract;

public static class MessageSystem
{
    static Dictionary<EventGroup, List<IListener>> listeners = new Dictionary<EventGroup, List<IListener>>();

    public static void RegisterListener(EventGroup group, IListener listener)
    {
        if (!listeners.ContainsKey(group))
            listeners.Add(group, new List<IListener>());
        listeners[group].Add(listener);
    }

    public static void Notify(EventGroup group, EventID ev)
    {
        if(group == EventGroup.NULL)
        {
            foreach (var entry in listeners)
            {
                List<IListener> copy = new List<IListener>(entry.Value);

                foreach (var list in copy)
                {
                    list.OnNotify(ev);
                }
            }
        }
        else if (listeners.ContainsKey(group))
        {
            List<IListener> copy = new List<IListener>(listeners[group]);
            
            for (int i = 0; i < copy.Count; i++)
            {
                copy[i].OnNotify(ev);
            }
        }
    }

    /// <summary>
    /// The group must already have a list, because an unknown group makes the dictionary indexer
    /// throw.
    /// </summary>
    public static void UnregisterListener(EventGroup group, IListener listener)
    {
        listeners[group].Remove(listener);
    }
}
