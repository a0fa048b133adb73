/*
 * Restarts the trigger that owns this action. Done clears the trigger's queue and its done and
 * invoked flags, activates it again, and detaches from it before the base Done runs.
 */
using UnityEngine;
using FastSerialization;

public class TriggerReset : HighwayAction
{
    public override void Invoke()
    {
        base.Invoke();

        Done();
    }

    internal override void Done()
    {
        if (_parentTrigger != null)
        {
            _parentTrigger.actionsQueue = null;
            _parentTrigger.done = false;
            _parentTrigger.invoked = false;
            _parentTrigger.Activate();
            _parentTrigger = null;
        }
        base.Done();
    }
}
