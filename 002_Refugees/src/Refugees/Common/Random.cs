/*
 * Integer random helpers over one lazily created System.Random shared by all callers.
 */
using Refugees.Util;
using System;
using UnityEngine;

namespace Refugees.Common
{
    public static class Random
    {
        static System.Random _random;

        static System.Random random
        {
            get
            {
                if (_random == null)
                {
                    _random = new System.Random();
                }

                return _random;
            }
        }

        /// <summary>
        /// For min &lt; max the result lies in [min, max): after the loop r is 1 to int.MaxValue -
        /// 1, and min + r % (max - min) maps it onto the range. For example, Range(3, 7) with r =
        /// 10 gives 3 + 10 % 4 = 5. Equal bounds return that value.
        /// </summary>
        public static int Range(int min, int max)
        {
            if (min == max)
            {
                return max;
            }

            int r;
            do
            {
                r = random.Next();
            } while (r == 0);

            RDEBUG.ASSERT(r == 0, "r is zero! preventing division by zero!");
            RDEBUG.ASSERT(max - min == 0, "max - min is zero! preventing division by zero");

            return (min + (r % (max - min)));
        }

        /// <summary>
        /// With the default max, RandomChance(30) is true when Range(0, 100) gives 0 to 29, which
        /// is 30 of the 100 values.
        /// </summary>
        public static bool RandomChance(int chance, int max = 100)
        {
            return (Range(0, max) < chance);
        }

        public static bool RandomChance(int min, int max, int chance)
        {
            return (Range(min, max) < chance);
        }
    }
}
