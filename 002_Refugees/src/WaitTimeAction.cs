/*
 * Action that finishes after time seconds or on a left mouse button release, whichever comes
 * first. Invoke creates a helper object that survives scene loads, and its Update counts time and
 * calls Done. Done destroys that helper before reporting completion.
 */
using UnityEngine;
using FastSerialization;
using Refugees.EditorAttributes;

public class WaitTimeAction : HighwayAction {

    private WaitTimeAction_Helper helper;

    public WaitTimeAction() {
    }

    public WaitTimeAction(float time) {
        this.time = time;
    }

    [EditInEditor]
    public float time {
        get;
        set;
    }

    public override void Invoke() {
        base.Invoke();
        var obj = new GameObject("_wait_time_action_helper_");
        GameObject.DontDestroyOnLoad(obj);
        helper = obj.AddComponent<WaitTimeAction_Helper>();
        helper.owner = this;
    }

    internal override void Done() {
        GameObject.Destroy(helper.gameObject);
        base.Done();
    }

    private class WaitTimeAction_Helper : MonoBehaviour {

        float timer;
        public WaitTimeAction owner;

        void Update() {
            timer += Time.deltaTime;
            // A time of 0 or less finishes on the helper's first Update.
            if(timer >= owner.time || Input.GetMouseButtonUp(0)) {
                owner.Done();
            }
        }
    }

    public override void OnSerialize(SMAP map) {
        base.OnSerialize(map);
        map.Floats["time"] = time;
    }

    public override void OnDeserialize(SMAP map) {
        base.OnDeserialize(map);
        time = map.Floats["time"];
    }
}
