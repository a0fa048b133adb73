using FastSerialization;
using Refugees.Util;
using System.Collections.Generic;

/// <summary>
/// ActionHighway.cs
/// this would be a part of a system which deal with queue like action, each action has a  single method called Invoke at its core,
/// this somehow resembles that of a node based system.
/// </summary>
/// <methods>
/// Main(
/// clear: clears the array
/// cancel all: cancels all the invoked actions
/// ClearAll: clears the array
/// IsEmpty: check if there is no current action
/// )
/// Accessor(
/// Static : check the head of the list without poping it
/// Non-Static : the above but require instance reference
/// )
/// Insert(
/// Static : Insert to the top of the list at step after the rest
/// Non-Static : same as above but for particular instance
/// )
/// Push(
/// Static.
/// Non-Static.
/// Instance.
/// )
/// Range(
/// Static;
/// Non-Static;
/// )
/// lock : lock the usage of the queue list so only the key holder can add actions
/// </methods>

public class ActionsHighway
{
    public static ActionsHighway instance { get; private set; }
    public _HighwayAction currentAction { get; internal set; }
    public object password { get; private set; }
    private _HighwayAction lastAction;
    private List<_HighwayAction> actions = new List<_HighwayAction>();

    // has to be called to re-init the highway before using it
    public static void Init()
    {
        instance = new ActionsHighway();
    }

    // MAIN.
    public void pushAction(_HighwayAction action, object key = null)
    {
        // While locked, any call without the matching key is dropped silently. The check compares
        // references, not values.
        if (password != null && password != key)
            return;

        actions.Add(action);

        if (currentAction == null)
            next();
    }

    public void insertNext(_HighwayAction action, object key = null)
    {
        if (password != null && password != key)
            return;
        actions.Insert(0, action);

        if (currentAction == null)
            next();
    }

    public void insert(_HighwayAction after, _HighwayAction action, object key = null)
    {
        if (password != null && password != key)
            return;
        // If after is not queued, IndexOf returns -1, so the action lands at the front.
        int key_index = actions.IndexOf(after);
        actions.Insert(key_index + 1, action);

        if (currentAction == null)
            next();
    }

    public void insertRangeNext(IEnumerable<_HighwayAction> arr, object key = null)
    {
        if (password != null && password != key)
            return;

        var itr = arr.GetEnumerator();
        int u = 0;
        while (itr.MoveNext())
        {
            // The items keep their order at the front of the queue. For example, with queue [X]
            // and input [A,B], the queue becomes [A,B,X].
            actions.Insert(u++, itr.Current);
        }

        // If the queue is idle, the first item starts once all of them are in place.
        if (currentAction == null)
            next(key);
    }

    public bool hasAction(_HighwayAction action)
    {
        return actions.Contains(action);
    }

    public void clear()
    {
        if (lastAction != null)
            lastAction = null;
        actions.Clear();
        if (currentAction != null)
            currentAction = null;
    }

    public static void PushAction(_HighwayAction action, object key = null)
    {
        if (instance.password != null && instance.password != key)
            return;

        instance.actions.Add(action);

        if (instance.currentAction == null)
            instance.next();
    }

    public static void PushRange(IEnumerable<_HighwayAction> arr, object key = null)
    {
        if (instance.password != null && instance.password != key)
            return;
        var itr = arr.GetEnumerator();
        while (itr.MoveNext())
        {
            instance.actions.Add(itr.Current);
            if (instance.currentAction == null)
                instance.next(key);
        }
    }

    public static void InsertAction(_HighwayAction after, _HighwayAction action, object key = null)
    {
        if (instance.password != null && instance.password != key)
            return;
        // Unlike the instance insert, nothing is added when after is not queued. The queue is
        // still advanced if idle.
        if (instance.actions.Contains(after) == true)
        {
            int key_index = instance.actions.IndexOf(after);
            instance.actions.Insert(key_index + 1, action);
        }
        if (instance.currentAction == null)
            instance.next();
    }

    public static void InsertNext(_HighwayAction action, object key = null)
    {
        if (instance.password != null && instance.password != key)
            return;
        instance.actions.Insert(0, action);

        if (instance.currentAction == null)
            instance.next();
    }

    public static void InsertRangeNext(IEnumerable<_HighwayAction> arr, object key = null)
    {
        if (instance.password != null && instance.password != key)
            return;

        var itr = arr.GetEnumerator();
        int u = 0;
        while (itr.MoveNext())
        {
            instance.actions.Insert(u++, itr.Current);
        }

        if (instance.currentAction == null)
            instance.next(key);
    }

    public static void InsertRangeNext<T>(IEnumerable<T> arr, object key = null) where T : _HighwayAction
    {
        if (instance.password != null && instance.password != key)
            return;

        var itr = arr.GetEnumerator();
        int u = 0;
        while (itr.MoveNext())
        {
            instance.actions.Insert(u++, itr.Current);
        }

        if (instance.currentAction == null)
            instance.next(key);
    }

    public static bool HasAction(_HighwayAction action)
    {
        if (instance == null)
            return false;
        return instance.hasAction(action);
    }

    public static void Replace(_HighwayAction o, _HighwayAction n)
    {
        if (instance.actions.Contains(o) == true)
        {
            int u = instance.actions.IndexOf(o);
            instance.actions[u] = n;
        }

        if (instance.currentAction == null)
            instance.next();
    }

    public static void CancelAll()
    {
        List<HighwayAction> actions = HighwayAction.GetActions();
        RDEBUG.LOG("Canceling all invoked actions! Actions count {0}", actions.Count);
        // This loop relies on each Cancel removing the action from the list through Done. An
        // override that skips Done would loop forever.
        while (actions.Count != 0)
        {
            actions[0].Cancel();
        }
        RDEBUG.LOG("Done canceling all invoked actions!");
    }

    public static void ClearAll()
    {
        if (instance.lastAction != null)
            instance.lastAction = null;
        instance.actions.Clear();
        if (instance.currentAction != null)
            instance.currentAction = null;
    }

    public void next(object key = null)
    {
        // Only the action that is running, or a caller passing it as the key, can advance the
        // queue. A stray Done or Next with another key is ignored. When lastAction is null, anyone
        // may advance.
        if (lastAction != null && lastAction != key)
            return;

        // This is cleared before invoking, so an action that finishes inside Invoke can advance
        // straight to the next one through recursion.
        currentAction = null;
        if (actions.Count > 0)
        {
            currentAction = actions[0];
            actions.RemoveAt(0);

            // lastAction becomes the key that this action's Done must pass to next.
            lastAction = currentAction;
            currentAction._system = this;

            DebugConsole.Log("invoking next action {0}", currentAction);
            currentAction.Invoke();
        }
        else
            lastAction = null;
    }

    public static void Next(object key = null)
    {
        if (instance != null)
            instance.next(key);
    }

    public static void LockQueue(object key)
    {
        instance.password = key;
    }

    public static void UnlockQueue()
    {
        instance.password = null;
    }

    public List<_HighwayAction> GetActions()
    {
        // This returns a copy, so callers cannot change the queue through it.
        return new List<_HighwayAction>(actions);
    }

    public static bool IsEmpty()
    {
        if (instance == null)
            return true;
        // Only the running action is checked; queued but unstarted actions do not count.
        return instance.currentAction == null;
    }

    public static _HighwayAction GetCurrent()
    {
        if (instance == null)
            return null;
        return instance.currentAction;
    }

    public int getLength()
    {
        return actions.Count;
    }

    public static int GetLength()
    {
        if (instance == null)
            return 0;
        return instance.getLength();
    }

    //internal class for highway action to manage state.
    public abstract class _HighwayAction : IFSSerializable
    {
        internal ActionsHighway _system;

        //main
        public abstract void Invoke();

        protected _HighwayAction()
        {
        }

        public virtual void Cancel()
        {
            Done();
        }

        //will handle all operation to interact with the controller regarding the current status of the runner queue.
        internal virtual void Done()
        {
            // An action that was never started by a highway finishes without advancing anything.
            if (_system != null)
                _system.next(this);
        }

        #region fastserialization

        public virtual void OnSerialize(SMAP map)
        {
            map.name = FS_Utility.GetFastSerializationTypeName(GetType());
        }

        public virtual void OnDeserialize(SMAP map)
        {
        }

        #endregion fastserialization
    }
}
