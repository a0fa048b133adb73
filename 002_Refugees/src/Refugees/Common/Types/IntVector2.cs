/*
 * Integer grid coordinate used as a value type: compared by both components, combined with
 * component-wise arithmetic, and converted to a Unity Vector3 on the z = 0 plane. ToString and
 * TryParse use the same "x,y" text, so a value round-trips through text. OnSerialize and
 * OnDeserialize store x and y under their own keys in an SMAP.
 */
using UnityEngine;
using System.Collections.Generic;
using FastSerialization;

namespace Refugees.Common.Types
{
    /// <summary>
    /// Grid location. Written as text in the form "x,y", for example "12,7".
    /// </summary>
    [System.Serializable]
    public struct IntVector2 : IFSSerializable
    {
        public static readonly IntVector2 zero = new IntVector2(0, 0);
        public static readonly IntVector2 one = new IntVector2(1, 1);
        public static readonly IntVector2 max = new IntVector2(int.MaxValue, int.MaxValue);

        public int x;
        public int y;

        public IntVector2(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>
        /// Number of cells in an x by y block.
        /// </summary>
        public int GetLength()
        {
            return x * y;
        }

        /// <summary>
        /// Squared distance: 1 to a side neighbour, 2 to a diagonal one.
        /// </summary>
        public static int Distance2(IntVector2 a, IntVector2 b)
        {
            // Leaving the result squared avoids a square root, so compare it against squared
            // radii: (3,4) to (1,1) gives 4 + 9 = 13.
            int dx = a.x - b.x;
            int dy = a.y - b.y;
            return dx * dx + dy * dy;
        }

        public List<IntVector2> FindAtDistanceInDirection(Range distRange, List<TileInfo> tiles)
        {
            // Passes this location as the origin to LocationsUtility.
            return LocationsUtility.FindAtDistanceInDirection(this, distRange, tiles);
        }

        /// <summary>
        /// A string that does not parse gives zero.
        /// </summary>
        public static IntVector2 Parse(string str)
        {
            IntVector2 vec;
            TryParse(str, out vec);
            return vec;
        }

        public static bool TryParse(string str, out IntVector2 vec)
        {
            // Set before any check, so every failing path returns false with vec equal to zero.
            vec = zero;
            if (str == null) return false;

            string[] ss = str.Split(',');
            int vx, vy;
            // Needs exactly one comma, so "1,2,3" and "5" fail. "3, 4" parses, because
            // int.TryParse accepts surrounding spaces.
            if (ss.Length != 2 || !int.TryParse(ss[0], out vx) || !int.TryParse(ss[1], out vy))
                return false;

            vec = new IntVector2(vx, vy);
            return true;
        }

        public override string ToString()
        {
            return string.Format("{0},{1}", x, y);
        }

        public void OnSerialize(SMAP map)
        {
            map.Ints["x"] = x;
            map.Ints["y"] = y;
        }

        public void OnDeserialize(SMAP map)
        {
            x = map.Ints["x"];
            y = map.Ints["y"];
        }

        public override bool Equals(object obj)
        {
            // Any object that is not an IntVector2, null included, gives false.
            return obj is IntVector2 && this == (IntVector2)obj;
        }

        public override int GetHashCode()
        {
            // Mixes x and y so that swapped pairs differ: (1,2) gives 397 ^ 2 = 399, while (2,1)
            // gives 794 ^ 1 = 795.
            return x * 397 ^ y;
        }

        public static IntVector2 operator +(IntVector2 a, IntVector2 b)
        {
            return new IntVector2(a.x + b.x, a.y + b.y);
        }

        public static IntVector2 operator -(IntVector2 a, IntVector2 b)
        {
            return new IntVector2(a.x - b.x, a.y - b.y);
        }

        public static IntVector2 operator -(IntVector2 a)
        {
            return new IntVector2(-a.x, -a.y);
        }

        public static Vector3 operator +(IntVector2 a, Vector3 b)
        {
            // Only x and y are offset and the z of b is kept, so (2,3) + (0.5, 0.5, 1) gives (2.5,
            // 3.5, 1).
            return (Vector3)a + b;
        }

        public static bool operator ==(IntVector2 a, IntVector2 b)
        {
            return a.x == b.x && a.y == b.y;
        }

        public static bool operator !=(IntVector2 a, IntVector2 b)
        {
            return !(a == b);
        }

        public static explicit operator Vector3(IntVector2 a)
        {
            return new Vector3(a.x, a.y, 0);
        }
    }
}
