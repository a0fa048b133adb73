/*
 * Moves a pawn group to a map location and completes when the move ends. With a world manager
 * present, it finds a path from the group's current tile, starts walking it and checks each step
 * through m_onMovedTo. The move finishes when the group reaches the target or can no longer move,
 * and for player-controlled groups the path line is also redrawn. With no manager, it sets the
 * group's stored location directly and completes at once.
 */
using FastSerialization;
using Refugees.Common.Types;
using Refugees.EditorAttributes;
using Refugees.Game;
using Refugees.Game.Controllers;
using Refugees.Game.Entities;
using Refugees.Pathfinding;
using System;

public class MovePawnsGroupAction : HighwayAction
{
	private WPGController controller;

	private Path path;

	public MovePawnsGroupAction()
	{
	}

	public MovePawnsGroupAction(string targetGroup, IntVector2 targetLocation)
	{
		this.targetGroup = targetGroup;
		this.targetLocation = targetLocation;
	}

	[EditInEditor]
	public string targetGroup
	{
		get;
		set;
	}

	[EditInEditor]
	public IntVector2 targetLocation
	{
		get;
		set;
	}

	[EditInEditor]
	public string targetLocationKey
	{
		get;
		set;
	}

	public override void Invoke()
	{
		base.Invoke();
		WorldPGManager instance = WorldPGManager.instance;
		// A non-null key replaces targetLocation with the value stored in ValuesStorage when the
		// action runs, so the destination is whatever is stored at that moment.
		if (this.targetLocationKey != null)
		{
			this.targetLocation = ValuesStorage.Main.GetIntVector2(this.targetLocationKey);
		}
		if (instance != null)
		{
			this.controller = WorldPGManager.instance.GetController(this.targetGroup);
			this.path = Refugees.Pathfinding.Pathfinding.FindPath(this.controller.groupComponent.currentTile, Map.GetInstance().GetTileByLocation(this.targetLocation));
			// awaitQueue is turned off for the walk and switched back on in OnMovedTo when the
			// move ends.
			this.controller.groupComponent.awaitQueue = false;
			this.controller.groupComponent.MoveAlong(this.path);
			this.controller.groupComponent.m_onMovedTo += new Action<Tile, Tile>(this.OnMovedTo);
			if (this.controller.behaviourComponent is WPGPlayerBehaviour)
			{
				WPGPlayerBehaviour wPGPlayerBehaviour = (WPGPlayerBehaviour)this.controller.behaviourComponent;
				WorldPathRenderer pathRenderer = wPGPlayerBehaviour.pathRenderer;
				pathRenderer.UpdateLineRenderer(this.controller.groupComponent.startTile, this.path);
			}
		}
		else
		{
			PawnsGroup instance2 = EntityManager.GetInstance<PawnsGroup>(this.targetGroup);
			instance2.woldLocation.Value = this.targetLocation;
			base.Done();
		}
	}

	private void OnMovedTo(Tile from, Tile to)
	{
		// Either arriving or being unable to move ends the action, so a blocked group still
		// completes instead of waiting indefinitely.
		if (to.location == this.targetLocation || !this.controller.groupComponent.CanMove())
		{
			this.controller.groupComponent.awaitQueue = true;
			// Removing the handler stops later steps from calling Done again; a new delegate for
			// the same method and target unsubscribes the original one.
			this.controller.groupComponent.m_onMovedTo -= new Action<Tile, Tile>(this.OnMovedTo);
			base.Done();
		}
	}

	public override void OnSerialize(SMAP map)
	{
		base.OnSerialize(map);
		map.Strings["targetGroup"] = this.targetGroup;
		map["targetLocation"] = this.targetLocation;
		map.Strings["targetLocationKey"] = this.targetLocationKey;
	}

	public override void OnDeserialize(SMAP map)
	{
		base.OnDeserialize(map);
		this.targetGroup = map.Strings["targetGroup"];
		this.targetLocation = (IntVector2)map["targetLocation"];
		this.targetLocationKey = map.Strings["targetLocationKey"];
	}
}
