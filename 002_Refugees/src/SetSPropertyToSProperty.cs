/*
 * Generic action that copies the value of property m_b into property m_a, both a T1 holding a T2,
 * and finishes at once; both are saved under their own names, and most subclasses here only fix
 * the types.
 */
using FastSerialization;

using Refugees.Common.Events;
using Refugees.Common.Types;
using Refugees.EditorAttributes;
using Refugees.Game.Entities;

public abstract class SetSPropertyToSProperty <T1, T2> : SPropertyAction
    <T1>

    where T1 : SProperty <T2>, new() {

    [EditInEditor]
    public T1 m_a {
        get;
        set;
    }

    [EditInEditor]
    public T1 m_b {
        get;
        set;
    }

    public override void Invoke() {
        base.Invoke();
        m_a.Value = m_b.Value;
        Done();
    }

    public override void OnSerialize(SMAP map) {
        base.OnSerialize(map);
        map["m_a"] = m_a;
        map["m_b"] = m_b;
    }

    public override void OnDeserialize(SMAP map) {
        base.OnDeserialize(map);
        m_a = (T1) map["m_a"];
        m_b = (T1) map["m_b"];
    }
}
