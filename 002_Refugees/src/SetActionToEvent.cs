/*
 * Arms a one-shot handler. Invoke registers for an event group and completes right away, leaving
 * the listener active after the action is done. When a notification with the matching event ID
 * arrives and the optional condition holds, the stored action is queued to run next and the
 * listener unregisters itself. Cancel unregisters it as well.
 */
using FastSerialization;
using Refugees.Common.Abstract;
using Refugees.Common.Events;
using Refugees.Conditions;
using Refugees.EditorAttributes;
using Refugees.Util;

public class SetActionToEvent : HighwayAction, IListener
{
		[EditInEditor]
		public EventGroup eventGroup { get; set; }
		[EditInEditor]
		public EventID eventID { get; set; }
		[EditInEditor]
		public Condition condition { get; set; }
		[EditInEditor]
		public HighwayAction action { get; set; }

		public SetActionToEvent()
		{
		}

		public override void Invoke ()
		{
				base.Invoke ();
				MessageSystem.RegisterListener (eventGroup, this);
				Done ();
		}

		public void OnNotify (EventID ev)
		{
				// Events from the group with a different ID are ignored, and the listener stays
				// registered for later ones.
				if (ev != eventID)
						return;
				/* Checking condition */
				bool status = condition == null || condition.IsTrue (); 
				// A missing condition counts as true; a false condition also keeps the listener
				// registered.
				if (!status)
						return;
				RDEBUG.ASSERT (action == null, "SetActionToEvent - action is null!");
				if(_parentTrigger != null)
				{
						_parentTrigger.actionsQueue.Insert (0, action);
						// The trigger is told to move on right after the insert, with the new
						// action now at the head of its queue.
						_parentTrigger.Next ();
				}
				else
				{
						_system.insertNext(action, null);
				}

				
				// Unregistering only after a match makes this fire at most once per Invoke.
				MessageSystem.UnregisterListener (eventGroup, this);
		}

		public override void Cancel ()
		{
				MessageSystem.UnregisterListener (eventGroup, this);
				base.Cancel ();
		}

		public override void OnSerialize (SMAP map)
		{
				base.OnSerialize (map);
				map ["eventGroup"] = (IFSSerializable)eventGroup;
				map ["eventID"] = (IFSSerializable)eventID;
				map ["condition"] = (IFSSerializable)condition;
				map ["action"] = (IFSSerializable)action;
		}

		public override void OnDeserialize (SMAP map)
		{
				base.OnDeserialize (map);
				eventGroup = (EventGroup)map ["eventGroup"];
				eventID = (EventID)map ["eventID"];
				condition = (Condition)map ["condition"];
				action = (HighwayAction)map ["action"];
		}
}
