/*
 * Finishes at once, after clearing its parent trigger, so the base Done runs without one.
 */
using UnityEngine;
using FastSerialization;

public class TriggerReturn : HighwayAction
{
    public override void Invoke()
    {
        base.Invoke();

        Done();
    }

    internal override void Done()
    {
        _parentTrigger = null;
        base.Done();
    }
}
