/*
 * Generic action over one property, m_value: Invoke calls its Refresh and completes immediately,
 * and the property is saved under "m_value"; subclasses choose the property type.
 */
using FastSerialization;

using Refugees.Common.Events;
using Refugees.Common.Types;
using Refugees.EditorAttributes;
using Refugees.Game.Entities;

public abstract class SetSPropertyValue <T> : SPropertyAction <T>
    where T : SProperty, new() {

    [EditInEditor]
    public T m_value {
        get;
        set;
    }

    public override void Invoke() {
        base.Invoke();
        m_value.Refresh();
        Done();
    }

    public override void OnSerialize(SMAP map) {
        base.OnSerialize(map);
        map["m_value"] = m_value;
    }

    public override void OnDeserialize(SMAP map) {
        base.OnDeserialize(map);
        m_value = (T) map["m_value"];
    }
}
