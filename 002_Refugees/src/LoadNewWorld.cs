/*
 * Starts a fresh World in the current session and then loads the scene named by targetScene. The
 * action completes only when Unity reports a scene load, so later actions run in the new scene.
 */
using FastSerialization;
using Refugees.Common.Types;
using UnityEngine.SceneManagement;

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
		Refugees.Game.RefugeesGame.GetCurrentSession().SetWorld(new Refugees.Game.World());
		SceneManager.LoadScene((string)targetScene);
		// Done waits for the new scene, as in LoadLevel, so the actions after this one run there.
		SceneManager.sceneLoaded += SceneManager_sceneLoaded;
	}

	void SceneManager_sceneLoaded(UnityEngine.SceneManagement.Scene arg0, LoadSceneMode arg1)
	{
		// Unsubscribing first means the handler runs only once, so a later scene load cannot call
		// Done a second time.
		SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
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
		// The as-cast leaves targetScene null if the stored entry is missing or of another type.
		targetScene = (map["targetScene"] as SStringProperty);
	}
}
