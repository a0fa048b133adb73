/*
 * Holds a clamped integer stat with base and current bounds, and saves it either as XML attributes
 * or into an SMAP. SetValue, the constructor and the + and - operators all clamp into [minValue,
 * maxValue] and log the old and new value under the "set" key of changes, which GetChange reads
 * back. The ++ and -- operators and direct property writes change value without clamping or
 * logging.
 */
using UnityEngine;
using System.Collections.Generic;
using FastSerialization;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace Refugees.Common.Types
{
    using EditorAttributes;

    /// <summary>
    /// Attribute class with minimal, maximal and current value
    /// </summary>
    public class IntAttribute : IFSSerializable, IXmlSerializable
    {
        /// <summary>
        /// Keeps only the latest change for each name, because AddChange overwrites any earlier
        /// entry.
        /// </summary>
        public Dictionary<string, IntAttributeChange> changes = new Dictionary<string, IntAttributeChange>();

        public IntAttribute()
        { }

        public IntAttribute(int minValue, int maxValue, int value)
        {
            // Base and current bounds start equal, and SetValue must run after them because it
            // clamps against minValue and maxValue. For (0, 10, 15), value becomes 10 and
            // changes["set"] is (0, 10), since value was still 0.
            baseMinValue = this.minValue = minValue;
            baseMaxValue = this.maxValue = maxValue;
            SetValue(value);
        }

        [EditInEditor]
        public int baseMinValue { get; set; } //MinValue value 

        [EditInEditor]
        public int baseValue { get; set; }

        [EditInEditor]
        public int baseMaxValue { get; set; } //MaxValue value

        [EditInEditor]
        public int value { get; set; } //temporary value

        [EditInEditor]
        public int minValue { get; set; } //Temporary min value

        [EditInEditor]
        public int maxValue { get; set; } //Temporary max value

        [EditInEditor]
        public int maxLimit { get; set; }

        public void SetValue(int v)
        {
            // Clamp first, then log: with min 0, max 10 and value 8, SetValue(13) stores 10 and
            // logs (8, 10).
            if (v > maxValue)
                v = maxValue;
            else if (v < minValue)
                v = minValue;
            AddChange("set", value, v);
            value = v;
        }

        public int GetValue()
        {
            return value;
        }

        public XmlSchema GetSchema()
        { return null; }

        public void ReadXml(XmlReader reader)
        {
            // An attribute missing from the element leaves its property unchanged, so a zero that
            // WriteXml omitted reads back as zero only on a fresh object. int.Parse throws on text
            // that is not an integer.
            reader.MoveToContent();
            {
                if(reader.MoveToAttribute("baseMin"))
                {
                    baseMinValue = int.Parse(reader.Value);
                }
                if(reader.MoveToAttribute("base"))
                {
                    baseValue = int.Parse(reader.Value);
                }
                if(reader.MoveToAttribute("baseMax"))
                {
                    baseMaxValue = int.Parse(reader.Value);
                }
                if(reader.MoveToAttribute("min"))
                {
                    minValue = int.Parse(reader.Value);
                }
                if (reader.MoveToAttribute("max"))
                {
                    maxValue = int.Parse(reader.Value);
                }
                if (reader.MoveToAttribute("val"))
                {
                    value = int.Parse(reader.Value);
                }
                if (reader.MoveToAttribute("maxLimit"))
                {
                    maxLimit = int.Parse(reader.Value);
                }
            }
            // Returns from the last attribute to the element, then Skip moves the reader past the
            // whole element for the caller.
            reader.MoveToElement();
            reader.Skip();
        }

        public void WriteXml(XmlWriter writer)
        {
            // Zero fields are left out of the output, and ReadXml matches this by leaving absent
            // fields untouched.
            if (baseMinValue != 0)
                writer.WriteAttributeFast("baseMin", baseMinValue);

            if (baseValue != 0)
                writer.WriteAttributeFast("base", baseValue);

            if (baseMaxValue != 0)
                writer.WriteAttributeFast("baseMax", baseMaxValue);

            if (minValue != 0)
                writer.WriteAttributeFast("min", minValue);

            if (maxValue != 0)
                writer.WriteAttributeFast("max", maxValue);

            if (value != 0)
                writer.WriteAttributeFast("val", value);

            if (maxLimit != 0)
                writer.WriteAttributeFast("maxLimit", maxLimit);
        }

        public IntAttribute Copy()
        {
            // Shallow copy, so the clone shares the same changes dictionary as the original.
            IntAttribute attr = (IntAttribute)this.MemberwiseClone();
            return attr;
        }

        private void AddChange(string name, int oldVal, int newVal)
        {
            if (!changes.ContainsKey(name))
            {
                changes.Add(name, new IntAttributeChange(oldVal, newVal));
            }
            else
                changes[name] = new IntAttributeChange(oldVal, newVal);
        }

        public IntAttributeChange GetChange(string name)
        {
            // An unknown name yields a zero change (0, 0), whose GetDifference is 0.
            if (changes.ContainsKey(name))
            {
                return changes[name];
            }
            return new IntAttributeChange();
        }

        public void OnSerialize(SMAP map)
        {
            // These keys must match the ones OnDeserialize reads.
            map.Ints["baseMinValue"] = baseMinValue;
            map.Ints["minValue"] = minValue;
            map.Ints["baseMaxValue"] = baseMaxValue;
            map.Ints["maxValue"] = maxValue;
            map.Ints["maxLimit"] = maxLimit;
            map.Ints["baseValue"] = baseValue;
            map.Ints["value"] = value;
        }

        public void OnDeserialize(SMAP map)
        {
            baseMinValue = map.Ints["baseMinValue"];
            minValue = map.Ints["minValue"];
            baseMaxValue = map.Ints["baseMaxValue"];
            maxValue = map.Ints["maxValue"];
            maxLimit = map.Ints["maxLimit"];
            baseValue = map.Ints["baseValue"];
            value = map.Ints["value"];
        }

        //operators
        public static implicit operator int (IntAttribute att)
        {
            // Converting a null IntAttribute throws NullReferenceException.
            return att.GetValue();
        }

        public static IntAttribute operator +(IntAttribute att, int value)
        {
            // Mutates and returns the same instance, so b = a + 3 also changes a. The result is
            // clamped and logged as in SetValue.
            att.SetValue(att.value + value);
            return att;
        }

        public static IntAttribute operator -(IntAttribute att, int value)
        {
            att.SetValue(att.value - value);
            return att;
        }

        public static IntAttribute operator ++(IntAttribute att)
        {
            // Bypasses SetValue, so there is no clamping and no entry in changes.
            att.value++;
            return att;
        }

        public static IntAttribute operator --(IntAttribute att)
        {
            att.value--;
            return att;
        }
    }

    public struct IntAttributeChange
    {
        public int oldValue;
        public int newValue;

        public IntAttributeChange(int oldValue, int newValue)
        {
            this.oldValue = oldValue;
            this.newValue = newValue;
        }

        public int GetDifference()
        {
            // Positive when the value rose: (8, 10) gives 2.
            return newValue - oldValue;
        }
    }
}
