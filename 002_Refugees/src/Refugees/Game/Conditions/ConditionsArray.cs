/*
 * Condition that holds only when every inner condition holds, checked in array order and stopping
 * at the first false one; the array is saved as an FS_SerializationList and cast back to
 * Condition[] on load.
 */
using FastSerialization;
using Refugees.Conditions;

namespace Refugees.Game.Conditions {
    public class ConditionsArray : Condition {

        [Refugees.EditorAttributes.EditInEditor]
        public Refugees.Conditions.Condition[] conditions {
            get;
            set;
        }

        public override bool IsTrue() {
            // An empty array leaves the loop at once and yields true.
            foreach(var condition in conditions) {
                if(!condition.IsTrue()) {
                    return false;
                }
            }
            return true;
        }

        public override void OnSerialize(SMAP map) {
            base.OnSerialize(map);
            map["conditions"] = FS_Utility.ToFS_SerializationList(conditions);
        }

        public override void OnDeserialize(SMAP map) {
            base.OnDeserialize(map);
            conditions = (Condition[]) FS_Utility.GetObjAs<FS_SerializationList<Condition>>(map,
                "conditions");
        }
    }
}
