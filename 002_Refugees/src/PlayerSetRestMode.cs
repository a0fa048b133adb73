/*
 * Puts the player HUD into rest mode with the editor options and waits on world events until
 * resting ends. Invoke registers the action as a listener and clears _system.currentAction.
 * OnNotify counts NEW_DAY events while rest time is passing and ends the rest after the set number
 * of days. On the next notification it restores itself as the current action and completes, and
 * Done unregisters and resets the count.
 */
using Refugees.Common.Abstract;
using Refugees.Common.Events;
using Refugees.Common.Types;
using Refugees.EditorAttributes;
using Refugees.Game;
using Refugees.Game.Entities;
using UnityEngine;

public class PlayerSetRestMode : HighwayAction, IListener
{
    [EditInEditor]
    public bool forceSkipDays { get; set; }

    [EditInEditor]
    public SIntProperty skipDaysCount { get; set; }

    [EditInEditor]
    public bool dontRegainEnergy { get; set; }

    [EditInEditor]
    public bool hideControll  { get; set; }

    /// <summary>
    /// Counts NEW_DAY events during one rest; it is not saved and is reset to zero by Done.
    /// </summary>
    private int daysCount;

    public override void Invoke()
    {
        base.Invoke();
        MessageSystem.RegisterListener(EVENT_GROUPS.WORLD_EVENT_GROUP, this);
        hud = MonoBehaviour.FindObjectOfType<PlayerHUD>();
        hud.restMode.forceSkipDays = forceSkipDays;
        hud.restMode.showStopAction = !hideControll;
        hud.restMode.dontRegainEnergy = dontRegainEnergy;
        // Cleared so the system has no current action while resting; OnNotify sets it back before
        // completing.
        _system.currentAction = null;
        hud.ToRest();
    }

    private PlayerHUD hud;

    public void OnNotify(EventID ev)
    {
        // Once pastTime is false the rest is over. The first notification completes the action,
        // and later ones return once currentAction is set.
        if (!hud.restMode.pastTime)
        {
            if (_system.currentAction == null)
            {
                _system.currentAction = this;
                Done();
            }
            return;
        }
        // The post-increment compares the old count, so with skipDaysCount 2 the third NEW_DAY
        // (counts 0, 1, 2) ends resting.
        if (ev == EVENTS.NEW_DAY && daysCount++ == skipDaysCount)
        {
            hud.restMode.pastTime = false;
        }
    }

    internal override void Done()
    {
        MessageSystem.UnregisterListener(EVENT_GROUPS.WORLD_EVENT_GROUP, this);
        daysCount = 0;
        base.Done();
    }

    public override void OnSerialize(FastSerialization.SMAP map)
    {
        base.OnSerialize(map);
        map.Bools["forceSkipDays"] = forceSkipDays;
        map["skipDaysCount"] = skipDaysCount;
        map.Bools["hideControll"] = hideControll;
        map.Bools["dontRegainEnergy"] = dontRegainEnergy;
    }

    public override void OnDeserialize(FastSerialization.SMAP map)
    {
        base.OnDeserialize(map);
        forceSkipDays = map.Bools["forceSkipDays"];
        skipDaysCount = (SIntProperty) map["skipDaysCount"];
        hideControll = map.Bools["hideControll"];
        dontRegainEnergy = map.Bools["dontRegainEnergy"];
    }
}
