/*
 * IntVector2 action that assigns, adds or subtracts m_b into m_a according to opeartion, which is
 * saved as an int under "operation".
 */
using FastSerialization;

using Refugees.Common.Events;
using Refugees.Common.Types;
using Refugees.EditorAttributes;
using Refugees.Game.Entities;

public class SetSIntVec2ToIntVec2 : SetSPropertyToSProperty
    <SIntVector2, IntVector2> {

    [EditInEditor]
    private OPERATION_TYPE opeartion {
        get;
        set;
    }

    /// <summary>
    /// Replaces the base copy and does not call base.Invoke; a value outside the three cases
    /// changes nothing but still finishes.
    /// </summary>
    public override void Invoke() {
        switch(opeartion) {
            case OPERATION_TYPE.assign:
            m_a.Value = m_b.Value;
            break;
            case OPERATION_TYPE.add:
            m_a.Value += m_b.Value;
            break;
            case OPERATION_TYPE.sub:
            m_a.Value -= m_b.Value;
            break;
        }
        Done();
    }

    public override void OnSerialize(SMAP map) {
        base.OnSerialize(map);
        map.Ints["operation"] = (int) opeartion;
    }

    public override void OnDeserialize(SMAP map) {
        base.OnDeserialize(map);
        opeartion = (OPERATION_TYPE) map.Ints["operation"];
    }
}
