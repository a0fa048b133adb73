/*
 * Opens the loot view on items named in a comma-separated list of instance IDs. The first Invoke
 * resolves each ID through EntityManager and puts the items into a new 10 by 3 grid inventory.
 * That inventory is kept and serialized, so later invokes and reloaded saves show the same,
 * possibly already looted, contents.
 */
using FastSerialization;
using Refugees.Common.Types;
using Refugees.EditorAttributes;
using Refugees.Entities;
using Refugees.Game.Entities;
using System;
using System.Collections.Generic;

public class OpenLootFromString : HighwayAction
{
	private GridInventory inventory;

	public OpenLootFromString()
	{
	}

	[EditInEditor]
	public SStringProperty inventoryItems
	{
		get;
		set;
	}

	public override void Invoke()
	{
		base.Invoke();
		if (this.inventory == null)
		{
			List<Item> list = new List<Item>();
			// For example, "a,b" yields two lookups; Split keeps empty entries, so a trailing
			// comma adds a lookup for an empty ID.
			string[] array = this.inventoryItems.Value.Split(new char[]
			{
				','
			});
			foreach (string instanceID in array)
			{
				list.Add(EntityManager.GetInstance<Item>(instanceID));
			}
			this.inventory = new GridInventory(10, 3, new Item[0]);
			this.inventory.AddItems(list);
		}
		UILootView.BuildView(this.inventory, CanvasExtension.GetCanvas(), null, new Action(base.Done));
	}

	public override void OnSerialize(SMAP map)
	{
		base.OnSerialize(map);
		map["inventoryItems"] = this.inventoryItems;
		// The inventory is stored only once it has been built, so an action that was never opened
		// reloads without one and rebuilds it from the list.
		if (this.inventory != null)
		{
			map["inventory"] = this.inventory;
		}
	}

	public override void OnDeserialize(SMAP map)
	{
		base.OnDeserialize(map);
		this.inventoryItems = (map["inventoryItems"] as SStringProperty);
		this.inventory = (map["inventory"] as GridInventory);
	}
}
