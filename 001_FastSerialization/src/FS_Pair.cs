/*
 * Holds one key and one value, and stores each in the SMAP collection matching its type under the
 * fixed names "key" and "value". Ints, floats, strings and bools go to their typed collections,
 * and enums are stored as their name text and parsed back. Any other type is written as a nested
 * object map, so such a type must implement IFSSerializable. FS_SerializationDictionary relies on
 * this class to turn each entry into a list element.
 */
using System;

namespace FastSerialization
{
    public class FS_Pair<TKey, TValue> : IFSSerializable
    {
        /// <summary>
        /// Key for the pair.
        /// </summary>
        public TKey key;

        /// <summary>
        /// Value for the pair.
        /// </summary>
        public TValue value;

        public void OnDeserialize(SMAP map)
        {
            {
                // The typed collections return the type's default when the entry is absent, so a
                // missing int key reads as 0 and a missing string key as null. In the object case
                // the key is left untouched unless an entry exists.
                Type type = typeof(TKey);
                if (type.Equals(typeof(int)))
                {
                    key = (TKey)(object)map.Ints["key"];
                }
                else if (type.Equals(typeof(float)))
                {
                    key = (TKey)(object)map.Floats["key"];
                }
                else if (type.Equals(typeof(string)))
                {
                    key = (TKey)(object)map.Strings["key"];
                }
                else if (type.Equals(typeof(bool)))
                {
                    key = (TKey)(object)map.Bools["key"];
                }
                else if (type.IsEnum)
                {
                    // The name is read from Strings; if it is missing, Enum.Parse receives null
                    // and throws.
                    key = FS_Utility.GetEnum<TKey>(map, "key");
                }
                else if (map.Objects.ContainsKey("key"))
                {
                    // map[...] builds the object from its stored type name through GetObjAs, and
                    // the cast throws if that type is not TKey.
                    key = (TKey)(object)map["key"];
                }
            }

            {
                // Same dispatch as for the key; each branch returns, so only one collection is
                // read.
                Type type = typeof(TValue);
                if (type.Equals(typeof(int)))
                {
                    value = (TValue)(object)map.Ints["value"];
                    return;
                }
                if (type.Equals(typeof(float)))
                {
                    value = (TValue)(object)map.Floats["value"];
                    return;
                }
                if (type.Equals(typeof(string)))
                {
                    value = (TValue)(object)map.Strings["value"];
                    return;
                }
                if (type.Equals(typeof(bool)))
                {
                    value = (TValue)(object)map.Bools["value"];
                    return;
                }
                if (type.IsEnum)
                {
                    value = FS_Utility.GetEnum<TValue>(map, "value");
                    return;
                }
                if (map.Objects.ContainsKey("value"))
                {
                    value = (TValue)(object)map["value"];
                }
            }
        }

        public void OnSerialize(SMAP map)
        {
            // The name is the encoded generic type name. For example, FS_Pair<int, string> becomes
            // FastSerialization.FS_Pair+(System.Int32)+(System.String), which lets the reader
            // rebuild the exact closed type.
            map.name = this.GetType().GetFastSerializationTypeName();

            {
                Type type = typeof(TKey);
                if (type.Equals(typeof(int)))
                {
                    map.Ints["key"] = (int)(object)key;
                }
                else if (type.Equals(typeof(float)))
                {
                    map.Floats["key"] = (float)(object)key;
                }
                else if (type.Equals(typeof(string)))
                {
                    map.Strings["key"] = (string)(object)key;
                }
                else if (type.Equals(typeof(bool)))
                {
                    map.Bools["key"] = (bool)(object)key;
                }
                else if (type.IsEnum)
                {
                    map.Strings["key"] = key.ToString();
                }
                else
                {
                    // The cast throws InvalidCastException when TKey is neither a listed type nor
                    // IFSSerializable. A null key is stored as a null object entry.
                    map["key"] = (IFSSerializable)(object)key;
                }
            }

            
            {
                Type type = typeof(TValue);
                if (type.Equals(typeof(int)))
                {
                    map.Ints["value"] = (int)(object)value;
                    return;
                }
                if (type.Equals(typeof(float)))
                {
                    map.Floats["value"] = (float)(object)value;
                    return;
                }
                if (type.Equals(typeof(string)))
                {
                    map.Strings["value"] = (string)(object)value;
                    return;
                }
                if (type.Equals(typeof(bool)))
                {
                    map.Bools["value"] = (bool)(object)value;
                    return;
                }
                if (type.IsEnum)
                {
                    map.Strings["value"] = value.ToString();
                    return;
                }

                map["value"] = (IFSSerializable)(object)value;
            }
        }
    }
}
