/*
 * Lets a dictionary be stored in a SMAP by copying its entries into a list of FS_Pair objects
 * saved under "map", and rebuilding it from that list when read.
 */
using System.Collections.Generic;

namespace FastSerialization
{
    public class FS_SerializationDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IFSSerializable
    {
        public FS_SerializationDictionary()
            :base()
        {

        }

        public FS_SerializationDictionary(IDictionary<TKey, TValue> dic)
            :base(dic)
        {
            
        }
       

        public void OnSerialize(FastSerialization.SMAP map)
        {
            map.name = this.GetType().GetFastSerializationTypeName();
            FS_SerializationList<FS_Pair<TKey, TValue>> list = new FS_SerializationList<FS_Pair<TKey, TValue>>();
            foreach (var pair in this)
            {
                list.Add(new FS_Pair<TKey, TValue>() { key = pair.Key, value = pair.Value });
            }

            map["map"] = list;
        }

        public void OnDeserialize(FastSerialization.SMAP map)
        {
            var listMap = FS_Utility.GetObjAs<FS_SerializationList<FS_Pair<TKey, TValue>>>(map, "map");
            foreach (var pair in listMap)
            {
                // Entries are added to whatever the dictionary already holds, and Add throws if
                // the stored list repeats a key or a key is already present.
                this.Add(pair.key, pair.value);
            }
        }
    }

    public static class SerializationDicUtil
    {
        /// <summary>
        /// Null in, null out; otherwise the entries are copied into a new instance.
        /// </summary>
        public static FS_SerializationDictionary<TKey, TValue> ToSDic<TKey, TValue>(this Dictionary<TKey, TValue> dic)
        {
            if (dic == null)
                return null;

            return new FS_SerializationDictionary<TKey, TValue>(dic);
        }
    }
}
