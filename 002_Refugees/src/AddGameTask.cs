using Refugees.EditorAttributes;
using Refugees.Game;
using FastSerialization;

/// <summary>
/// Story action that adds a task to the player's task list, tells the UI to refresh, then finishes at once.
/// </summary>
public class AddGameTask : HighwayAction
{
	[EditInEditor]
	public GameTask task { get; set; }

	public override void Invoke()
	{
		base.Invoke();

		var player = Refugees.Game.RefugeesGame.GetPlayer();

		// With no player or no task list the action still calls Done, so the highway never stalls
		// here.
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

		tasks.AddTask(task);
		MessageSystem.Notify(EVENT_GROUPS.UI_EVENT_GROUP, EVENTS.UI_REFRESH);

		Done();
	}

	public override void OnSerialize(SMAP map)
	{
		base.OnSerialize(map);
		map["task"] = task;
	}

	public override void OnDeserialize(SMAP map)
	{
		base.OnDeserialize(map);
		task = (GameTask)map["task"];
	}
}
