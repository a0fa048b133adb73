/*
 * Story action that restarts movement of the world pawns group with groupID along that group's
 * current path, then finishes. If the world manager is missing, or the controller's group
 * component is null, it only finishes.
 */
using Refugees.Game;
using Refugees.Game.Controllers;
using Refugees.Game.Entities;
using Refugees.EditorAttributes;
using FastSerialization;

public class ContinuePlayerGroupMovement : HighwayAction
{
	public ContinuePlayerGroupMovement()
		: base()
	{}

	public ContinuePlayerGroupMovement(string groupID)
	{
		this.groupID = groupID;
	
	}

	[EditInEditor]
	public string groupID { get; set; }

	public override void Invoke ()
	{
		base.Invoke();
		if (WorldPGManager.instance != null) {
			var pawnsGroupController = WorldPGManager.instance.GetController(groupID);
			var group = pawnsGroupController.groupComponent;
			if (group != null) {
				group.MoveAlong(group.path);
			}
		}
		Done ();
	}

	public override void OnSerialize(SMAP map)
	{
		base.OnSerialize(map);
		map.Strings["groupID"] = groupID;
	}

	public override void OnDeserialize(SMAP map)
	{
		base.OnDeserialize(map);
		groupID = map.Strings["groupID"];
	}
}
