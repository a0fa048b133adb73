/*
 * Trigger conditions that subscribe to an event source on Activate and stop on Deactivate, running
 * invokeCmd when the notified EventID matches targetEvent. Three of them register with
 * MessageSystem for an event group: one set in the constructor, one editable, and one the fixed
 * world group. PawnsGroupEvent instead observes a PawnsGroup looked up by name. The abstract base
 * saves the concrete type name and targetEvent, and each subclass adds its own source.
 */
using FastSerialization;
using Refugees.Common.Abstract;
using Refugees.Common.Events;
using Refugees.EditorAttributes;
using Refugees.Game.Entities;
using Refugees.Common.Types;

public class GameTriggerEvent : TriggerEvent, IListener
{
    public GameTriggerEvent() { }
    public GameTriggerEvent(EventGroup targetGroup, EventID targetEvent)
    {
        this.targetGroup = targetGroup;
        this.targetEvent = targetEvent;
    }
    /// <summary>
    /// Activate and Deactivate both read this property, so changing it while registered leaves the
    /// old registration in place.
    /// </summary>
    public EventGroup targetGroup { get; set; }

    public override void Activate() {
        MessageSystem.RegisterListener(targetGroup, (IListener)this);
    }

    public override void Deactivate() {
        MessageSystem.UnregisterListener(targetGroup, (IListener)this);
    }

    /// <summary>
    /// A null invokeCmd is skipped here, so a trigger can be active before its command is assigned.
    /// </summary>
    public void OnNotify(EventID ev) {
        if (invokeCmd == null)
            return;
        if(ev == targetEvent)
            invokeCmd.Invoke();
    }

    public override void OnSerialize(SMAP map) {
        base.OnSerialize(map);
        map.Objects["targetGroup"] = targetGroup.ToMap();
    }

    public override void OnDeserialize(SMAP map) {
        base.OnDeserialize(map);
        targetGroup = map.GetObjAs<EventGroup>("targetGroup");
    }
}

public class MessageSystemEvent : TriggerEvent, IListener
{
    public MessageSystemEvent() { }

    [EditInEditor]
    public EventGroup eventGroup { get; set; }

    public override void Activate()
    {
        MessageSystem.RegisterListener(eventGroup, (IListener)this);
    }

    public override void Deactivate() {
        MessageSystem.UnregisterListener(eventGroup, (IListener)this);
    }

    public void OnNotify(EventID ev) {
        if (ev == targetEvent && invokeCmd != null)
            invokeCmd.Invoke();
    }

    public override void OnSerialize(SMAP map) {
        base.OnSerialize(map);
        map.Objects["eventGroup"] = eventGroup.ToMap();
    }

    public override void OnDeserialize(SMAP map) {
        base.OnDeserialize(map);
        eventGroup = map.GetObjAs<EventGroup>("eventGroup");
    }
}

public class PawnsGroupEvent : TriggerEvent, IObserver<PawnsGroup, Properties>
{
    private PawnsGroup m_group = null;

    public PawnsGroupEvent() { }
    /// <summary>
    /// The constructor passes targetEvent to the base constructor, which stores it through the
    /// overridden property.
    /// </summary>
    public PawnsGroupEvent(string targetGroup, EventID targetEvent) : base(targetEvent) {
        this.targetGroup = targetGroup;
    }

    [EditInEditor]
    public string targetGroup { get; set; }

    /// <summary>
    /// Looks the group up on first use and caches it. A failed lookup returns null and is retried
    /// on the next access.
    /// </summary>
    PawnsGroup group {
        get {
            if (m_group == null)
                m_group = EntityManager.GetInstance<PawnsGroup>(targetGroup);
            return m_group;
        }
    }

    [EditInEditor, Tag(new string[] { "pawn_group_action" })]
    public override EventID targetEvent { get; set; }

    /// <summary>
    /// If no group matches targetGroup, Activate does nothing and the trigger never fires.
    /// </summary>
    public override void Activate() {
        if (group != null)
            group.listeners.AddObserver(this);
    }

    public virtual void OnNotify(PawnsGroup group, Properties properties, EventID ev) {
        if (ev == targetEvent)
            invokeCmd.Invoke();
    }

    public override void Deactivate() {
        if (group != null)
            group.listeners.RemoveObserver(this);
    }

    public override void OnSerialize(SMAP map) {
        base.OnSerialize(map);
        map.Strings["targetGroup"] = targetGroup;
        // Besides the base string form, targetEvent is also saved as an object map, and
        // OnDeserialize takes the object form, overwriting the base value.
        map.Objects["targetEvent"] = targetEvent.ToMap();
    }

    public override void OnDeserialize(SMAP map) {
        base.OnDeserialize(map);
        targetGroup = map.Strings["targetGroup"];
        targetEvent = map.GetObjAs<EventID>("targetEvent");
    }
}

public class WorldEvent : TriggerEvent, IListener
{
    public WorldEvent() { }
    public WorldEvent(EventID targetEvent) {
        this.targetEvent = targetEvent;
    }

    public override void Activate() {
        MessageSystem.RegisterListener(Refugees.Game.EVENT_GROUPS.WORLD_EVENT_GROUP, (IListener)this);
    }

    public override void Deactivate() {
        MessageSystem.UnregisterListener(Refugees.Game.EVENT_GROUPS.WORLD_EVENT_GROUP, (IListener)this);
    }

    public void OnNotify(EventID ev) {
        if (ev == targetEvent)
            invokeCmd.Invoke();
    }
}

public abstract class TriggerEvent : IFSSerializable {
    public TriggerEvent() { }
    public TriggerEvent(EventID targetEvent) {
        this.targetEvent = targetEvent;
    }

    [EditInEditor]
    public virtual EventID targetEvent { get; set; }

    public Trigger.TriggerInvoker invokeCmd = null;

    public abstract void Activate();
    public abstract void Deactivate();

    /// <summary>
    /// Saves the full CLR type name, unlike the battle types, which use FS_Utility's type name.
    /// targetEvent is converted to a string and rebuilt with EventID.New when loading.
    /// </summary>
    public virtual void OnSerialize(SMAP map) {
        map.name = GetType().FullName;
        map.Strings["targetEvent"] = (string)targetEvent;
    }

    public virtual void OnDeserialize(SMAP map) {
        targetEvent = EventID.New(map.Strings["targetEvent"]);
    }
}
