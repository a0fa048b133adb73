/*
 * Helpers for IntVector2: converting arrays to Vector3, writing and reading one vector as an XML
 * element with x and y attributes, a comparer that orders vectors by coordinate sum, and a pair of
 * parallel lists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

using RRandom = Refugees.Common.Random;
using Refugees.Common.Types;
using Refugees.Common;
using System;

namespace Refugees.Common.Types {
    public static class IntVector2Extension {

        /// <summary> Makes Vector3[] out of IntVector2[] </summary>
        public static Vector3[] ToVector3(this IntVector2[] array)
        {
            Vector3[] vecs = new Vector3[array.Length];

            for (int i = 0; i < array.Length; i++)
                vecs[i] = (Vector3)array[i];

            return vecs;
        }

        /// <summary> Makes Vector3[] out of IntVector2[] and adds an offset </summary>
        public static Vector3[] ToVector3WithOffset(this IntVector2[] array, Vector3 offset)
        {
            Vector3[] vecs = new Vector3[array.Length];

            for (int i = 0; i < array.Length; i++)
                vecs[i] = array[i] + offset;

            return vecs;
        }
        
        /// <summary>
        /// Writes an empty IntVector2 element with x and y attributes, such as x="3" y="5", at the
        /// writer's position; Deserialize reads this form back.
        /// </summary>
        public static void Serialize(XmlWriter writer, IntVector2 vec) {
            writer.WriteStartElement("IntVector2");
            
            writer.WriteStartAttribute("x");
            writer.WriteValue(vec.x);
            writer.WriteEndAttribute();

            writer.WriteStartAttribute("y");
            writer.WriteValue(vec.y);
            writer.WriteEndAttribute();

            writer.WriteEndElement();
        }

        public static void Deserialize(XmlReader reader, out IntVector2 vec)
        {
            vec = new IntVector2();

            // Skips ahead to the next IntVector2 element. If none is found, vec stays as new
            // IntVector2() left it, a missing attribute leaves that coordinate unchanged, and a
            // non-integer value makes int.Parse throw FormatException.
            if (reader.ReadToFollowing("IntVector2"))
            {
                if (reader.MoveToAttribute("x")) {
                    vec.x = int.Parse(reader.Value);
                }

                if (reader.MoveToAttribute("y")) {
                    vec.y = int.Parse(reader.Value);
                }
            }
        }
    }

    public class IntVector2Comparer : IComparer<IntVector2>
    {

        public IntVector2Comparer() {}

        /// <summary>
        /// Orders by x + y first, then by x, then by y: (2,1) against (0,3) has equal sums of 3, so
        /// x decides and the result is 1.
        /// </summary>
        public int Compare(IntVector2 x, IntVector2 y)
        {
            if (x == y)
                return 0;
            else if (x.x + x.y > y.x + y.y)
                return 1;
            else if (x.x + x.y < y.x + y.y)
                return -1;
            else if (x.x != y.x)
                return x.x > y.x ? 1 : -1;
            else
                return x.y > y.y ? 1 : -1;
        }
    }

    /// <summary> List of 2 objects mixed </summary>
    public class List2D<T1, T2>
    {
        /// <summary>
        /// Add is the only writer and adds to both lists, so they always have the same count and
        /// position pos pairs GetItemA(pos) with GetItemB(pos).
        /// </summary>
        private List<T1> listA; //list of T1
        private List<T2> listB; //list of T2

        public List2D()
        {
            listA = new List<T1>();
            listB = new List<T2>();
        }

        public void Add(T1 a, T2 b)
        {
            listA.Add(a);
            listB.Add(b);
        }

        /// <summary>
        /// An index outside the lists' range throws ArgumentOutOfRangeException from List.
        /// </summary>
        public T1 GetItemA(int pos)
        { return listA[pos]; }
        public T2 GetItemB(int pos)
        { return listB[pos]; }
    }
}
