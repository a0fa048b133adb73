/*
 * Highway action that logs its editor-set message to the debug console and finishes within the
 * same Invoke call; the message is saved and loaded under the "message" map key.
 */
using FastSerialization;
using Refugees.Common.Types;
using Refugees.EditorAttributes;
using Refugees.Game;

public class DebugLogAction : HighwayAction {

    [EditInEditor]
    public SStringProperty message {
        get;
        set;
    }

    public override void Invoke() {
        base.Invoke();
        DebugConsole.Log((string) message);
        Done();
    }

    public override void OnSerialize(SMAP map) {
        base.OnSerialize(map);
        map["message"] = message;
    }

    public override void OnDeserialize(SMAP map) {
        base.OnDeserialize(map);
        message = (SStringProperty) map["message"];
    }
}
