/*
 * Story action that shows a text which fades from originColor to targetColor over time. It
 * finishes when the fade reports that it is done. When prefabPath is set, the prefab loaded from
 * Resources at that path is passed to the fade; otherwise the default creation is used.
 */
using FastSerialization;
using Refugees.Camera;
using Refugees.Common.Abstract;
using Refugees.EditorAttributes;
using Refugees.Common.Events;
using Refugees.Common.Types;
using UnityEngine;

/// <summary>
/// Create a text that will fade from the color specified, to the color specified in a certain amount of time.
/// </summary>
public class CreateFadedText : HighwayAction
{
	public CreateFadedText()
	{
	}

	[EditInEditor]
	public LText text{ get; set; }

	[EditInEditor]
	public Color originColor { get; set; }

	[EditInEditor]
	public Color targetColor { get; set; }

	[EditInEditor]
	public float time {get;set;}

	[EditInEditor]
	[Refugees.EditorAttributes.AssetPath(typeof(GameObject), false)]
	public string prefabPath { get; set; }

	[EditInEditor]
	public bool canSkip { get; set; }

	public override void Invoke()
	{
		base.Invoke();
		DayFade fade;
		if (!string.IsNullOrEmpty(prefabPath))
		{
			fade = DayFade.Create(text.GetText(), originColor, targetColor, time,
			                      Resources.Load<GameObject>(prefabPath));
		}
		else
		{
			fade = DayFade.Create(text.GetText(), originColor, targetColor, time);
		}
		fade.canSkip = canSkip;
		// Done is attached to onDone rather than called here, so the action stays running until
		// the fade raises onDone.
		fade.onDone += Done;
	}

	public override void OnSerialize(SMAP map)
	{
		base.OnSerialize(map);
		map["text"] = text;
		map.Floats["time"] = time;
		// Colors are stored as nested maps through ColorToSMAP and rebuilt with ColorFromSMAP when
		// loading.
		map.Objects["originColor"] = originColor.ColorToSMAP();
		map.Objects["targetColor"] = targetColor.ColorToSMAP();
		map.Strings["prefabPath"] = prefabPath;
		map.Bools["canSkip"] = canSkip;
	}

	public override void OnDeserialize(SMAP map)
	{
		base.OnDeserialize(map);
		text = (LText)map["text"];
		time = map.Floats["time"];
		originColor = ColorExtension.ColorFromSMAP( map.Objects["originColor"]);
		targetColor = ColorExtension.ColorFromSMAP( map.Objects["targetColor"]);
		prefabPath = map.Strings["prefabPath"];
		canSkip = map.Bools ["canSkip"];
	}
}
