/*
 * Runs the action paired with the first true condition. The conditions are checked in order, and
 * only the first true one picks the action at the same index in actions. Inside a trigger, that
 * action goes to the front of the trigger's queue; otherwise it goes to the system through
 * insertNext. When no condition is true, the action just finishes.
 */
using UnityEngine;
using FastSerialization;
using Refugees.EditorAttributes;
using Refugees.Conditions;

public class SwitchConditionAction : HighwayAction
{
    [EditInEditor]
    public Condition[] conditions { get; set; }

    [EditInEditor]
    public HighwayAction[] actions { get; set; }

    public override void Invoke()
    {
        base.Invoke();

        HighwayAction action = null;

        // Conditions after the first true one are not evaluated.
        for (int i = 0; i < conditions.Length; i++)
        {
            if(conditions[i].IsTrue())
            {
                action = actions[i];
                break;
            }
        }

        if(action != null)
        {
            // The chosen action inherits this action's trigger and system, so it runs in the same
            // context.
            action._parentTrigger = _parentTrigger;
            action._system = _system;

            if (_parentTrigger != null)
            {
                _parentTrigger.actionsQueue.Insert(0, action);
            }
            else
            {
                _system.insertNext(action, null);
            }
        }

        Done();
    }

    public override void OnSerialize(SMAP map)
    {
        base.OnSerialize(map);

        map["conditions"] = FS_Utility.ToFS_SerializationList(conditions);
        map["actions"] = FS_Utility.ToFS_SerializationList(actions);
    }

    public override void OnDeserialize(SMAP map)
    {
        base.OnDeserialize(map);

        conditions = (Condition[])FS_Utility.GetObjAs<FS_SerializationList<Condition>>(map, "conditions");
        actions = (HighwayAction[])FS_Utility.GetObjAs<FS_SerializationList<HighwayAction>>(map, "actions");
    }
}
