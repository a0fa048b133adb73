using System;
using System.Collections.Generic;

namespace FastSerialization
{
    /// <summary>
    /// Value collection type.
    /// Keys are identified by strings and value can be retrived
    /// using the operator [].
    /// </summary>
    /// <typeparam name="T">Type of the product.</typeparam>
    [Serializable]
    public class VMAP<T>
    {
        /// <summary>
        /// Accessor to the internal dictionary.
        /// </summary>
        /// <param name="key">Key for value.</param>
        /// <returns></returns>
        public T this[string key]
        {
            get { return GetValue(key); }
            set { SetValue(key, value); }
        }

        /// <summary>
        /// Set value in the dictionary.
        /// </summary>
        /// <param name="key">Key to set value with.</param>
        /// <param name="value">New value.</param>
        public void SetValue(string key, T value)
        {
            if (!dic.ContainsKey(key))
                dic.Add(key, value);
            else
                dic[key] = value;
        }

        /// <summary>
        /// Retrive value in the dictionary by key.
        /// </summary>
        /// <param name="key">Key to look for.</param>
        /// <returns></returns>
        public T GetValue(string key)
        {
            if (dic.ContainsKey(key))
                return dic[key];

            return default(T);
        }

        /// <summary>
        /// Check if a value is associated with the key.
        /// </summary>
        /// <param name="key">Key to match.</param>
        /// <returns>True if a value is associated with the key.</returns>
        public bool ContainsKey(string key)
        {
            return dic.ContainsKey(key);
        }

        /// <summary>
        /// Get the internal value dictionary.
        /// </summary>
        /// <returns>Key-Value dictionary.</returns>
        public Dictionary<string, T> GetRaw()
        {
            return dic;
        }

        /// <summary>
        /// Internal so the serializers can enumerate and test keys without the default-on-missing
        /// behaviour of the indexer.
        /// </summary>
        internal Dictionary<string, T> dic = new Dictionary<string, T>();
    }

    /// <summary>
    /// Structured Map class holding values and objects.
    /// This class is the main representation of data.
    /// </summary>
    [Serializable]
    public class SMAP
    {
        /// <summary>
        /// Int type value collection.
        /// </summary>
        public VMAP<int> Ints = new VMAP<int>();

        /// <summary>
        /// Float type value collection.
        /// </summary>
        public VMAP<float> Floats = new VMAP<float>();

        /// <summary>
        /// String type value collection.
        /// </summary>
        public VMAP<string> Strings = new VMAP<string>();

        /// <summary>
        /// Bool type value collection.
        /// </summary>
        public VMAP<bool> Bools = new VMAP<bool>();

        /// <summary>
        /// SMAP type value collection. Allows
        /// for references.
        /// </summary>
        public VMAP<SMAP> Objects = new VMAP<SMAP>();

        /// <summary>
        /// Optional name.
        /// </summary>
        public string name;

        /// <summary>
        /// Reading builds the object from the stored type name. Writing converts the object to a
        /// child map at once, so later changes to the object are not reflected.
        /// </summary>
        public IFSSerializable this[string obj]
        {
            get
            {
                return FS_Utility.GetObjAs<IFSSerializable>(this, obj);
            }
            set
            {
               Objects[obj] = FS_Utility.ToMap(value);
            }
        }

        /// <summary>
        /// Get Int value collection.
        /// </summary>
        /// <param name="map">Map to pull value from.</param>
        public static implicit operator VMAP<int>(SMAP map)
        {
            return map.Ints;
        }

        /// <summary>
        /// Get Float value collection.
        /// </summary>
        /// <param name="map">Map to pull value from.</param>
        public static implicit operator VMAP<float>(SMAP map)
        {
            return map.Floats;
        }

        /// <summary>
        /// Get string value collection.
        /// </summary>
        /// <param name="map">Map to pull value from.</param>
        public static implicit operator VMAP<string>(SMAP map)
        {
            return map.Strings;
        }

        /// <summary>
        /// Get bool value collection.
        /// </summary>
        /// <param name="map">Map to pull value from.</param>
        public static implicit operator VMAP<bool>(SMAP map)
        {
            return map.Bools;
        }

        /// <summary>
        /// Get SMAP value collection.
        /// </summary>
        /// <param name="map">Map to pull value from.</param>
        public static implicit operator VMAP<SMAP>(SMAP map)
        {
            return map.Objects;
        }
    }
}
