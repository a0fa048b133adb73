/*
 * Luck roll: IsTrue builds a chance from Random.Range(min, max) plus the target group's luck,
 * draws rand from Refugees.Common.Random.Range(0, 100), and holds when chance is above rand. With
 * once set only the first call rolls and later calls reuse the stored numbers; otherwise every
 * call rolls again.
 */
using UnityEngine;
using Refugees.EditorAttributes;
using FastSerialization;
using Refugees.Common.Types;
using Refugees.Game.Entities;

namespace Refugees.Game.Conditions {

    public class GroupLuckCondition : Refugees.Conditions.Condition {

        /// <summary>
        /// Set after the first roll; together with once it blocks further rolls.
        /// </summary>
        private bool invoked = false;

        private int rand = 0;
        private int chance = 0;

        [EditInEditor]
        public SStringProperty targetGroup {
            get;
            set;
        }

        [EditInEditor]
        public int min {
            get;
            set;
        }

        [EditInEditor]
        public int max {
            get;
            set;
        }

        [EditInEditor]
        public bool once {
            get;
            set;
        }


        public override bool IsTrue() {
            PawnsGroup group;
            // A null or empty targetGroup falls back to the player's group.
            if(targetGroup == null || string.IsNullOrEmpty(targetGroup.Value)) {
                group = RefugeesGame.GetPlayerGroup();
            } else {
                group = EntityManager.GetInstance<PawnsGroup>(targetGroup.Value);
            }
            if(invoked == false || once == false) {
                int groupLuck = 0;
                group.GetLuck(ref groupLuck);
                // Example: min 20 and max 40 rolling 30, plus luck 5, gives chance 35, so the
                // condition holds when rand is below 35.
                chance = Random.Range(min, max) + groupLuck;
                rand = Refugees.Common.Random.Range(0, 100);
                invoked = true;
            }
            return chance > rand;
        }


        public override void OnSerialize(SMAP map) {
            base.OnSerialize(map);
            map["targetGroup"] = targetGroup;
            map.Ints["min"] = min;
            map.Ints["max"] = max;
            map.Ints["rand"] = rand;
            map.Bools["once"] = once;
            map.Bools["invoked"] = invoked;
        }

        public override void OnDeserialize(SMAP map) {
            base.OnDeserialize(map);
            targetGroup = (SStringProperty) map["targetGroup"];
            min = map.Ints["min"];
            max = map.Ints["max"];
            rand = map.Ints["rand"];
            once = map.Bools["once"];
            invoked = map.Bools["invoked"];
        }
    }
}
