using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// unity animation events manager.cs
/// Utility class which allows user to have multiple clients for animation attachment point to make it easier when you need to
/// has multiple animation events at the same moment, without having to write custom script per each animation.
/// This utility script accepts a void delegate as an animation event with all its client invoked once the animation event hits.
/// </summary>
public class UnityAnimationEventsManager : MonoBehaviour
{
    #region delegates

    public delegate void ANIMATION_EVENT();

    #endregion delegates

    private class _eventHolder
    {
        public object m_obj;
        public ANIMATION_EVENT m_callback;

        public _eventHolder(object obj, ANIMATION_EVENT callback)
        {
            m_obj = obj;
            m_callback = callback;
        }
    }

    private Dictionary<string, List<_eventHolder>> m_callbacks = new Dictionary<string, List<_eventHolder>>();

    /// <summary>
    /// Bind a callback to the specified event.
    /// </summary>
    /// <param name="name">event name as string</param>
    /// <param name="obj">a unique owner of this callback function in which allows us to invoke different functions with the same function name</param>
    /// <param name="callback">the callback void delegate</param>
    public void Bind(string name, object obj, ANIMATION_EVENT callback)
    {
        // One name may hold many listeners, and the same owner and callback pair may be bound more
        // than once.
        if (m_callbacks.ContainsKey(name) == false)
            m_callbacks.Add(name, new List<_eventHolder>());
        m_callbacks[name].Add(new _eventHolder(obj, callback));
    }

    public void Unbind(string name, object obj, ANIMATION_EVENT callback)
    {
        if (m_callbacks.ContainsKey(name) == false)
            return;
        // Only the first matching binding is removed. Duplicates need one Unbind each, and an
        // empty list stays in the dictionary.
        for (int i = 0; i < m_callbacks[name].Count; i++)
        {
            _eventHolder e = m_callbacks[name][i];
            // Owners are compared by reference. Delegates are compared by value, so a fresh
            // delegate for the same method and target still matches.
            if (e.m_obj == obj && e.m_callback == callback)
            {
                m_callbacks[name].RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// This calls only the listeners bound with this owner, in the order they were bound.
    /// </summary>
    public void InvokeCallback(string name, object obj)
    {
        if (m_callbacks.ContainsKey(name) == false)
            return;
        foreach (_eventHolder callbackObj in m_callbacks[name].ToArray())
            if (callbackObj.m_obj == obj)
                callbackObj.m_callback();
    }

    public void InvokeCallbacks(string name)
    {
        if (m_callbacks.ContainsKey(name) == false)
            return;
        // Callbacks run from a copy of the list, so binding or unbinding this name from inside a
        // callback takes effect on the next invoke.
        foreach (_eventHolder callbackObj in m_callbacks[name].ToArray())
            callbackObj.m_callback();
    }
}
