using UnityEngine;
using UnityEngine.UI;

using RRandom = Refugees.Common.Random;
using Refugees.Common.Types;
using Refugees.Common;
using System;

namespace Refugees.Common.Types
{
    //serializable range of ushort
    public struct RangeU
    {
        /// <summary>
        /// Expects "min,max": "3,7" gives min 3 and max 7. A part that fails to parse becomes 0. A
        /// string without a comma throws IndexOutOfRangeException.
        /// </summary>
        public static RangeU Parse(string str)
        {
            RangeU rangeU = new RangeU();
            var ss = str.Split(new char[] { ',' });
            ushort.TryParse(ss[0], out rangeU.min);
            ushort.TryParse(ss[1], out rangeU.max);
            return rangeU;
        }

        public RangeU(ushort min, ushort max) 
        {
            this.min = min;
            this.max = max;
        }

        public ushort min;
        public ushort max;

        public override string ToString()
        {
            return string.Format("{0},{1}", min, max);
        }
    }

    public static class RangeUtil
    {
        /// <summary> Is int value is between 2 numbers (including) </summary>
        public static bool IsInRange(this Range r, int val)
        {
            // Inclusive at both ends. With min above max, no value is in range.
            return r.min <= val && r.max >= val;
        }

        /// <summary> Is ushort value is between 2 numbers (including) </summary>
        public static bool IsInRange(this RangeU r, ushort val)
        {
            return r.min <= val && r.max >= val;
        }

        /// <summary>
        /// Is float value is between 2 numbers (including)
        /// </summary>
        public static bool IsInRange(this RangeF r, float val)
        {
            return r.min <= val && r.max >= val;
        }

        public static int Random(this Range r)
        {
            return RRandom.Range(r.min, r.max);
        }
    }
}
