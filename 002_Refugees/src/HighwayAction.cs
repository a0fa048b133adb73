/*
 * A shared base for queue actions that records every running action in one static list. Invoke
 * gives the action a fresh ID and adds it to the list. Done removes it, advances any parent
 * trigger, and then hands control back to the highway. Cancel detaches the trigger first and then
 * goes through Done. ActionsHighway.CancelAll keeps cancelling the head of this list until the
 * list is empty.
 */
using FastSerialization;
using Refugees.EditorAttributes;
using Refugees.Util;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// HighwayAction.cs
/// this would be a part of a system. This one is instantiated out out the box.
/// Invoked actions are tracked in a static list until they are done or cancelled.
/// </summary>
/// <fields>
/// Internal Name
/// skip
/// </fields>
/// <methods>
/// Invoke
/// cancel
/// done
/// </methods>

public abstract class HighwayAction : ActionsHighway._HighwayAction
{
    /// <summary>
    /// When set, Done advances this trigger. Cancel clears it, so a cancelled action does not
    /// advance the trigger.
    /// </summary>
    internal Trigger _parentTrigger;

    #region fields

    [EditInEditor]
    public string internalName { get; set; }

    [EditInEditor]
    public bool skip { get; set; }

    #endregion fields

    /// <summary>
    /// Holds 0 until the first Invoke.
    /// </summary>
    private int m_invokeID;

    private static readonly List<HighwayAction> s_invoked_actions = new List<HighwayAction>();
    private static int s_invokeIDCounter = 0;

    public override void Invoke()
    {
        // The counter is pre-incremented, so the first invoke gets ID 1 and the next gets 2.
        // Invoking the same action again gives it a new ID.
        m_invokeID = s_invokeIDCounter = s_invokeIDCounter + 1;
        s_invoked_actions.Add(this);
        RDEBUG.LOG("Invoked - {0} {1}: {2} {3}", this, m_invokeID, internalName, _parentTrigger != null ? _parentTrigger.dataID : string.Empty);
    }

    public override void Cancel()
    {
        _parentTrigger = null;
        base.Cancel();
    }

    internal override void Done()
    {
        // List.Remove takes out only the first matching entry.
        s_invoked_actions.Remove(this);
        if (_parentTrigger != null)
            _parentTrigger.Next();
        base.Done();
    }

    public int GetInvokeID()
    {
        return m_invokeID;
    }

    #region fastserialization

    public override void OnSerialize(SMAP map)
    {
        base.OnSerialize(map);
        map.Strings["internalName"] = internalName;
        map.Bools["skip"] = skip;
    }

    public override void OnDeserialize(SMAP map)
    {
        base.OnDeserialize(map);
        internalName = map.Strings["internalName"];
        skip = map.Bools["skip"];
    }

    #endregion fastserialization

    // convinience operators
    public static Action ToSA_Invoke(HighwayAction action)
    {
        if (action == null)
            return null;
        // Returned as a method group, so the action runs directly and skips the queue.
        return action.Invoke;
    }

    public static Action ToSA_Push(HighwayAction action)
    {
        if (action == null)
            return null;
        // This pushes onto the static instance, so ActionsHighway.Init must already have run.
        return () => ActionsHighway.PushAction(action);
    }

    public static List<HighwayAction> GetActions()
    {
        // This is the live list, not a copy. CancelAll's loop depends on Done shrinking it.
        return s_invoked_actions;
    }

    public static implicit operator Action(HighwayAction action)
    {
        // Converting to an Action queues the action rather than running it. A null action converts
        // to null.
        return ToSA_Push(action);
    }
}
