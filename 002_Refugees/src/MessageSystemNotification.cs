/*
 * Broadcasts one event through MessageSystem and completes at once. The event group and ID can be
 * edited and are serialized; by default they name the world map-update event.
 */
using FastSerialization;
using Refugees.Common.Events;
using Refugees.EditorAttributes;
using Refugees.Game;

public class MessageSystemNotification : HighwayAction
{
	public MessageSystemNotification()
	{
		this.eventGroup = EVENT_GROUPS.WORLD_EVENT_GROUP;
		this.targetEvent = EVENTS.MAP_UPDATE;
	}

	/// <summary>
	/// Lets code queue a notification for any group and event directly, without editor setup.
	/// </summary>
	public MessageSystemNotification(EventGroup eventGroup, EventID targetEvent)
	{
		this.eventGroup = eventGroup;
		this.targetEvent = targetEvent;
	}

	[EditInEditor]
	public EventGroup eventGroup
	{
		get;
		set;
	}

	[EditInEditor]
	public EventID targetEvent
	{
		get;
		set;
	}

	public override void Invoke()
	{
		base.Invoke();
		MessageSystem.Notify(this.eventGroup, this.targetEvent);
		base.Done();
	}

	public override void OnSerialize(SMAP map)
	{
		base.OnSerialize(map);
		map["eventGroup"] = this.eventGroup;
		map["targetEvent"] = this.targetEvent;
	}

	public override void OnDeserialize(SMAP map)
	{
		base.OnDeserialize(map);
		// A missing entry or one of another type deserializes to null.
		this.eventGroup = (map["eventGroup"] as EventGroup);
		this.targetEvent = (map["targetEvent"] as EventID);
	}
}
