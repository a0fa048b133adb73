/*
 * A serializable handle to an entity, stored as an instance ID plus a data ID and resolved lazily
 * through EntityManager. Resolution prefers a registered instance; otherwise it instantiates from
 * the data ID and adopts the new instance's ID. Implicit conversions let handle fields be read and
 * assigned as if they were T. The helper extensions convert arrays and lists between entities and
 * handles element by element, and return null for null input.
 */
using System.Collections.Generic;
using FastSerialization;
using Refugees.Common.Abstract;
using Refugees.Entities;

namespace Refugees.Game.Entities
{
    /// <summary>
    /// As a struct, every copy carries its own IDs, so an ID adopted by GetValue stays only in the
    /// copy it ran on.
    /// </summary>
    public struct EntityPtr<T> : IFSSerializable
        where T : Entity, DataPrototype, new()
    {
        public string instanceID;
        public string dataID;

        public void OnSerialize(SMAP map)
        {
            map.Strings["instanceID"] = instanceID;
            map.Strings["dataID"] = dataID;
        }

        public void OnDeserialize(SMAP map)
        {
            instanceID = map.Strings["instanceID"];
            dataID = map.Strings["dataID"];
        }

        /// <summary>
        /// Example: with dataID "x" and an empty instanceID, the first call creates an instance and
        /// stores its ID. Later calls on the same variable find that instance instead of creating
        /// another.
        /// </summary>
        public T GetValue()
        {
            bool containsInstance = !string.IsNullOrEmpty(instanceID);
            bool containsData = !string.IsNullOrEmpty(dataID);

            if (!containsInstance && !containsData)
                return null;

            // Если запрошен объект только по экземпляру
            if (!containsData && RefugeesGame.IsInitialized())
                return EntityManager.GetInstance<T>(instanceID);

            T entity = EntityManager.GetOrInstantiate<T>(dataID, instanceID);

            // Storing the adopted ID is what keeps later calls pointing at the same instance.
            if (entity != null && entity.InstanceID != instanceID)
                instanceID = entity.InstanceID;

            return entity;
        }

        /// <summary>
        /// A boxed handle is equal when both IDs match. An entity is compared by reference with
        /// this handle's resolved value, which may create an instance as a side effect.
        /// </summary>
        public override bool Equals(object obj)
        {
            // The nullable as-cast gives null for anything that is not a boxed EntityPtr<T>.
            EntityPtr<T>? ptr = obj as EntityPtr<T>?;
            if (ptr != null)
                return instanceID == ptr.Value.instanceID && dataID == ptr.Value.dataID;

            if (obj is Entity)
                return (object)this.GetValue() == obj;

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// The left operand is ignored; x * ptr just returns ptr's resolved entity.
        /// </summary>
        public static T operator *(T left, EntityPtr<T> ptr)
        {
            left = ptr.GetValue();
            return left;
        }

        /// <summary>
        /// The handle arrives by value, so an ID adopted here is not written back to the caller's
        /// variable.
        /// </summary>
        public static implicit operator T(EntityPtr<T> ptr)
        {
            return ptr.GetValue();
        }

        /// <summary>
        /// Null becomes an empty handle, which resolves back to null.
        /// </summary>
        public static implicit operator EntityPtr<T>(T entity)
        {
            return entity == null ? new EntityPtr<T>() : new EntityPtr<T> { instanceID = entity.InstanceID, dataID = entity.dataID };
        }

        /// <summary>
        /// Testing a handle as a bool resolves it, so the test itself can instantiate an entity.
        /// </summary>
        public static implicit operator bool(EntityPtr<T> ptr)
        {
            return ptr.GetValue() != null;
        }
    }

    internal static class EntityPtrUtil
    {
        /// <summary>
        /// Null elements become empty handles.
        /// </summary>
        public static EntityPtr<T>[] ToPtrs<T>(this T[] array)
            where T : Entity, DataPrototype, new()
        {
            if (array == null)
                return null;

            EntityPtr<T>[] ptrs = new EntityPtr<T>[array.Length];
            for (int i = 0; i < ptrs.Length; i++)
                ptrs[i] = array[i];

            return ptrs;
        }

        /// <summary>
        /// Every handle is resolved, so converting can create instances.
        /// </summary>
        public static T[] ToArray<T>(this EntityPtr<T>[] ptrs)
            where T : Entity, DataPrototype, new()
        {
            if (ptrs == null)
                return null;

            T[] array = new T[ptrs.Length];
            for (int i = 0; i < ptrs.Length; i++)
                array[i] = ptrs[i];

            return array;
        }

        public static List<EntityPtr<T>> ToPtrsList<T>(this List<T> list)
            where T : Entity, DataPrototype, new()
        {
            if (list == null)
                return null;

            List<EntityPtr<T>> Ts = new List<EntityPtr<T>>();
            foreach (T item in list)
            {
                Ts.Add(item);
            }

            return Ts;
        }

        public static List<T> PtrsToList<T>(this List<EntityPtr<T>> ptrs)
            where T : Entity, DataPrototype, new()
        {
            if (ptrs == null)
                return null;

            List<T> Ts = new List<T>();
            foreach (EntityPtr<T> item in ptrs)
            {
                Ts.Add(item);
            }

            return Ts;
        }
    }
}
