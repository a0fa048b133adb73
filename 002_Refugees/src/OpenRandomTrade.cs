/*
 * Opens a trade view on an inventory freshly generated from the player group's difficulty and
 * completes when the view hides. Nothing is stored, so each invoke generates new goods.
 */
using Refugees.Entities;
using Refugees.Game;
using Refugees.Game.Entities;
using System;

public class OpenRandomTrade : HighwayAction
{
	public OpenRandomTrade()
	{
	}

	public override void Invoke()
	{
		base.Invoke();
		int difficulty = DifficultyManager.CalculateDifficulty(RefugeesGame.GetPlayerGroup());
		GridInventory inventory = PlayerItemsGenerator.GenerateInventory((ushort)difficulty, 10, 3, 5);
		UITradeView uITradeView = UITradeView.Init(inventory, "Prefabs/UI/UITradeView");
		uITradeView.BindOnHide(new Action(base.Done));
		uITradeView.Show();
	}
}
