/*
 * Condition that compares the public ints a and b by the chosen ComparasionType on each IsTrue
 * call; the three-argument constructor sets all three values in code.
 */
using FastSerialization;
using Refugees.EditorAttributes;

namespace Refugees.Game.Conditions {

    public class CompareCondition : Refugees.Conditions.Condition {

        public Refugees.Common.Helpers.ComparasionType comparasionType;
        public int a;
        public int b;

        public CompareCondition() {

        }

        public CompareCondition(Refugees.Common.Helpers.ComparasionType comparasionType,
                                int a, int b) {
            this.comparasionType = comparasionType;
            this.a = a;
            this.b = b;
        }

        public override bool IsTrue() {
            // For example, with a = 3 and b = 2, more and moreorequal give true while equal, less
            // and lessorequal give false.
            switch(this.comparasionType) {
                case Refugees.Common.Helpers.ComparasionType.equal: return a == b;
                case Refugees.Common.Helpers.ComparasionType.less: return a < b;
                case Refugees.Common.Helpers.ComparasionType.lessorequal: return a <= b;
                case Refugees.Common.Helpers.ComparasionType.more: return a > b;
                case Refugees.Common.Helpers.ComparasionType.moreorequal: return a >= b;
                // Any value outside the five listed cases makes the condition false.
                default: return false;
            }
        }

    }
}
