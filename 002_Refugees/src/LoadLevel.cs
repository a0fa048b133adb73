/*
 * Highway action that loads the named scene and reports Done only when Unity raises sceneLoaded,
 * so the sequence waits for the new scene.
 */
using UnityEngine.SceneManagement;
using FastSerialization;
using Refugees.EditorAttributes;

public class LoadLevel : HighwayAction {

    public LoadLevel() {
    }

    public LoadLevel(string level) {
        this.level = level;
    }

    [EditInEditor]
    public string level {
        get;
        set;
    }

    public override void Invoke() {
        base.Invoke();
        SceneManager.LoadScene(level);
        // LoadScene completes on a later frame, so subscribing after the call still catches this
        // load's event.
        SceneManager.sceneLoaded += SceneManager_sceneLoaded;
    }

    void SceneManager_sceneLoaded(UnityEngine.SceneManagement.Scene arg0, LoadSceneMode arg1) {
        // Unsubscribing first stops later scene loads from calling Done again.
        SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
        Done();
    }

    public override void OnSerialize(SMAP map) {
        base.OnSerialize(map);
        map.Strings["level"] = level;
    }

    public override void OnDeserialize(SMAP map) {
        base.OnDeserialize(map);
        level = map.Strings["level"];
    }
}
