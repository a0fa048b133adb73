/*
 * Story action that closes the current dialogue window if one exists and finishes at once,
 * including when no window is open.
 */
using Refugees.Common.Abstract;
using Refugees.EditorAttributes;
using Refugees.Common.Events;
using UnityEngine;

/// <summary>
/// Close active dialogue window
/// </summary>
public class CloseDialogue : HighwayAction
{
	public CloseDialogue()
	{
	}

	public override void Invoke()
	{
		base.Invoke();

		UIDiualogueWindow dWindow = UIDiualogueWindow.instance;

		if (dWindow != null)
		{
			dWindow.Close();
		}

		Done();
	}
}
