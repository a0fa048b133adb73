/*
 * Story action that finds the pawns group named in targetGroup and adds xp to it, then finishes.
 * An unknown group is logged and the action finishes without change.
 */
using FastSerialization;
using Refugees.Common.Types;
using Refugees.Game;
using Refugees.Game.Entities;
using Refugees.Common;
using Refugees.Common.Abstract;
using UnityEngine;
using Refugees.Game.UI;
using Refugees.EditorAttributes;

/// <summary>
/// Gives the xp to the group
/// </summary>
public class GiveGroupXP : HighwayAction
{
	public GiveGroupXP()
	{
		
	}

	[EditInEditor]
	public int xp { get; set; }

	[EditInEditor]
	public string targetGroup { get; set; }

	public override void Invoke()
	{
		base.Invoke();
		var group = EntityManager.GetInstance<PawnsGroup>(targetGroup);

		if (group == null)
		{
			Refugees.Util.RDEBUG.LOG("Target group \"{0}\" coudn't be found!", targetGroup);
			Done();
			return;
		}

		group.AddXP(xp);

		Done();


	}

	public override void OnSerialize(FastSerialization.SMAP map)
	{
		base.OnSerialize(map);
		// Both fields are saved under their property names, in the int and string tables
		// respectively.
		map.Ints["xp"] = xp;
		map.Strings["targetGroup"] = targetGroup;
	}

	public override void OnDeserialize(FastSerialization.SMAP map)
	{
		base.OnDeserialize(map);
		xp = map.Ints["xp"];
		targetGroup = map.Strings["targetGroup"];
	}
}
