/*
 * Story action that calls Cancel on every running highway action and then finishes.
 */
using Refugees.EditorAttributes;

/// <summary>
/// Cancel all running actions
/// </summary>
public class CancelActions : HighwayAction
{
	public CancelActions()
	{
		
	}

	public override void Invoke()
	{
		base.Invoke();
		var actionsToCancel = HighwayAction.GetActions();
		// The loop runs over an array copy, so it does not depend on changes Cancel makes to the
		// live list.
		var actions = actionsToCancel.ToArray();
		foreach (HighwayAction action in actions) {
			action.Cancel();
		}
		Done();
	}

	public override void Cancel()
	{
		
	}
}
