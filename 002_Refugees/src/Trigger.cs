/*
 * Ties a set of events, conditions and actions into one scripted trigger. Activate hands every
 * event a shared TriggerInvoker. When an event calls it, Invoke checks all conditions, switches
 * the events off and copies the actions into a queue. Next then takes one action per call and
 * passes it to ActionsHighway. Once the queue is empty, it marks the run finished, reactivates
 * unless deactivate is set and saves the game. OnSerialize and OnDeserialize store this state in
 * an SMAP, including a run in progress.
 */
using System.Collections.Generic;
using Refugees;
using Refugees.Common;
using Refugees.Common.Abstract;
using Refugees.Common.Types;
using FastSerialization;
using Refugees.Conditions;
using Refugees.EditorAttributes;
using Refugees.Util;
using Refugees.Game;

using UnityEngine;

public sealed class Trigger: IFSSerializable, DataPrototype
{
	public List<TriggerEvent> events;
	public List<Condition> conditions;
	public List<HighwayAction> actions;

    /// <summary>
    /// Shared by all events and replaced on each Activate; Deactivate detaches it from them.
    /// </summary>
    TriggerInvoker invokeCmd;

    public List<HighwayAction> actionsQueue;
    /// <summary>
    /// The last action taken from the queue, skipped ones included; Reinvoke puts it back at the
    /// front.
    /// </summary>
    HighwayAction lastAction;

    /// <summary>
    /// Set after the first refresh and never cleared here, so local properties are refreshed at
    /// most once per instance.
    /// </summary>
    bool fixedProperties = false;

    public bool invoked;

	public Trigger()
	{
		this.name = new LText();
		
		this.events = new List<TriggerEvent>();
		this.conditions = new List<Condition>();
		this.actions = new List<HighwayAction>();
	}

	[EditInEditor]
	public LText name
	{
		get;
		set;
	}

	[EditInEditor]
	public bool active
	{
		get;
		set;
	}
	
	[EditInEditor]
    public bool instant
    {
        get;
        set;
    }

	/// <summary>
	/// <c>pushActions</c> - включает или выключает FIFO.
	/// </summary>
    [EditInEditor]
    public bool pushActions
    {
        get;
        set;
    }

	/// <summary>
	/// <c>deactivate</c> - если true, то <c>Trigger</c> будет отключен после срабатывания.
	/// </summary>
    [EditInEditor]
    public bool deactivate
    {
        get;
        set;
    }

    public bool done
    {
        get;
        set;
    }

	public string dataID
	{
		get;
		set;
	}
	
	[EditInEditor]
	public SProperty[] localProperties
	{
		get;
		set;
	}

    /// <summary>
    /// Set on every Invoke call, even when a condition then fails.
    /// </summary>
    static public Trigger lastInvokedTrigger
    {
        get;
        private set;
    }

	/// <summary>
	/// Gives every event the same new invoker, clears done and marks the trigger active.
	/// </summary>
	public void Activate()
	{
        invokeCmd = new TriggerInvoker(this);

        for (int i = 0; i < this.events.Count; ++i)
        {
            events[i].invokeCmd = invokeCmd;
			events[i].Activate();
        }

        done = false;
        active = true;
	}

	public void RefreshProperties()
	{
		// A null localProperties skips the refresh and leaves fixedProperties false, so a later
		// call tries again.
		if (!fixedProperties && localProperties != null)
		{
			for (int i = 0; i < localProperties.Length; i++)
			{
				localProperties[i].Refresh();
			}

			ValuesStorage.Main.SetString("LAST_TRIGGER_ID", dataID);
			fixedProperties = true;
		}
	}

	public void Invoke()
	{
        RefreshProperties();

		lastInvokedTrigger = this;
        for (int i = 0; i < this.conditions.Count; ++i)
        {
            if (!conditions[i].IsTrue())
                return;
        }

        // The events lose their invoker before the run starts, so they cannot start a second run
        // while the queue is still being worked through.
        this.Deactivate();
        RDEBUG.LOG("Trigger invoked {0}", dataID);

        this.actionsQueue = new List<HighwayAction>(actions);
        this.invoked = true;
		
        this.Next();
	}

    public void Reinvoke()
    {
		RefreshProperties();
		
        // Needs a queue from an earlier Invoke or from deserialization; the last action runs again
        // before the rest.
        this.actionsQueue.Insert(0, lastAction);
        this.invoked = true;
		
        this.Next();
    }

    /// <summary>
    /// Returns true when an action was handed to ActionsHighway and false when the run is over.
    /// Skipped actions are passed over by recursion: with a queue of A (skip) and B, A is dropped
    /// and B is handed on.
    /// </summary>
    public bool Next()
    {
        if (this.actionsQueue.Count == 0)
        {
			this.invoked = false;
            this.done = true;

            // Activate clears done again, so after a run done stays true only when deactivate is
            // set.
            if (!this.deactivate)
                this.Activate();

            RefugeesGame.SaveCurrentGame();
            return false;
        }

        HighwayAction action = this.actionsQueue[0];
        this.actionsQueue.RemoveAt(0);

        action._parentTrigger = this;
        lastAction = action;

        if (action.skip)
            return this.Next();

        if (this.pushActions)
            ActionsHighway.PushAction(action);
        else
            ActionsHighway.InsertNext(action);

        return true;
    }

	public void Deactivate()
	{
        for (int i = 0; i < this.events.Count; ++i)
        {
            this.events[i].invokeCmd = null;
            this.events[i].Deactivate();
        }

		this.active = false;
	}

    public void OnSerialize(SMAP map)
    {
        // invokeCmd and fixedProperties are not written. A loaded trigger therefore has no invoker
        // until Activate and refreshes its properties again on its next Invoke.
        map.name = FS_Utility.GetFastSerializationTypeName(GetType());

        map.Objects["name"] = FS_Utility.ToMap(name);
		// для обратной совместимости
        map.Strings["dataID"] = this.dataID;
        map.Strings["ID"] = this.dataID;
        map.Bools["invoked"] = this.invoked;

        map.Bools["active"] = this.active;
        map.Bools["deactivate"] = this.deactivate;
        map.Bools["instant"] = this.instant;
        map.Bools["pushActions"] = this.pushActions;
        map.Bools["done"] = this.done;

        //local properties
        map.Objects["localProperties"] = FS_Utility.ToMap(FS_Utility.ToFS_SerializationList(localProperties));
        //events
        map.Objects["events"] = FS_Utility.ToMap(FS_Utility.ToFS_SerializationList(events));
        //conditions
        map.Objects["conditions"] = FS_Utility.ToMap(FS_Utility.ToFS_SerializationList(conditions));
		//actions
		map.Objects["actions"] = FS_Utility.ToMap(FS_Utility.ToFS_SerializationList(actions));
		//queue
		map.Objects["actionsQueue"] = FS_Utility.ToMap(FS_Utility.ToFS_SerializationList(actionsQueue));
		//last action
        map["lastAction"] = lastAction;
    }

    public void OnDeserialize(SMAP map)
    {
        name = FS_Utility.GetObjAs<LText>(map, "name");
        
        // Only the dataID key is read back; the ID key written alongside it is ignored here.
        dataID = map.Strings["dataID"];

        active = map.Bools["active"];
        invoked = map.Bools["invoked"];
        deactivate = map.Bools["deactivate"];
        instant = map.Bools["instant"];
        pushActions = map.Bools["pushActions"];
        done = map.Bools["done"];

        localProperties = (SProperty[])FS_Utility.GetObjAs<FS_SerializationList<SProperty>>(map, "localProperties");
        events = FS_Utility.GetObjAs<FS_SerializationList<TriggerEvent>>(map, "events");
        conditions = FS_Utility.GetObjAs<FS_SerializationList<Condition>>(map, "conditions");
        actions = FS_Utility.GetObjAs<FS_SerializationList<HighwayAction>>(map, "actions");
        actionsQueue = FS_Utility.GetObjAs<FS_SerializationList<HighwayAction>>(map, "actionsQueue");
        lastAction = FS_Utility.GetObjAs<HighwayAction>(map, "lastAction");
    }

    /// <summary>
    /// Gives events a handle that calls Invoke on its trigger.
    /// </summary>
    public class TriggerInvoker
    {
        public Trigger trigger;

        public TriggerInvoker(Trigger trigger)
        {
            this.trigger = trigger;
        }

        public void Invoke()
        {
            trigger.Invoke();
        }
    }
}
