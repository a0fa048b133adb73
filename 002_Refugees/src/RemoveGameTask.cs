using Refugees.EditorAttributes;
using Refugees.Game;
using Refugees.Common.Types;
using FastSerialization;

/// <summary>
/// Story action that removes the player's task with the given ID, tells the UI to refresh, then finishes at once.
/// </summary>
public class RemoveGameTask : HighwayAction
{
	[EditInEditor]
	public SStringProperty taskID { get; set;}

	public override void Invoke()
	{
		base.Invoke();

		var player = Refugees.Game.RefugeesGame.GetPlayer();

		// A missing player or task list is not an error: the action completes without removing
		// anything.
		if (player == null)
		{
			Done();
			return;
		}

		var tasks = Refugees.Game.RefugeesGame.GetPlayer ().tasks;

		if (tasks == null)
		{
			Done();
			return;
		}

		// The ID property is passed as it stands, not read through its Value.
		tasks.RemoveTask(taskID);
		MessageSystem.Notify(EVENT_GROUPS.UI_EVENT_GROUP, EVENTS.UI_REFRESH);

		Done();
	}

	public override void OnSerialize(SMAP map)
	{
		base.OnSerialize(map);
		map["taskID"] = taskID;
	}

	public override void OnDeserialize(SMAP map)
	{
		base.OnDeserialize(map);
		taskID = (Refugees.Common.Types.SStringProperty)map["taskID"];
	}
}
