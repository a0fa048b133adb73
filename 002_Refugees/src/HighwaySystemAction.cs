/*
 * An editor-configurable action that, when invoked, clears the whole ActionsHighway; actionType
 * has a single value, CLEAR_ALL, and Invoke does not read it.
 */
using FastSerialization;
using Refugees.Common.Types;
using Refugees.EditorAttributes;

public class HighwaySystemAction : HighwayAction
{
	public enum HIGHWAY_ACTION_TYPE
	{
		CLEAR_ALL
	}

	public HighwaySystemAction()
	{
	}

	[EditInEditor]
	public HIGHWAY_ACTION_TYPE actionType
	{
		get;
		set;
	}

	public override void Invoke()
	{
		base.Invoke();
		ActionsHighway.ClearAll();
	}
}
