/*
 * Story actions that wait on the message system. AwaitMessage registers for an event group on
 * Invoke. It finishes only when an event arrives whose string form equals targetEvent, and it
 * unregisters first. Cancel also unregisters, so a cancelled wait gets no further notifications.
 * AwaitMessage_Unsafe does the same but tells the highway system to go on to the next action at
 * once, so the wait runs alongside later actions. AwaitCondition also moves on at once, and on a
 * matching event it also needs its condition to be true before it finishes.
 */
using Refugees.Camera;
using Refugees.Common.Abstract;
using Refugees.EditorAttributes;
using Refugees.Common.Events;
using Refugees.Common.Types;
using FastSerialization;
using UnityEngine;

/// <summary>
/// Waits for specific message then calls done
/// </summary>
public class AwaitMessage : HighwayAction, IListener
{
	public AwaitMessage(string targetEvent, EventGroup targetGroup)
	{
		this.targetEvent = targetEvent;
		this.targetGroup = targetGroup;
	}


	/// <summary>
	/// Starts with an empty event name and EventGroup.NULL until targetEvent and targetGroup are
	/// set.
	/// </summary>
	public AwaitMessage()
		: this(string.Empty, Refugees.Common.Events.EventGroup.NULL)
	{

	}

	[EditInEditor]
	public string targetEvent { get; set; }

	[EditInEditor]
	public EventGroup targetGroup { get; set; }

	public override void Invoke()
	{
		base.Invoke();
		MessageSystem.RegisterListener(targetGroup, this);
	}

	#region IListener implementation

	public void OnNotify(EventID ev)
	{
		// Events are compared by their string form. Non-matching events in the same group are
		// ignored, and the listener stays registered.
		if ((string)ev == targetEvent)
		{
			MessageSystem.UnregisterListener(targetGroup, this);
			Done();
		}
	}

	#endregion

	public override void Cancel()
	{
		MessageSystem.UnregisterListener(targetGroup, this);
		base.Cancel();
	}

	public override void OnSerialize(FastSerialization.SMAP map)
	{
		base.OnSerialize(map);
		map.Strings["targetEvent"] = targetEvent;
		map["targetGroup"] = (IFSSerializable)targetGroup;
	}

	public override void OnDeserialize(FastSerialization.SMAP map)
	{
		base.OnDeserialize(map);
		targetEvent = map.Strings["targetEvent"];
		targetGroup = (EventGroup)map["targetGroup"];
	}
}

/// <summary>
/// Waits for specific message then calls done
/// </summary>
public class AwaitMessage_Unsafe : HighwayAction, IListener
{
	public AwaitMessage_Unsafe()
	{

	}

	[EditInEditor]
	public string targetEvent { get; set; }

	[EditInEditor]
	public EventGroup targetGroup { get; set; }

	public override void Invoke()
	{
		base.Invoke();
		MessageSystem.RegisterListener(targetGroup, this);
		// Calling next before Done lets the highway go on with later actions while this one keeps
		// listening in the background.
		_system.next(this);
	}

	#region IListener implementation

	public void OnNotify(EventID ev)
	{
		if ((string)ev == targetEvent)
		{
			MessageSystem.UnregisterListener(targetGroup, this);
			Done();
		}
	}

	#endregion

	public override void Cancel()
	{
		MessageSystem.UnregisterListener(targetGroup, this);
		base.Cancel();
	}

	public override void OnSerialize(FastSerialization.SMAP map)
	{
		base.OnSerialize(map);
		map.Strings["targetEvent"] = targetEvent;
		map["targetGroup"] = targetGroup;
	}

	public override void OnDeserialize(FastSerialization.SMAP map)
	{
		base.OnDeserialize(map);
		targetEvent = map.Strings["targetEvent"];
		targetGroup = (EventGroup)map["targetGroup"];
	}
}

public class AwaitCondition : HighwayAction, IListener
{
	Trigger cachedTrigger;

	public AwaitCondition()
	{
		
	}

	[EditInEditor]
	public EventID targetEvent { get; set; }

	[EditInEditor]
	public EventGroup targetGroup { get; set; }

	[EditInEditor]
	public Refugees.Conditions.Condition condition { get; set; }

	public override void Invoke()
	{
		base.Invoke();
		// The parent trigger is detached while waiting and restored in OnNotify just before Done,
		// so the trigger is attached again only once the wait ends.
		cachedTrigger = _parentTrigger;
		_parentTrigger = null;
		MessageSystem.RegisterListener(targetGroup, this);

		//Instruct Highway to proceed with next
		if (_system != null)
		{
			_system.next(this);
		}
	}

	#region IListener implementation

	public void OnNotify(EventID ev)
	{
		// Both checks must pass: the event must match, and the condition must be true at the
		// moment of notification. Otherwise the listener stays registered for later events.
		if (ev == targetEvent && condition.IsTrue())
		{
			MessageSystem.UnregisterListener(targetGroup, this);
			_parentTrigger = cachedTrigger;
			Done();
		}
	}

	#endregion

	public override void Cancel()
	{
		MessageSystem.UnregisterListener(targetGroup, this);
		base.Cancel();
	}

	public override void OnSerialize(FastSerialization.SMAP map)
	{
		base.OnSerialize(map);
		map["targetEvent"] = targetEvent;
		map["targetGroup"] = targetGroup;
		map["condition"] = condition;
	}

	public override void OnDeserialize(FastSerialization.SMAP map)
	{
		base.OnDeserialize(map);
		targetEvent = (EventID)map["targetEvent"];
		targetGroup = (EventGroup)map["targetGroup"];
		condition = (Refugees.Conditions.Condition)map["condition"];
	}
}
