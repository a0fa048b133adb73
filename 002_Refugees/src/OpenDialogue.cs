/// <summary>
/// Closes any open dialogue window, builds a new one on the canvas with no dialogue graph, and
/// completes at once.
/// </summary>
public class OpenDialogue : HighwayAction
{
	public OpenDialogue()
	{
	}

	public override void Invoke()
	{
		base.Invoke();
		UIDiualogueWindow instance = UIDiualogueWindow.instance;
		if (instance != null)
		{
			instance.Close();
		}
		UIDiualogueWindow.BuildWindow(CanvasExtension.GetCanvas(), (Refugees.Dialogue.DialogueGraph)null);
		base.Done();
	}
}
