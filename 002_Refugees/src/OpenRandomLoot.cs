/*
 * Opens the loot view on a random inventory that is generated once from the player group's
 * difficulty and then kept. Because the inventory is serialized when present, reopening or
 * reloading shows the same items instead of rolling new ones.
 */
using FastSerialization;
using Refugees.Entities;
using Refugees.Game;
using Refugees.Game.Entities;
using System;

public class OpenRandomLoot : HighwayAction
{
	private GridInventory inventory;

	public OpenRandomLoot()
	{
	}

	public override void Invoke()
	{
		base.Invoke();
		if (this.inventory == null)
		{
			// Difficulty is computed only on first open, so later changes to the player's group do
			// not reroll the loot.
			int difficulty = DifficultyManager.CalculateDifficulty(RefugeesGame.GetPlayerGroup());
			this.inventory = PlayerItemsGenerator.GenerateInventory((ushort)difficulty, 10, 3, 5);
		}
		UILootView.BuildView(this.inventory, CanvasExtension.GetCanvas(), null, new Action(base.Done));
	}

	public override void OnSerialize(SMAP map)
	{
		base.OnSerialize(map);
		if (this.inventory != null)
		{
			map["inventory"] = this.inventory;
		}
	}

	public override void OnDeserialize(SMAP map)
	{
		base.OnDeserialize(map);
		this.inventory = (map["inventory"] as GridInventory);
	}
}
