/*
 * Condition that holds while EntityManager.InstanceExist reports an instance for the ID held in
 * entityID; it is checked anew on each IsTrue call, and the ID property is saved under "entityID".
 */
using FastSerialization;
using Refugees.Common.Types;
using Refugees.EditorAttributes;
using Refugees.Game.Entities;

public class EntityValidCondition : Refugees.Conditions.Condition {

    [EditInEditor]
    public SStringProperty entityID {
        get;
        set;
    }

    public override bool IsTrue() {
        return EntityManager.InstanceExist(entityID.Value);
    }

    public override void OnSerialize(SMAP map) {
        base.OnSerialize(map);
        map["entityID"] = entityID;
    }

    public override void OnDeserialize(SMAP map) {
        base.OnDeserialize(map);
        entityID = (SStringProperty) map["entityID"];
    }
}
