/*
 * Reads and writes a whole SMAP with the .NET BinaryFormatter. Write serializes the held map as
 * one object graph. Read deserializes through a binder that admits only the types a map is built
 * from, then copies the result's fields into the map given to the constructor, so callers keep
 * using the same instance. Close does nothing, leaving the stream to its owner.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace FastSerialization.Binary
{
    public class FS_BinarySerializer : FS_Serializer
    {
        public FS_BinarySerializer(SMAP map, Stream stream)
            :
            base(map, stream)
        {
            
        }

        public override void Read()
        {
            var formatter = new BinaryFormatter();
            // The binder is consulted for every type named in the stream, and a type outside the
            // allowed set makes Deserialize throw SerializationException.
            formatter.Binder = new MapTypesBinder();
            var map = formatter.Deserialize(m_stream) as SMAP;

            // If the stream holds some other object, the as-cast gives null and the map is left
            // unchanged. The assigned collections are the deserialized instances themselves, not
            // copies.
            if (map != null)
            {
                m_map.name = map.name;
                m_map.Ints = map.Ints;
                m_map.Floats = map.Floats;
                m_map.Bools = map.Bools;
                m_map.Strings = map.Strings;
                m_map.Objects = map.Objects;
            }
        }

        public override void Write()
        {
            var formatter = new BinaryFormatter();
            formatter.Serialize(m_stream, m_map);
        }

        public override void Close()
        {
            //Do nothing
        }

        /// <summary>
        /// Only lets the types that make up a SMAP be read from the stream.
        /// </summary>
        private sealed class MapTypesBinder : SerializationBinder
        {
            /// <summary>
            /// The type the default string comparer is written as when Dictionary serializes it
            /// alongside its entries; on .NET 10 the comparer's own type is a different one.
            /// </summary>
            private static readonly Type comparerType = Type.GetType("System.Collections.Generic.GenericEqualityComparer`1[[System.String]]");

            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));

                if (type == null || !IsAllowed(type))
                    throw new SerializationException(string.Format("Type '{0}' is not allowed.", typeName));

                return type;
            }

            /// <summary>
            /// The check recurses through arrays and generic arguments. For example,
            /// VMAP&lt;int&gt;[] goes to its element VMAP&lt;int&gt;, whose definition VMAP&lt;&gt;
            /// is allowed and whose argument int is primitive, so it passes. List&lt;int&gt; fails
            /// because List&lt;&gt; is not one of the three accepted definitions.
            /// </summary>
            private static bool IsAllowed(Type type)
            {
                if (type.IsArray)
                    return IsAllowed(type.GetElementType());

                if (type.IsPrimitive || type == typeof(string) || type == typeof(SMAP) || type == comparerType)
                    return true;

                if (!type.IsGenericType)
                    return false;

                Type definition = type.GetGenericTypeDefinition();
                if (definition != typeof(VMAP<>) && definition != typeof(Dictionary<,>) && definition != typeof(KeyValuePair<,>))
                    return false;

                foreach (Type arg in type.GetGenericArguments())
                {
                    if (!IsAllowed(arg))
                        return false;
                }

                return true;
            }
        }
    }
}
