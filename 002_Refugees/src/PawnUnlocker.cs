/*
 * Unlocks a pawn when a matching event arrives and its condition holds, in the same way as
 * Achievement, but it calls the base hooks first. After unlocking it stops listening and loads the
 * pawn entity to get its name. It then raises the character-unlocked game event and queues a
 * notification action that shows that name.
 */
using Refugees;
using Refugees.Common.Abstract;
using Refugees.Common.Events;
using Refugees.Conditions;
using Steamworks;
using UnityEngine;
using FastSerialization;
using Refugees.EditorAttributes;
using Refugees.Common.Types;
using Refugees.Game.Entities;

public class PawnUnlocker : GameListener
{
    [EditInEditor]
    public EventGroup m_notification_group { get; set; }
    [EditInEditor]
    public EventID m_notification_ID { get; set; }
    [EditInEditor]
    public Condition m_unlockCondition { get; set; }
    [EditInEditor]
    public string m_unlockPawn { get; set; }
    [EditInEditor]
    public LText m_unlockPawnDescText { get; set; }

    public override void Activate()
    {
        base.Activate();
        MessageSystem.RegisterListener(m_notification_group, this);
    }

    public override void Deactivate()
    {
        base.Deactivate();
        MessageSystem.UnregisterListener(m_notification_group, this);
    }

    public override void OnNotify(EventID ev)
    {
        // An empty notification ID matches every event in the group, and a null condition unlocks
        // at once.
        if (ev == m_notification_ID || string.IsNullOrEmpty(m_notification_ID))
        {
            if (m_unlockCondition == null || m_unlockCondition.IsTrue())
            {
                PawnUnlockersManager.UnlockPawn(m_unlockPawn);
                // Unregistered before the event below is raised, so this unlocker is no longer
                // listening when that event goes out.
                Deactivate();

                Pawn pawn = EntityManager.LoadEntity<Pawn>(m_unlockPawn);
                MessageSystem.Notify(Refugees.Game.EVENT_GROUPS.GAME_MODE_EVENT_GROUP, Refugees.Game.EVENTS.CHARACTER_UNLOCKED);
                ActionsHighway.PushAction(new NotificationAction(new LText(), new LText("charcter_unlock_message", pawn.name), new LText("character_unlock_button")), null);
            }
        }
    }

    /// <summary>
    /// Unlike OnNotify, a null condition counts as not unlocked here.
    /// </summary>
    public bool IsUnlocked()
    {
        if (m_unlockCondition == null) return false;
        return m_unlockCondition.IsTrue();
    }

    public override void OnSerialize(SMAP map)
    {
        base.OnSerialize(map);
        map["m_notification_group"] = m_notification_group;
        // Stored under the key m_notification_id rather than the property name, so data files must
        // use that spelling.
        map["m_notification_id"] = m_notification_ID;
        map["m_unlockCondition"] = m_unlockCondition;
        map.Strings["m_unlockPawn"] = m_unlockPawn;
        map["m_unlockPawnDescText"] = m_unlockPawnDescText;
    }

    public override void OnDeserialize(SMAP map)
    {
        base.OnDeserialize(map);
        m_notification_group = (EventGroup)map["m_notification_group"];
        m_notification_ID = (EventID)map["m_notification_id"];
        m_unlockCondition = (Condition)map["m_unlockCondition"];
        m_unlockPawn = map.Strings["m_unlockPawn"];
        m_unlockPawnDescText = (LText)map["m_unlockPawnDescText"];
    }
}
