/*
 * Action that parses the string property input as an IntVector2 and writes it into m_value; text
 * that fails to parse leaves m_value unchanged. Both properties are saved.
 */
using FastSerialization;

using Refugees.Common.Events;
using Refugees.Common.Types;
using Refugees.EditorAttributes;
using Refugees.Game.Entities;

public class SIntVec2FromSString : SetSPropertyValue <SIntVector2> {

    [EditInEditor]
    public SStringProperty input {
        get;
        set;
    }

    public override void Invoke() {
        // The base Invoke refreshes m_value before the parsed value is written.
        base.Invoke();
        IntVector2 vec;
        if(IntVector2.TryParse(input.Value, out vec)) {
            m_value.Value = vec;
        }
        Done();
    }

    public override void OnSerialize(SMAP map) {
        base.OnSerialize(map);
        map["input"] = input;
    }

    public override void OnDeserialize(SMAP map) {
        base.OnDeserialize(map);
        input = (SStringProperty) map["input"];
    }
}
