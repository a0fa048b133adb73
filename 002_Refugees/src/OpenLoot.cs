/*
 * Opens the loot view on the configured inventory and completes when the view calls back. groupID
 * is editable and serialized, but Invoke does not read it.
 */
using FastSerialization;
using Refugees.EditorAttributes;
using Refugees.Entities;
using System;

public class OpenLoot : HighwayAction
{
	public OpenLoot()
	{
	}

	[EditInEditor]
	public string groupID
	{
		get;
		set;
	}

	[EditInEditor]
	public GridInventory inventory
	{
		get;
		set;
	}

	public override void Invoke()
	{
		base.Invoke();
		// Done is handed to the view as its callback, so the action stays active while the loot
		// view is open.
		UILootView.BuildView(this.inventory, CanvasExtension.GetCanvas(), null, new Action(base.Done));
	}

	public override void OnSerialize(SMAP map)
	{
		base.OnSerialize(map);
		map.Strings["groupID"] = this.groupID;
		map["inventory"] = this.inventory;
	}

	public override void OnDeserialize(SMAP map)
	{
		base.OnDeserialize(map);
		this.groupID = map.Strings["groupID"];
		this.inventory = (map["inventory"] as GridInventory);
	}
}
