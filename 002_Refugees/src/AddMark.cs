/*
 * Three story actions that change the world's map marks and finish within the same Invoke call.
 * AddMark appends its mark to the world's mark list and shows it when a marks renderer exists.
 * RemoveMarkAt looks up the mark at a location, hides it in the renderer and removes it from the
 * list. RemoveMarkerUnderGroup first sets that location from a named group's position and then
 * runs the RemoveMarkAt logic. With no world, each one logs and finishes without change.
 */
using Refugees.Camera;
using Refugees.Common.Abstract;
using Refugees.EditorAttributes;
using Refugees.Common.Events;
using Refugees.Common.Types;
using FastSerialization;
using UnityEngine;

/// <summary>
/// Add mark to world
/// </summary>
public class AddMark : HighwayAction
{
	[EditInEditor]
	public MapMark mark { get; set; }

	public override void Invoke()
	{
		base.Invoke();

		var world = Refugees.Game.RefugeesGame.GetWorld();

		if (world == null)
		{
			Refugees.Util.RDEBUG.LOG("World is null!!");
			Done();	
			return;
		}

		// The world list is updated whether or not a renderer is present; showing the mark on
		// screen is a separate, optional step.
		world.marks.Add(mark);

		if (MapMarksRenderer.instance != null)
		{
			MapMarksRenderer.instance.ShowMark(mark);
		}

		Done();
	}

	public override void OnSerialize(FastSerialization.SMAP map)
	{
		base.OnSerialize(map);
		map["mark"] = mark;
	}

	public override void OnDeserialize(FastSerialization.SMAP map)
	{
		base.OnDeserialize(map);
		mark = (MapMark)map["mark"];
	}
}

/// <summary>
/// Remove mark at location from world
/// </summary>
public class RemoveMarkAt : HighwayAction
{
	[EditInEditor]
	public SIntVector2 location { get; set; }

	public override void Invoke()
	{
		base.Invoke();

		var world = Refugees.Game.RefugeesGame.GetWorld();

		if (world == null)
		{
			Refugees.Util.RDEBUG.LOG("Wolrd is null!!!");
			Done();	
			return;
		}

		// A location with no mark gives null here, and the action then finishes without changing
		// anything.
		MapMark mark = Refugees.Game.RefugeesGame.GetWorld().GetMarkAt(location);

		MapMarksRenderer marksRenderer = MapMarksRenderer.instance;

		if (mark != null)
		{
			if (marksRenderer != null)
				marksRenderer.RemoveMark(mark);
			
			Refugees.Game.RefugeesGame.GetWorld().marks.Remove(mark);
		}

		Done();
	}

	public override void OnSerialize(FastSerialization.SMAP map)
	{
		base.OnSerialize(map);
		map["location"] = location;
	}

	public override void OnDeserialize(FastSerialization.SMAP map)
	{
		base.OnDeserialize(map);
		location = (SIntVector2)map["location"];
	}
}

/// <summary>
/// Remove mark at the target group's location
/// </summary>
public class RemoveMarkerUnderGroup : RemoveMarkAt
{
	[EditInEditor]
	public string targetGroup { get; set; }


	/// <summary>
	/// base.Invoke runs only after location is set, because RemoveMarkAt.Invoke reads location. The
	/// early return for a missing group calls Done without ever running the base Invoke chain.
	/// </summary>
	public override void Invoke()
	{
		var group = Refugees.Game.Entities.EntityManager.GetInstance<Refugees.Game.Entities.PawnsGroup>(targetGroup);

		if (group == null)
		{
			Refugees.Util.RDEBUG.LOG("Target group \"{0}\" coudn't not be found!", targetGroup);
			Done();
			return;
		}

		location = group.woldLocation;

		base.Invoke();


	}

	public override void OnSerialize(SMAP map)
	{
		base.OnSerialize(map);
		// Only targetGroup is added here; the location entry is written by
		// RemoveMarkAt.OnSerialize.
		map.Strings["targetGroup"] = targetGroup;
	}

	public override void OnDeserialize(SMAP map)
	{
		base.OnDeserialize(map);
		targetGroup = map.Strings["targetGroup"];
	}
}
