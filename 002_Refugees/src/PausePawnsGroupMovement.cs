/*
 * Stops the movement of the group named by groupID through its world controller and completes at
 * once. With no world manager, or no controller for that ID, it just completes.
 */
using FastSerialization;
using Refugees.EditorAttributes;
using Refugees.Game.Controllers;

public class PausePawnsGroupMovement : HighwayAction
{
	public PausePawnsGroupMovement()
	{
	}

	[EditInEditor]
	public string groupID
	{
		get;
		set;
	}

	public override void Invoke()
	{
		base.Invoke();
		if (WorldPGManager.instance != null)
		{
			WPGController controller = WorldPGManager.instance.GetController(this.groupID);
			if (controller != null)
			{
				controller.groupComponent.Stop();
			}
		}
		base.Done();
	}

	public override void OnSerialize(SMAP map)
	{
		base.OnSerialize(map);
		map.Strings["groupID"] = this.groupID;
	}

	public override void OnDeserialize(SMAP map)
	{
		base.OnDeserialize(map);
		this.groupID = map.Strings["groupID"];
	}
}
