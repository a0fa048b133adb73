/*
 * A sequence action that, when run, puts its child actions in order at the front of whichever
 * queue drives it, then finishes at once so that queue moves on to the first child. With a parent
 * trigger, the children go into that trigger's queue. Without one, they are spliced into the
 * highway.
 */
using FastSerialization;
using Refugees.EditorAttributes;
using System.Collections.Generic;

public class ActionsSequence : HighwayAction
{
    #region editor

    [EditInEditor]
    public HighwayAction[] actions { get; set; }

    #endregion editor

    public ActionsSequence()
    {
    }

    public ActionsSequence(params HighwayAction[] actions)
    {
        this.actions = actions;
    }

    public override void Invoke()
    {
        base.Invoke();
        if (actions != null && actions.Length > 0)
        {
            if (_parentTrigger != null)
            {
                // The whole array goes in at index 0 in one step, so the children keep their order
                // ahead of the trigger's remaining items.
                _parentTrigger.actionsQueue.InsertRange(0, actions);
            }
            else
            {
                // Each child goes in right after the previous one, so the order is kept. For
                // example, [A,B,C] gives A at the head, then B after A, then C after B, producing
                // A,B,C ahead of the rest.
                _system.insertNext(actions[0]);
                for (int i = 1; i < actions.Length; i++)
                {
                    _system.insert(actions[i - 1], actions[i]);
                }
            }
        }

        // Done runs only after the children are queued, so the next step it triggers starts the
        // first child.
        Done();
    }

    #region fastserialization

    public override void OnSerialize(SMAP map)
    {
        base.OnSerialize(map);
        map["actions"] = FS_Utility.ToFS_SerializationList(actions);
    }

    public override void OnDeserialize(SMAP map)
    {
        base.OnDeserialize(map);
        actions = (HighwayAction[])(FS_SerializationList<HighwayAction>)(object)map["actions"];
    }

    #endregion fastserialization
}
