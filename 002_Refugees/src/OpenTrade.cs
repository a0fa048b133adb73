/*
 * Shows the trade view for a given inventory and completes when the view is hidden;
 * OpenGroupsTrade builds one of these with a group's inventory and queues it.
 */
using FastSerialization;
using Refugees.EditorAttributes;
using Refugees.Entities;
using System;

public class OpenTrade : HighwayAction
{
	public OpenTrade()
	{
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
		UITradeView uITradeView = UITradeView.Init(this.inventory, "Prefabs/UI/UITradeView");
		// The hide callback is bound before Show, so hiding the view is what completes the action.
		uITradeView.BindOnHide(new Action(base.Done));
		uITradeView.Show();
	}

	public override void OnSerialize(SMAP map)
	{
		base.OnSerialize(map);
		map["inventory"] = this.inventory;
	}

	public override void OnDeserialize(SMAP map)
	{
		base.OnDeserialize(map);
		this.inventory = (map["inventory"] as GridInventory);
	}
}
