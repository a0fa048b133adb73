/*
 * Highway action that logs a property's bufferID together with the value read through
 * GetObjectValue, then finishes at once; the property is saved and loaded under the
 * "targetProperty" key.
 */
using Refugees.Game;
using Refugees.UI;

using UnityEngine;
using Refugees.Common;
using Refugees.EditorAttributes;
using Refugees.Game.Entities;

public class DebugSValueAction : HighwayAction {

    [EditInEditor]
    public Refugees.Common.Types.SProperty targetProperty {
        get;
        set;
    }

    public override void Invoke() {
        base.Invoke();
        // For example, a property with bufferID 7 holding 3 prints "svalue_id : 7 svalue : 3".
        DebugConsole.Log(string.Format("svalue_id : {0} svalue : {1}", targetProperty.bufferID,
            targetProperty.GetObjectValue()));
        Done();
    }

    public override void OnSerialize(FastSerialization.SMAP map) {
        base.OnSerialize(map);
        map["targetProperty"] = targetProperty;
    }

    public override void OnDeserialize(FastSerialization.SMAP map) {
        base.OnDeserialize(map);
        targetProperty = (Refugees.Common.Types.SProperty) map["targetProperty"];
    }
}
