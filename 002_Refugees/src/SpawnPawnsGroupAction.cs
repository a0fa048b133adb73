/*
 * Creates a new pawn group from dataID, places it at location and completes. An empty dataID is
 * logged and the action completes without spawning; no world controller is created here.
 */
using FastSerialization;
using Refugees.Common.Types;
using Refugees.EditorAttributes;
using Refugees.Game.Entities;
using Refugees.Util;

public class SpawnPawnsGroupAction : HighwayAction
{
	public SpawnPawnsGroupAction()
	{
	}

	[EditInEditor]
	public string dataID
	{
		get;
		set;
	}

	[EditInEditor]
	public IntVector2 location
	{
		get;
		set;
	}

	public override void Invoke()
	{
		if (string.IsNullOrEmpty(this.dataID))
		{
			RDEBUG.LOG("Target dataID was empty!", new object[0]);
			base.Done();
			return;
		}
		// Each invoke instantiates another group, so running the action twice spawns two groups.
		PawnsGroup pawnsGroup = EntityManager.Instantiate<PawnsGroup>(this.dataID);
		pawnsGroup.woldLocation.Value = this.location;
		base.Done();
	}

	public override void OnSerialize(SMAP map)
	{
		base.OnSerialize(map);
		map.Strings["dataID"] = this.dataID;
		map["location"] = this.location;
	}

	public override void OnDeserialize(SMAP map)
	{
		base.OnDeserialize(map);
		this.dataID = map.Strings["dataID"];
		this.location = (IntVector2)map["location"];
	}
}
