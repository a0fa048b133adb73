using FastSerialization;
using Refugees.Common.Types;
using UnityEngine.SceneManagement;

/// <summary>
/// Story step that starts a fresh World in the current session and then loads the named scene.
/// </summary>
public class LoadNewWorld : HighwayAction
{
	public LoadNewWorld()
	{
	}

	[Refugees.EditorAttributes.EditInEditor]
	public SStringProperty targetScene
	{
		get;
		set;
	}

	public override void Invoke()
	{
		base.Invoke();
		// The new World is set before the scene load so the loaded scene finds an empty world
		// rather than the old one.
		Refugees.Game.RefugeesGame.GetCurrentSession().SetWorld(new Refugees.Game.World());
		SceneManager.LoadScene((string)targetScene);
		// Done runs in the same frame as the LoadScene request, before the new scene has finished
		// loading.
		Done();
	}

	public override void OnSerialize(SMAP map)
	{
		base.OnSerialize(map);
		map["targetScene"] = targetScene;
	}

	public override void OnDeserialize(SMAP map)
	{
		base.OnDeserialize(map);
		targetScene = (map["targetScene"] as SStringProperty);
	}
}
