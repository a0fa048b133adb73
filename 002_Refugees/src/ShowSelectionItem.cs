/*
 * Adds a labelled entry to the player HUD's action list and finishes at once; the wrapped action
 * runs only if the player later picks that entry.
 */
using UnityEngine;
using System;

using Refugees.Common;
using Refugees.Common.Types;
using Refugees.EditorAttributes;

using FastSerialization;

public class ShowSelectionItem : HighwayAction
{
    [EditInEditor]
    public LText text { get; set; }
    [EditInEditor]
    public HighwayAction action { get; set; }

    private PlayerHUD m_hud;

    public override void Invoke()
    {
        base.Invoke();

        if (m_hud == null)
        {
            // The HUD is looked up once per instance and cached.
            m_hud = UnityEngine.Object.FindObjectOfType<PlayerHUD>();
        }

        m_hud.m_actions.Add(
            new PlayerHUD.SelectActionItem()
            {
                name = text,
                action = new PushVoidAction(InsertAction)
            }
        );

        m_hud.ShowActions();

        Done();
    }

    void InsertAction()
    {
        // A picked entry puts its action at the front of the parent trigger's queue, or otherwise
        // inserts it as the system's next action.
        if (_parentTrigger != null)
        {
            _parentTrigger.actionsQueue.Insert(0, action);
        }
        else
        {
            _system.insertNext(action, null);
        }
    }

    /// <summary>
    /// Overrides Done without calling the base, only advancing the system to its next action;
    /// nothing happens when no system is set.
    /// </summary>
    override internal void Done()
    {
        if (_system != null)
        {
            _system.next(null);
        }
    }

    public override void OnSerialize(SMAP map)
    {
        base.OnSerialize(map);
        map["text"] = text;
        map["action"] = action;
    }

    public override void OnDeserialize(SMAP map)
    {
        base.OnDeserialize(map);
        text = (LText)map["text"];
        action = (HighwayAction)map["action"];
    }
}
