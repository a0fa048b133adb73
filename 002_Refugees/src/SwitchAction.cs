/*
 * Chooses one follow-up action by comparing switchValue with each entry of switchTargets in order.
 * The first match schedules the action at the same index in switchActions; no match schedules
 * nothing. Inside a trigger, the chosen action goes to the front of that trigger's queue. Without
 * a trigger, it goes to the system through insertNext. This action then finishes at once.
 */
using UnityEngine;
using FastSerialization;
using Refugees.EditorAttributes;
using Refugees.Common.Types;

public class SwitchAction : HighwayAction
{
    [EditInEditor]
    public SProperty switchValue { get; set; }

    [EditInEditor]
    public SProperty[] switchTargets { get; set; }

    /// <summary>
    /// A parallel array to switchTargets: it needs an entry at every index that can match.
    /// </summary>
    [EditInEditor]
    public HighwayAction[] switchActions { get; set; }

    public override void Invoke()
    {
        base.Invoke();

        if (_parentTrigger == null)
        {
            for (int i = 0; i < switchTargets.Length; i++)
            {
                if (switchValue.CompareSProperty(switchTargets[i]))
                {
                    // In this branch _parentTrigger is null, so the chosen action is also left
                    // without a parent trigger.
                    switchActions[i]._parentTrigger = _parentTrigger;
                    switchActions[i]._system = _system;
                    _system.insertNext(switchActions[i], null);
                    break;
                }
            }
        }
        else
        {
            for (int i = 0; i < switchTargets.Length; i++)
            {
                if (switchValue.CompareSProperty(switchTargets[i]))
                {
                    // The chosen action takes this action's trigger and system, so it runs in the
                    // same context.
                    switchActions[i]._parentTrigger = _parentTrigger;
                    switchActions[i]._system = _system;
                    // Inserting at index 0 makes the chosen action run before the trigger's other
                    // queued actions.
                    _parentTrigger.actionsQueue.Insert(0, switchActions[i]);
                    break;
                }
            }
        }

        Done();
    }

    public override void OnSerialize(SMAP map)
    {
        base.OnSerialize(map);

        map["switchValue"] = switchValue;
        map["switchTargets"] = FS_Utility.ToFS_SerializationList(switchTargets);
        map["switchActions"] = FS_Utility.ToFS_SerializationList(switchActions);
    }

    public override void OnDeserialize(SMAP map)
    {
        base.OnDeserialize(map);

        switchValue = (SProperty)map["switchValue"];
        switchTargets = (SProperty[])((FS_SerializationList<SProperty>)map["switchTargets"]);
        switchActions = (HighwayAction[])((FS_SerializationList<HighwayAction>)map["switchActions"]);
    }
}
