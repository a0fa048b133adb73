/*
 * Keeps a static registry of triggers keyed by dataID and loads missing ones on demand. The source
 * is chosen by loadMode: the TriggersLib text library or a file on disk. Each loader reads the
 * serialized text into an SMAP and fills a new Trigger with OnDeserialize. GetTrigger returns the
 * shared registered instance. GetTriggerAsNew loads a separate copy under a numbered ID, so
 * several instances of the same trigger can run apart.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Refugees.Common;
using FastSerialization;
using Refugees.Util;
using Refugees.Common.Types;
using UnityEngine;

public static class TriggersManager
{
	/// <summary>
	/// Dictionary.Add throws on a duplicate key, so registering the same dataID twice fails.
	/// </summary>
	static Dictionary<string, Trigger> triggers = new Dictionary<string, Trigger>();

	public static void AddTrigger(Trigger trigger)
	{
		triggers.Add(trigger.dataID, trigger);
	}

	public static void AddTriggers(IEnumerable<Trigger> numerable)
	{
		var triggersEnum = numerable.GetEnumerator();
		while (triggersEnum.MoveNext())
		{
			triggers.Add(triggersEnum.Current.dataID, triggersEnum.Current);	
		}
	}

	public static Trigger GetTrigger(string ID)
	{
		if (string.IsNullOrEmpty(ID))
			return null;
		
		// LoadTrigger registers under the dataID stored in the loaded data, not under the
		// requested ID. If the two differ, the lookup below throws KeyNotFoundException.
		if (!triggers.ContainsKey(ID))
			LoadTrigger(ID);

		RDEBUG.ASSERT (!triggers.ContainsKey(ID), "Coudn't find trigger with ID {0}", ID);
		
		return triggers[ID];
	}

	public static Trigger GetTriggerAsNew(string dataID)
	{
		if (string.IsNullOrEmpty(dataID))
			return null;

		if (!triggers.ContainsKey(dataID))
			LoadTrigger(dataID);

		// Finds the first free numbered ID: for "door" with door0 already registered, door0 is
		// taken, so door1 is used.
		int counter = 0;
		string id = String.Format(dataID + "{0}", counter);
		while (triggers.ContainsKey(id))
		{
			id = String.Format(dataID + "{0}", ++counter);
		}
		LoadTriggerAsNew(dataID, id);
		return triggers[id];
	}
    public enum TRIGGER_LOAD_MODE { RESOURCES, LIBRARY, EXTERNAL }

    /// <summary>
    /// Read on every load, so changing it affects only triggers loaded afterwards.
    /// </summary>
    public static TRIGGER_LOAD_MODE loadMode = TRIGGER_LOAD_MODE.LIBRARY;

	public static Trigger loadTriggerData_Unity(string path)
	{
		// RESOURCES mode reads from the same TriggersLib library as LIBRARY mode and differs only
		// in having no null check on the asset.
		var textAsset = ResourcesLibrary.LoadText("TriggersLib", path);

		using (var flow = new MemoryStream())
		using (var w = new StreamWriter(flow))
		{
			w.Write(textAsset.text);
			w.Flush();

			// The writer leaves the stream at its end, so it is rewound before the serializer
			// reads it.
			flow.Position = 0;

			SMAP map = new SMAP();

			FS_Serializer serializer = new FastSerialization.SM.SM_Serializer(map, flow);

			serializer.Read();

			Trigger trigger = new Trigger();

			trigger.OnDeserialize(map);

			serializer.Close();
			
			w.Close();
			flow.Close();

			return trigger;
		}
	}

    public static Trigger loadTriggerData_Library(string dataID)
    {
		var textAsset = ResourcesLibrary.LoadText("TriggersLib", dataID);

        RDEBUG.ASSERT(textAsset == null, "You tring to load '{0}', but it's null", dataID);


        using (var flow = new MemoryStream())
        using (var w = new StreamWriter(flow))
        {
            w.Write(textAsset.text);
            w.Flush();

            flow.Position = 0;

            SMAP map = new SMAP();

            FS_Serializer serializer = new FastSerialization.SM.SM_Serializer(map, flow);

            serializer.Read();

            Trigger trigger = new Trigger();

            trigger.OnDeserialize(map);

            serializer.Close();

            w.Close();
            flow.Close();

            return trigger;
        }
    }

	/// <summary>
	/// Takes a file system path, and FileMode.Open throws if the file does not exist. The map is
	/// fully read and the stream closed before the trigger is filled.
	/// </summary>
	public static Trigger loadTriggerData_Extern(string path)
	{
		var ss = new FileStream(path, FileMode.Open);

		SMAP map = new SMAP();

		FS_Serializer serializer = new FastSerialization.SM.SM_Serializer(map, ss);

		serializer.Read();

		serializer.Close();
		ss.Close();

		Trigger trigger = new Trigger();
		trigger.OnDeserialize(map);

		return trigger;
	}

    /// <summary>
    /// Loads the trigger data.
    /// </summary>
    public static Trigger loadTriggerData(string path)
    {
        // Loads without registering, so each call returns a fresh instance.
        Trigger trigger;
        switch (loadMode)
        {
            case TRIGGER_LOAD_MODE.RESOURCES: trigger = loadTriggerData_Unity(path); break;
            case TRIGGER_LOAD_MODE.LIBRARY: trigger = loadTriggerData_Library(path); break;
            case TRIGGER_LOAD_MODE.EXTERNAL: trigger = loadTriggerData_Extern(path); break;
            default: throw new Exception(string.Format("Unknown loading mode {0}", loadMode));
        }

		
        return trigger;
    }

	/// <summary>
	/// Each call deserializes a new Trigger instance. In RESOURCES mode the ID is looked up as given,
	/// the same way LoadTrigger does.
	/// </summary>
	public static void LoadTriggerAsNew(string dataID, string newID)
	{
		if (string.IsNullOrEmpty (dataID))
			return;
        
		Trigger trigger;
        switch (loadMode)
        {
		    case TRIGGER_LOAD_MODE.RESOURCES:
			    trigger = TriggersManager.loadTriggerData_Unity(dataID);
			    break;
		
		    case TRIGGER_LOAD_MODE.LIBRARY: trigger = TriggersManager.loadTriggerData_Library(dataID); break;
            case TRIGGER_LOAD_MODE.EXTERNAL: trigger = TriggersManager.loadTriggerData_Extern(dataID); break;
            default: throw new Exception(string.Format("Unknown loading mode {0}", loadMode));
        }
        
		// The copy keeps the loaded data but takes newID, and Add throws if newID is already
		// registered.
		trigger.dataID = newID;
		triggers.Add(trigger.dataID, trigger);
	}

	static void LoadTrigger(string path)
	{
		if (string.IsNullOrEmpty (path))
			return;
		
		Trigger trigger;

        switch (loadMode)
        {
		    case TRIGGER_LOAD_MODE.RESOURCES: trigger = TriggersManager.loadTriggerData_Unity(path); break;
            case TRIGGER_LOAD_MODE.LIBRARY: trigger = TriggersManager.loadTriggerData_Library(path); break;
            case TRIGGER_LOAD_MODE.EXTERNAL: trigger = TriggersManager.loadTriggerData_Extern(path); break;
            default: throw new Exception(string.Format("Unknown loading mode {0}", loadMode));
        }

		if (trigger == null)
		{
			RDEBUG.LOG("Trigger \"{0}\" could not be loaded!", path);
			return;
		}

		triggers.Add(trigger.dataID, trigger);
	}

    /// <summary>
    /// Only checks the registry and never loads.
    /// </summary>
    public static bool IsLoaded(string ID)
    {
        if (string.IsNullOrEmpty(ID))
            return false;

        return triggers.ContainsKey(ID);
    }
	
	/// <summary>
	/// In RESOURCES mode this throws instead of checking.
	/// </summary>
	public static bool FileExist(string file)
	{
        bool exists = false;

        switch (loadMode)
        {
            case TRIGGER_LOAD_MODE.EXTERNAL: exists = File.Exists(file); break;
            case TRIGGER_LOAD_MODE.LIBRARY: exists = ResourcesLibrary.TextExist("TriggersLib", file); break;
            case TRIGGER_LOAD_MODE.RESOURCES: throw new Exception("Triggers Manager: Resources Load mode is going to be deprecated!");
            default: throw new Exception(string.Format("TriggersManager: Wrong load type '{0}'", loadMode));
        }

        return exists;
	}

	public static List<Trigger> GetAllTriggers()
	{
		// Returns a copy of the list, so callers may change it without touching the registry; the
		// Trigger objects themselves are shared.
		return new List<Trigger>(triggers.Values);
	}

    public static void Clear()
    {
        // Afterwards every GetTrigger call loads its trigger again from the current source.
        triggers.Clear();
    }
}
