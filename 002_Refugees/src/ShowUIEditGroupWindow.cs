/*
 * Opens a window where the player picks which pawns of a named group to keep, within a minimum and
 * maximum count, then queues one of two follow-up actions. Invoke finishes at once when the group
 * name is empty or no group is found; otherwise the window calls OnWindowDone with its result,
 * which trims the group on confirm, schedules onDone or onCancel, destroys the window and ends the
 * action.
 */
using UnityEngine;

using Refugees.Common;
using Refugees.Common.Events;
using Refugees.Common.Types;
using Refugees.Game;
using Refugees.Game.Entities;
using Refugees.Game.UI;
using Refugees.Util;
using Refugees.EditorAttributes;

using FastSerialization;

public class ShowUIEditGroupWindow : HighwayAction
{
    [EditInEditor]
    public SStringProperty targetGroup { get; set; }
    [EditInEditor]
    public LText label { get; set; }
    [EditInEditor]
    public SIntProperty minAmount { get; set; }
    [EditInEditor]
    public SIntProperty maxAmount { get; set; }
    [EditInEditor]
    public HighwayAction onDone { get; set; }
    [EditInEditor]
    public HighwayAction onCancel { get; set; }

    private UIEditGroupWindow m_editGroupWindow;
    private PawnsGroup group;

    public override void Invoke()
    {
        base.Invoke();

        if (string.IsNullOrEmpty(targetGroup))
        {
            Done();
            return;
        }

        group = EntityManager.GetInstance<PawnsGroup>(targetGroup);

        if (group == null)
        {
            Done();
            return;
        }

        GameObject _go = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/UI/UIEditGroupWindow")) as GameObject;
        m_editGroupWindow = _go.GetComponent<UIEditGroupWindow>();
        // The label is passed as a localization ID for the window's label text.
        m_editGroupWindow.labelText.localizationID = label;
        m_editGroupWindow.targetGroup = group;
        m_editGroupWindow.minAmount = minAmount;
        m_editGroupWindow.maxAmount = maxAmount;
        // Once the window is open, OnWindowDone is the only path that ends the action.
        m_editGroupWindow.onDone += OnWindowDone;

        Canvas canvas = CanvasExtension.GetCanvas();
        m_editGroupWindow.transform.SetParent(canvas.transform, false);
        m_editGroupWindow.Show();
    }

    void OnWindowDone(int result)
    {
        HighwayAction action = null;

        // Only a result of 1 applies the selection; any other value counts as cancel and leaves
        // the group untouched.
        if (result == 1)
        {
            System.Collections.Generic.List<Pawn> _selected = m_editGroupWindow.pawnSelection.selectedObjs;

            Pawn[] pawns = group.GetPawns();

            // Every pawn missing from the window's selection is removed from the group; e.g. with
            // pawns A, B and C and only B selected, A and C are removed.
            foreach (Pawn __p in pawns)
            {
                if (!_selected.Contains(__p))
                {
                    group.RemovePawn(__p);
                }
            }

            action = onDone;
        }
        else
        {
            action = onCancel;
        }

        // The follow-up is scheduled before this action's Done: at the front of the parent
        // trigger's queue, else through the system, else on the global highway; a null action
        // schedules nothing.
        if (action != null)
        {
            if (_parentTrigger != null)
            {
                _parentTrigger.actionsQueue.Insert(0, action);
            }
            else if (_system != null)
            {
                _system.insertNext(action, null);
            }
            else
            {
                ActionsHighway.InsertNext(action, null);
            }
        }

        GameObject.Destroy(m_editGroupWindow.gameObject);
        Done();
    }

    public override void OnSerialize(SMAP map)
    {
        base.OnSerialize(map);
        map["targetGroup"] = targetGroup;
        map["label"] = label;
        map["minAmount"] = minAmount;
        map["maxAmount"] = maxAmount;
        map["onDone"] = onDone;
        map["onCancel"] = onCancel;
    }

    public override void OnDeserialize(SMAP map)
    {
        base.OnDeserialize(map);
        targetGroup = (SStringProperty)map["targetGroup"];
        label = (LText)map["label"];
        minAmount = (SIntProperty)map["minAmount"];
        maxAmount = (SIntProperty)map["maxAmount"];
        onDone = (HighwayAction)map["onDone"];
        onCancel = (HighwayAction)map["onCancel"];
    }
}
