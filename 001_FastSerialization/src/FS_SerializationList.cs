/*
 * A List<T> that stores its elements in a SMAP under the keys item_0, item_1 and so on, in list
 * order. Elements implementing IFSSerializable become nested maps in Objects, and int, float,
 * string and bool elements go to the matching typed collection. Elements of any other type are not
 * written. Reading walks the same keys from item_0 upward and appends each element found.
 */
using System;
using System.Collections.Generic;
using FastSerialization;
using System.Collections;

namespace FastSerialization
{
    /// <summary>
    /// Easy to use wrapper for lists. This is a generic wrapper that
    /// makes serializing lists easy.
    /// </summary>
    /// <typeparam name="T">Any serializable type.</typeparam>
    [Serializable]
    public class FS_SerializationList<T> : List<T>, IFSSerializable
    {
        public FS_SerializationList()
            :
            base()
        {
            
        }

        public FS_SerializationList(IEnumerable<T> collection)
            :
            base(collection)
        {
            
        }

        /// <summary>
        /// Elements are appended, so deserializing into a non-empty list keeps its existing items
        /// in front.
        /// </summary>
        public void OnDeserialize(SMAP map)
        {
            /// are items of type IFSSerializable
            if (typeof(IFSSerializable).IsAssignableFrom(typeof(T)))
            {
                int i = 0;
                string key = string.Format("item_{0}", i);
                // Reading stops at the first missing index, so stored items must be numbered
                // without gaps; a map with no item_0 yields no elements.
                while (map.Objects.dic.ContainsKey(key))
                {
                    T item;
                    SMAP itemMap = map.Objects[key];
                    if (itemMap != null)
                    {
                        // A stored name other than T's full name, such as the encoded name of a
                        // derived or generic type, is rebuilt through ConstructType and must be
                        // assignable to T. An empty name, or exactly T's name, creates T directly.
                        if (!string.IsNullOrEmpty(itemMap.name) && itemMap.name != typeof(T).FullName)
                        {
                            string type = itemMap.name;
                            Type t = FS_Utility.ConstructType(type);

                            if(t == null)
                                throw new Exception(string.Format("Type '{0}' does not exist!", type));

                            if (!typeof(T).IsAssignableFrom(t))
                                throw new Exception(string.Format("Type '{0}' is not assignable to {1}", type, typeof(T).FullName));

                            item = (T)Activator.CreateInstance(t);               
                        }
                        else
                        {
                            item = Activator.CreateInstance<T>();
                        }

                        if (typeof(T).IsClass)
                        {
                            ((IFSSerializable)item).OnDeserialize(itemMap);
                        }
                        else //If the struct implement IFSSerializable we need to box it:http://stackoverflow.com/questions/2570784/unboxing-issue-and-net-generics
                        {
                            IFSSerializable boxedItem = (IFSSerializable)item;
                            boxedItem.OnDeserialize(itemMap);
                            // The unbox copies the deserialized box back into item; without this
                            // assignment a struct element would keep its default field values.
                            item = (T)boxedItem;
                        }
                    }
                    else
                    {
                        // A null object entry, written for a null element, comes back as
                        // default(T), so null elements keep their place.
                        item = default(T);
                    }

                    Add(item);
                    i++;
                    key = string.Format("item_{0}", i);
                }

            }

            /// Type is int
            else if (typeof(T).Equals(typeof(int)))
            {
                int i = 0;
                string key = string.Format("item_{0}", i);
                while (map.Ints.dic.ContainsKey(key))
                {
                    // The branch has already proven T is int, so the cast through object cannot
                    // fail.
                    Add((T)(object)map.Ints[key]);
                    i++;
                    key = string.Format("item_{0}", i);
                }
            }

            else if (typeof(T).Equals(typeof(float)))
            {
                int i = 0;
                string key = string.Format("item_{0}", i);
                while (map.Floats.dic.ContainsKey(key))
                {
                    Add((T)(object)map.Floats[key]);
                    i++;
                    key = string.Format("item_{0}", i);
                }
            }

            else if (typeof(T).Equals(typeof(string)))
            {
                int i = 0;
                string key = string.Format("item_{0}", i);
                while (map.Strings.dic.ContainsKey(key))
                {
                    Add((T)(object)map.Strings[key]);
                    i++;
                    key = string.Format("item_{0}", i);
                }
            }

            else if (typeof(T).Equals(typeof(bool)))
            {
                int i = 0;
                string key = string.Format("item_{0}", i);
                while (map.Bools.dic.ContainsKey(key))
                {
                    Add((T)(object)map.Bools[key]);
                    i++;
                    key = string.Format("item_{0}", i);
                }
            }
        }

        public void OnSerialize(SMAP map)
        {
            map.name = this.GetType().GetFastSerializationTypeName();

            /// are items of type IFSSerializable
            if (typeof(IFSSerializable).IsAssignableFrom(typeof(T)))
            {
                for (int i = 0; i < this.Count; i++)
                {
                    string key = string.Format("item_{0}", i);
                    // ToMap names the nested map after the element's runtime type, unless its
                    // OnSerialize sets another name, so a derived element is rebuilt as that type
                    // on read.
                    map.Objects[key] = (this[i] as IFSSerializable).ToMap();
                }
            }

            /// Type is int
            else if (typeof(T).Equals(typeof(int)))
            {
                for (int i = 0; i < this.Count; i++)
                {
                    string key = string.Format("item_{0}", i);
                    map.Ints[key] = Convert.ToInt32(this[i]);
                }
            }

            else if (typeof(T).Equals(typeof(float)))
            {
                for (int i = 0; i < this.Count; i++)
                {
                    string key = string.Format("item_{0}", i);
                    // T is float here, so the round trip through double gives the same value back.
                    map.Floats[key] = (float)Convert.ToDouble(this[i]);
                }
            }

            else if (typeof(T).Equals(typeof(string)))
            {
                for (int i = 0; i < this.Count; i++)
                {
                    string key = string.Format("item_{0}", i);
                    map.Strings[key] = Convert.ToString(this[i]);
                }
            }

            else if (typeof(T).Equals(typeof(bool)))
            {
                for (int i = 0; i < this.Count; i++)
                {
                    string key = string.Format("item_{0}", i);
                    map.Bools[key] = Convert.ToBoolean(this[i]);
                }
            }
        }

        /// <summary>
        /// Returns a plain List&lt;T&gt; copy that no longer carries the serialization hooks.
        /// </summary>
        public List<T> ToList()
        {
            return new List<T>(this);
        }

        /// <summary>
        /// Both conversions keep null as null and copy the elements, so the array and the list do
        /// not share storage.
        /// </summary>
        public static implicit operator T[](FS_SerializationList<T> list)
        {
            if (list == null)
                return null;

            return list.ToArray();
        }

        public static implicit operator FS_SerializationList<T>(T[] array)
        {
            if (array == null)
                return null;

            return new FS_SerializationList<T>(array);
        }
    }
}
