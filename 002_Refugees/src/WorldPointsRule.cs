/*
 * A session rule that places event points on the world map, shows a mark for each, and hands out
 * triggers when the player stands on an active point. Activate builds loot, trade and quest
 * TriggersGenerators from config lists and listens for world and game-mode events; OnNotify
 * generates the points and spawns queued marks on map updates. GetTriggers, OpenPoint and the
 * helpers share shownPoints, spawnedMarks and _usedPoints. A point must be shown, and its mark
 * spawned, before it can be opened, and each used point keeps the id of the trigger it was given.
 */
using UnityEngine;
using System.Collections.Generic;

using FastSerialization;

using Refugees.Config;
using Refugees.EditorAttributes;

using Refugees.Util;
using Refugees.Common;
using Refugees.Common.Abstract;
using Refugees.Game;
using Refugees.Game.Entities;
using Refugees.Common.Types;
using Refugees.Common.Events;

public class WorldPointsRule : Rule, IListener 
{
	/// <summary>
	/// Set by GeneratePoints and saved, so a restored session does not generate points again on its
	/// first map update.
	/// </summary>
	bool pointsGenerated = false;

	private readonly string activeDotPrefabPath = "Prefabs/Marks/Mark_Dot";

	private readonly string inactiveDotPrefabPath = "Prefabs/Marks/Mark_Dot_Inactive";

	public TriggersGenerator lootGen;
	public TriggersGenerator tradeGen;
	public TriggersGenerator questGen;

	/// <summary>
	/// Ids of points given a mark; only these can be found by GetPointAt or yield triggers.
	/// </summary>
	List<int> shownPoints = new List<int>();
	/// <summary>
	/// Ids of marks handed to the renderer; GetMark ignores any other mark.
	/// </summary>
	List<int> spawnedMarks = new List<int>();
	/// <summary>
	/// Mark ids waiting for a renderer; UpdateMarks empties it.
	/// </summary>
	List<int> marksQueue = new List<int>();

	// point_id, trigger_id
	Dictionary<int, string> _usedPoints = new Dictionary<int, string>();

	public WorldPointsRule() : base()
	{

	}

	public override void Activate()
	{
		base.Activate();

		ConfigMap m = CONFIG_LOADER.GAMEPLAY_CONFIG;
		RDEBUG.ASSERT(m == null, "config is not loaded!");

		// Generators restored by OnDeserialize are kept; only missing ones are rebuilt from
		// config.
		if(lootGen == null)
		{
			string t = string.Empty;
			m.GetString("loot_points", ref t);
			string[] triggers = t.SplitAndTrimBegingAndEnd(new char[] { ',' }, new char[] { ' ' });
			lootGen = new TriggersGenerator(false, triggers);
		}

		if(tradeGen == null)
		{
			string t = string.Empty;
			m.GetString("trade_points", ref t);
			string[] triggers = t.SplitAndTrimBegingAndEnd(new char[] { ',' }, new char[] { ' ' });
			tradeGen = new TriggersGenerator(false, triggers);
		}

		if(questGen == null)
		{
			string t = string.Empty;
			m.GetString("quest_points", ref t);
			string[] triggers = t.SplitAndTrimBegingAndEnd(new char[] { ',' }, new char[] { ' ' });
			questGen = new TriggersGenerator(true, triggers);
		}

		MessageSystem.RegisterListener(EVENT_GROUPS.WORLD_EVENT_GROUP, this);

		MessageSystem.RegisterListener(EVENT_GROUPS.GAME_MODE_EVENT_GROUP, this);
	}

	public override void Deactivate()
	{
		base.Deactivate();

		MessageSystem.UnregisterListener(EVENT_GROUPS.WORLD_EVENT_GROUP, this);

		MessageSystem.UnregisterListener(EVENT_GROUPS.GAME_MODE_EVENT_GROUP, this);
	}

	/// <summary>
	/// Returns true when at least one trigger applies at the player's current location. A quest
	/// point stops the scan at once, records itself and queues its trigger to run next.
	/// </summary>
	public bool GetTriggers(out List<Trigger> triggers)
	{
		triggers = new List<Trigger>();

		IntVector2 playerPos = RefugeesGame.GetPlayerGroup().woldLocation.Value;

		PointsManager points = RefugeesGame.GetWorld().points;

		for(int i = 0; i < shownPoints.Count; i++)
		{
			EventPoint point = points.GetPoint(shownPoints[i]);
			// A point gone from the manager is forgotten. Stepping i back keeps the loop on the
			// element that moved into this slot: with [7, 9] and 7 missing, 9 is checked next at
			// index 0.
			if(point == null)
			{
				_usedPoints.Remove(shownPoints[i]);
				shownPoints.RemoveAt(i--);
				continue;
			}

			if(!point.active || playerPos != point.location)
			{
				continue;
			}

			// A point already used returns the same trigger, looked up by its stored id, rather
			// than a new one.
			if(_usedPoints.ContainsKey(shownPoints[i]))
			{
				triggers.Add(TriggersManager.GetTrigger(_usedPoints[shownPoints[i]]));
				continue;
			}

			// should open point
			// generate trigger
			Trigger trigger = null;

			switch(point.pointType)
			{
				case POINT_TYPE.LOOT:
					trigger = this.lootGen.GetTrigger();
					break;
				case POINT_TYPE.QUEST:
					trigger = this.questGen.GetTrigger();
					break;
				case POINT_TYPE.TRADE:
					trigger = this.tradeGen.GetTrigger();
					break;
			}

			// When there is no trigger for this type, the point gets a random type from Range(0,
			// 4) and, with i stepped back, is tried again.
			if(trigger == null)
			{
				--i;
				point.pointType = (POINT_TYPE)Refugees.Common.Random.Range(0, 4);
				continue;
			}

			// A quest point records its location under LAST_EVENT_POINT, queues the trigger to run
			// next and returns at once, so points after it are not examined.
			if(point.pointType == POINT_TYPE.QUEST)
			{
				// send info to storage
				ValuesStorage.Main.SetIntVector2("LAST_EVENT_POINT", point.location);

				_usedPoints.Add(shownPoints[i], trigger.dataID);

				ActionsHighway.InsertNext(new PushVoidAction(trigger.Invoke), null); 

				// refresh UI
				MessageSystem.Notify(EVENT_GROUPS.UI_EVENT_GROUP, EVENTS.UI_REFRESH);

				// add trigger to result
				triggers.Add(trigger);
				return true;
			}

			_usedPoints.Add(shownPoints[i], trigger.dataID);

			triggers.Add(trigger);
		}

		return (triggers.Count == 0) ? false : true;
	}

	/// <summary>
	/// Reveals what a shown point at location holds. It picks a trigger for the point's type, swaps
	/// the spawned mark's "?" icon for that type's icon and text, and records the trigger id.
	/// </summary>
	public void OpenPoint(IntVector2 location)
	{
		EventPoint eventPoint = this.GetPointAt(location);

		if(eventPoint == null)
		{
			return;
		}

		int eventPointID = eventPoint.GetID();

		if(_usedPoints.ContainsKey(eventPointID))
		{
			// in case we re-opening this mark
			return;
		}

		// generate new trigger
		Trigger trigger = null;

		switch(eventPoint.pointType)
		{
			case POINT_TYPE.LOOT:
				trigger = this.lootGen.GetTrigger();
				break;
			case POINT_TYPE.QUEST:
				trigger = this.questGen.GetTrigger();
				break;
			case POINT_TYPE.TRADE:
				trigger = this.tradeGen.GetTrigger();
				break;
		}

		// When there is no trigger or no spawned mark, nothing is recorded, so a later call tries
		// again.
		if(trigger == null)
		{
			return;
		}

		// get the mark
		MapMark mark = GetMark(eventPoint.location);
		if(mark == null)
		{
			return;
		}

		// open the point
		mark.showInfo = true;
		
		switch(eventPoint.pointType)
		{
			case POINT_TYPE.LOOT:
				mark.info = new LText("loot");
				mark.sprite = new SSPrite("Sprites/Marks/loot_icon");
				break;
			case POINT_TYPE.QUEST:
				mark.info = new LText("quest");
				mark.sprite = new SSPrite("Sprites/Marks/marker_icon");
				break;
			case POINT_TYPE.TRADE:
				mark.info = new LText("trade");
				mark.sprite = new SSPrite("Sprites/Marks/trade_icon");
				break;
		}

		MapMarksRenderer renderer = MapMarksRenderer.instance;
		MapMarkRenderer markRenderer = renderer.GetRenderer(mark);
		markRenderer.UpdateMark();

		// Recorded last, so GetTriggers later returns this same trigger for the point.
		_usedPoints.Add(eventPointID, trigger.dataID);
	}

	public void OnNotify(EventID ev)
	{
		if(ev == EVENTS.ENTER_WORLD)
		{	
			// A world loaded by a trigger starts without points, so each world entered gets its own.
			if(RefugeesGame.GetWorld().points.points.Count == 0)
			{	
				GeneratePoints();
			}
		}
		else if(ev == EVENTS.MAP_UPDATE)
		{
			// Points are generated on the first map update only; later updates just spawn queued
			// marks.
			if(!pointsGenerated)
			{
				GeneratePoints();
			}

			// try update marks
			if(pointsGenerated)
			{
				UpdateMarks();
			}

			// wait actions
			if(!ActionsHighway.IsEmpty())
			{
               return;
			}
		}
	}

    /// <summary>
    /// Runs for the first world and for each world entered without points. Each point gets a "?"
    /// mark, queued to spawn once a marks renderer exists.
    /// </summary>
    private void GeneratePoints()
    {
		World world = RefugeesGame.GetWorld();
		if(world == null)
		{
			RDEBUG.LOG("World is null!!!");
			return;
		}

		PointsManager points = world.points;
		if(points == null)
		{
			return;
		}

		Map map = Map.GetInstance();
		if(map == null)
		{
			return;
		}

		// The world's own list is passed to the generator, and marks are built from whatever the
		// list holds afterwards.
		List<EventPoint> actualPoints = points.points;

		// generate points locations
		WorldPointGenerator.GeneratePoints(map, actualPoints);

		// instantiate marks
		foreach(EventPoint point in actualPoints)
		{
			// create mark
			MapMark mark = new MapMark();
			mark.location = point.location;
			mark.showInfo = true;
			mark.info = new LText("?");
			mark.sprite = new SSPrite("Sprites/Marks/question_icon");

			// Active and inactive points use different dot prefabs.
			if(point.active)
			{
				mark.prefabPath = activeDotPrefabPath;
			}
			else
			{
				mark.prefabPath = inactiveDotPrefabPath;
			}

			// save it to world marks
			world.marks.Add(mark);

			// append it to spawn queue
			marksQueue.Add(mark.GetID());

			// Marking the point as shown is what makes it reachable from GetPointAt and
			// GetTriggers.
			shownPoints.Add(point.GetID());
		}

		pointsGenerated = true;
	}

	private void UpdateMarks()
	{
		// Without a renderer the queue is kept for a later map update.
		MapMarksRenderer marksRenderer = MapMarksRenderer.instance;
		if(marksRenderer == null)
		{
			return;
		}

		// spawn marks: all that was added
		foreach(int markID in marksQueue)
		{
			MapMark mark = RefugeesGame.GetWorld().GetMark(markID);
			if(mark == null)
			{
				continue;
			}

			spawnedMarks.Add(markID);

			// spawn mark
			marksRenderer.ShowMark(mark);
		}
		// Cleared even for ids whose mark was missing, so those marks are never spawned.
		marksQueue.Clear();
	}

	#region Helpers
	/// <summary>
	/// Returns only marks already handed to the renderer; an unspawned mark at location gives null.
	/// </summary>
	public MapMark GetMark(IntVector2 location)
	{
		MapMark mark = RefugeesGame.GetWorld().GetMarkAt(location);
		if(mark == null || !spawnedMarks.Contains(mark.GetID()))
		{
			return null;
		}

		return mark;
	}

	/// <summary>
	/// When several points share a location, the last one wins. Only shown points are returned.
	/// </summary>
	public EventPoint GetPointAt(IntVector2 location)
	{
		List<EventPoint> eventPoints = RefugeesGame.GetWorld().points.points;

		EventPoint point = null;
		int index = 0;
		for(int i = 0; i < eventPoints.Count; i++)
		{
			EventPoint ep = eventPoints[i];
			if(ep.location == location)
			{
				point = ep;
				index = i;
			}
		}

		if(point == null || !shownPoints.Contains(point.GetID()))
		{
			return null;
		}

		return point;
	}

	#endregion
	#region Serialization
	public override void OnSerialize(SMAP map)
	{
		base.OnSerialize(map);

		map["lootGen"] = lootGen;
		map["tradeGen"] = tradeGen;
		map["questGen"] = questGen;

		map.Bools["pointsGenerated"] = pointsGenerated;
		map["shownPoints"] = shownPoints.ToFS_SerializationList();
		map["spawnedMarks"] = spawnedMarks.ToFS_SerializationList();

		map["_usedPoints"] = _usedPoints.ToSDic();
	}

	public override void OnDeserialize(SMAP map)
	{
		base.OnDeserialize(map);

		lootGen = map["lootGen"] as TriggersGenerator;
		tradeGen = map["tradeGen"] as TriggersGenerator;
		questGen = map["questGen"] as TriggersGenerator;

		pointsGenerated = map.Bools["pointsGenerated"];
		shownPoints = map.GetObjAs<FS_SerializationList<int>>("shownPoints");
		spawnedMarks = map.GetObjAs<FS_SerializationList<int>>("spawnedMarks");

		_usedPoints = (Dictionary<int, string>)map.GetObjAs<FS_SerializationDictionary<int, string>>("_usedPoints");

		// marksQueue is not saved. It is rebuilt from spawnedMarks here, so every mark spawned
		// before saving is shown again on the next map update.
		marksQueue = new List<int>(spawnedMarks);
	}
    #endregion
}
