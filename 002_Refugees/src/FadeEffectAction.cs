/*
 * Story action that starts a screen fade from originColor to targetColor over time. It finishes
 * when the effect answers through the IQuery<bool> callback. The action passes itself to
 * FadeEffect.Fade as that query, together with the destroy and instantDone flags.
 */
using Refugees.Common.Abstract;
using FastSerialization;
using Refugees.Camera;
using Refugees.EditorAttributes;
using Refugees.Common.Types;
using UnityEngine;

public class FadeEffectAction : HighwayAction, IQuery<bool>
{
	public FadeEffectAction()
	{

	}
	[EditInEditor]
	public Color originColor { get; set; }

	[EditInEditor]
	public Color targetColor { get; set; }

	[EditInEditor]
	public float time { get; set; }

	[EditInEditor]
	public bool destroy { get; set; }

	[EditInEditor]
	public bool instantDone { get; set; }

	public override void Invoke()
	{
		base.Invoke();
		FadeEffect.Fade(originColor, targetColor, time, this, destroy, instantDone);
	}

	#region IQuery implementation

	/// <summary>
	/// The returned bool is ignored; any answer finishes the action.
	/// </summary>
	public void Return(bool v)
	{
		Done();
	}

	#endregion

	public override void OnSerialize(FastSerialization.SMAP map)
	{
		base.OnSerialize(map);
		map.Floats["time"] = time;
		map.Bools["destroy"] = destroy;
		map.Objects["originColor"] = originColor.ColorToSMAP();
		map.Objects["targetColor"] = targetColor.ColorToSMAP();
		map.Bools["instantDone"] = instantDone;
	}

	public override void OnDeserialize(FastSerialization.SMAP map)
	{
		base.OnDeserialize(map);
		time = map.Floats["time"];
		destroy = map.Bools["destroy"];
		originColor = ColorExtension.ColorFromSMAP( map.Objects["originColor"]);
		targetColor = ColorExtension.ColorFromSMAP( map.Objects["targetColor"]);
		instantDone = map.Bools["instantDone"];
	}
}
