/*
 * Story action that clears fog of war within a radius around a location. It records the tiles in
 * the world's fog data, then updates the on-screen fog if one exists, and finishes.
 */
using System;
using Refugees.Common.Types;
using Refugees.Game;
using Refugees.EditorAttributes;
using FastSerialization;
using System.Collections.Generic;

public class FogOfWarAction : HighwayAction
{
	public FogOfWarAction()
	{
		
	}

	public FogOfWarAction(FogOfWarActions action, IntVector2 location, int radius)
	{
		this.location = new SIntVector2(location);
		this.radius = radius;
	}

	public enum FogOfWarActions
	{
		clearFog
	}

	[EditInEditor]
	public SIntVector2 location { get; set; }

	[EditInEditor]
	public int radius { get; set; }

	public override void Invoke()
	{
		base.Invoke();

		World world = Refugees.Game.RefugeesGame.GetWorld();

		if (world == null)
		{
			Refugees.Util.RDEBUG.LOG("World is null!");
			Done();
			return;
		}
		
		MapInfo map = world.map;
		FogOfWarInfo info = map.fogOfWar;
		List<TileInfo> tiles = map.GetTilesInRadius(location, radius);
		
		foreach (var item in tiles) 
		{
			// Each location is added to maskedLocations only once, so clearing overlapping areas
			// leaves no duplicates.
			if (!info.maskedLocations.Contains(item.location))
			{
				info.maskedLocations.Add(item.location);
			}
		}
		
		FogOfWar fog = FogOfWar.GetInstance();

		// The data change above happens even with no fog object, so the cleared area is kept in
		// the world data either way.
		if (fog != null)
		{
			fog.ClearView(location, radius);
			fog.UpdateView();
		}
		Done();
	}

	public override void OnSerialize(FastSerialization.SMAP map)
	{
		base.OnSerialize(map);
		map["location"] = location;
		map.Ints["radius"] = radius;
	}

	public override void OnDeserialize(FastSerialization.SMAP map)
	{
		base.OnDeserialize(map);
		location = (SIntVector2)map["location"];
		radius = map.Ints["radius"];
	}
}
