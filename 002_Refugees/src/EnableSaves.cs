/*
 * Story action that sets the game's allowSave flag to true and finishes at once; nothing here sets
 * it back to false.
 */
using FastSerialization;
using Refugees.Util;
using Refugees.Common.Types;
using Refugees.Game;
using Refugees.Game.Entities;
using Refugees.Common;
using Refugees.Common.Abstract;
using UnityEngine;
using Refugees.Game.UI;
using Refugees.EditorAttributes;

public class EnableSaves : HighwayAction
{
	public EnableSaves()
	{
		
	}

	public override void Invoke()
	{
		base.Invoke();
		RefugeesGame.allowSave = true;
		Done();
	}
}
