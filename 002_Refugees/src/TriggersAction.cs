/*
 * Applies one operation, chosen by actionType, to each trigger named in triggers. The operations
 * are activate, deactivate, invoke, invoke with instant set, set the done flag, or copy actions
 * into the current trigger; the _new variants fetch triggers through GetTriggerAsNew instead of
 * GetTrigger. Each trigger that is found writes its dataID to LAST_TRIGGER before it is acted on,
 * and names that find nothing are skipped. doneBefore decides whether this action finishes before
 * or after the operation.
 */
using UnityEngine;
using Refugees.EditorAttributes;
using Refugees.Common.Types;
using FastSerialization;

public class TriggersAction : HighwayAction
{
    /// <summary>
    /// Stored as an int when serialized, so reordering these values changes how saved data reads.
    /// </summary>
    public enum TriggerActionType
    {
        activate,
        activate_new,
        deactivate,
        invoke,
        invoke_new,
        invoke_next,
        invoke_next_new,
        done,
        doneCurrent,
        add_to_current
    }

    [EditInEditor]
    public TriggerActionType actionType { get; set; }

    [EditInEditor]
    public bool doneBefore { get; set; }

    [EditInEditor]
    public SStringProperty[] triggers { get; set; }

    public TriggersAction() { }

    /// <summary>
    /// For building the action in code, without the editor.
    /// </summary>
    public TriggersAction(TriggerActionType actionType, params SStringProperty[] triggers)
    {
        this.actionType = actionType;
        this.triggers = triggers;
    }

    public override void Invoke()
    {
        base.Invoke();

        // When doneBefore is true, the action finishes before the operation runs; otherwise the
        // check after the switch calls Done. Exactly one of the two calls runs.
        if(doneBefore)
        {
            Done();
        }

        switch (actionType)
        {
            case TriggerActionType.activate:
                ActivateAll(); break;
            case TriggerActionType.activate_new:
                ActivateAllNew(); break;
            case TriggerActionType.deactivate:
                DeactivateAll(); break;
            case TriggerActionType.invoke:
                InvokeAll(); break;
            case TriggerActionType.invoke_new:
                InvokeAllNew(); break;
            case TriggerActionType.invoke_next:
                InvokeAllNext(); break;
            case TriggerActionType.invoke_next_new:
                InvokeAllNextNew(); break;
            case TriggerActionType.done:
                DoneTrigger(); break;
            case TriggerActionType.doneCurrent:
                DoneCurrentTrigger(); break;
            case TriggerActionType.add_to_current:
                AddToCurrent();break;
        }

        if(!doneBefore)
        {
            Done();
        }
    }

    /// <summary>
    /// Walks the list forward, so LAST_TRIGGER ends holding the last listed trigger that was found.
    /// </summary>
    private void ActivateAll()
    {
        for (int i = 0; i < triggers.Length; i++)
        {
            var trigger = TriggersManager.GetTrigger(triggers[i]);
            if (trigger != null)
            {
                ValuesStorage.Main.SetString("LAST_TRIGGER", trigger.dataID);
                trigger.Activate();
            }
        }
    }

    private void ActivateAllNew()
    {
        for (int i = 0; i < triggers.Length; i++)
        {
            // The property is cast to its string, which names the trigger passed to
            // GetTriggerAsNew.
            var newTr = TriggersManager.GetTriggerAsNew((string)triggers[i]);
            if(newTr != null)
            {
                ValuesStorage.Main.SetString("LAST_TRIGGER", newTr.dataID);
                newTr.Activate();
            }
        }
    }

    private void DeactivateAll()
    {
        for (int i = 0; i < triggers.Length; i++)
        {
            var trigger = TriggersManager.GetTrigger(triggers[i]);
            if (trigger != null)
            {
                ValuesStorage.Main.SetString("LAST_TRIGGER", trigger.dataID);
                trigger.Deactivate();
            }
        }
    }

    /// <summary>
    /// The invoke, done and add operations walk the list backward. Example: for [A, B], B is
    /// invoked first, then A, and LAST_TRIGGER ends holding A.
    /// </summary>
    private void InvokeAll()
    {
        for (int i = triggers.Length - 1; i >= 0; i--)
        {
            var trigger = TriggersManager.GetTrigger(triggers[i]);
            if (trigger != null)
            {
                ValuesStorage.Main.SetString("LAST_TRIGGER", trigger.dataID);
                trigger.Invoke();
            }
        }
    }

    private void InvokeAllNew()
    {
        for (int i = triggers.Length - 1; i >= 0; i--)
        {
            var newTr = TriggersManager.GetTriggerAsNew((string)triggers[i]);
            if (newTr != null)
            {
                ValuesStorage.Main.SetString("LAST_TRIGGER", newTr.dataID);
                newTr.Invoke();
            }
        }
    }

    /// <summary>
    /// Differs from InvokeAll only by setting instant on each trigger before invoking it.
    /// </summary>
    private void InvokeAllNext()
    {
        for (int i = triggers.Length - 1; i >= 0; i--)
        {
            var trigger = TriggersManager.GetTrigger(triggers[i]);
            if (trigger != null)
            {
                ValuesStorage.Main.SetString("LAST_TRIGGER", trigger.dataID);
                trigger.instant = true;
                trigger.Invoke();
            }
        }
    }

    private void InvokeAllNextNew()
    {
        for (int i = triggers.Length - 1; i >= 0; i--)
        {
            var newTr = TriggersManager.GetTriggerAsNew((string)triggers[i]);
            if (newTr != null)
            {
                ValuesStorage.Main.SetString("LAST_TRIGGER", newTr.dataID);
                newTr.instant = true;
                newTr.Invoke();
            }
        }
    }

    /// <summary>
    /// Only sets the done flag; the trigger is neither invoked nor deactivated here.
    /// </summary>
    private void DoneTrigger()
    {
        for (int i = triggers.Length - 1; i >= 0; i--)
        {
            var trigger = TriggersManager.GetTrigger(triggers[i]);
            if (trigger != null)
            {
                ValuesStorage.Main.SetString("LAST_TRIGGER", trigger.dataID);
                trigger.done = true;
            }
        }
    }

    /// <summary>
    /// Ignores the triggers list and acts on Trigger.lastInvokedTrigger.
    /// </summary>
    private void DoneCurrentTrigger()
    {
        var trigger = Trigger.lastInvokedTrigger;
        if (trigger != null)
        {
            ValuesStorage.Main.SetString("LAST_TRIGGER", trigger.dataID);
            trigger.done = true;
        }
    }

    /// <summary>
    /// Puts each named trigger's actions at the front of the parent trigger's queue. Walking
    /// backward while inserting at 0 keeps the listed order. Example: [A, B], where A holds a1, a2
    /// and B holds b1, gives a queue starting a1, a2, b1.
    /// </summary>
    private void AddToCurrent()
    {
        var currTr = _parentTrigger;

        if(currTr == null)
        {
            // Without a parent trigger there is no queue to add to, so nothing happens.
            return;
        }

        for (int i = triggers.Length - 1; i >= 0; i--)
        {
            var newTr = TriggersManager.GetTrigger((string)triggers[i]);
            if (newTr != null)
            {
                currTr.actionsQueue.InsertRange(0, newTr.actions);
            }
        }
    }


    public override void OnSerialize(SMAP map)
    {
        base.OnSerialize(map);

        map.Ints["actionType"] = (int)actionType;
        map.Bools["doneBefore"] = doneBefore;
        map["triggers"] = FS_Utility.ToFS_SerializationList(triggers);
    }

    public override void OnDeserialize(SMAP map)
    {
        base.OnDeserialize(map);

        actionType = (TriggerActionType)map.Ints["actionType"];
        doneBefore = map.Bools["doneBefore"];
        triggers = (SStringProperty[])((FS_SerializationList<SStringProperty>)map["triggers"]);
    }
}
