/*
 * Helper extensions shared by the serializers and the serializable types. Type names are encoded
 * so that generic arguments survive as text, and ConstructType and FindType turn that text back
 * into a Type. ToMap, GetObj and GetObjAs convert between IFSSerializable objects and SMAP entries
 * using those names, so a map's name decides which class is created when it is read.
 */
using FastSerialization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace FastSerialization
{
    public static class FS_Utility 
    {
        /// <summary>
        /// When true, type lookup uses Type.GetType, which returns null instead of throwing for an
        /// unknown name; when false, every loaded assembly is searched.
        /// </summary>
        public static bool UseOnlyCurrentAssembly = false;
        /// <summary>
        /// Generic arguments are appended as +(name), so the '+' in a nested type's CLR name is
        /// swapped for '&gt;' to keep it from looking like an argument. For example,
        /// FS_SerializationList&lt;FS_Pair&lt;int, string&gt;&gt; gives
        /// FastSerialization.FS_SerializationList+(FastSerialization.FS_Pair+(System.Int32)+(System.String)).
        /// </summary>
        public static string GetFastSerializationTypeName(this Type type)
        {
            string name = null;

            if (type.IsGenericType)
            {
                string typeName = type.GetGenericTypeDefinition().FullName;
                
                int position = typeName.IndexOf('`');
                if (position != 0) typeName = typeName.Remove(position, typeName.Length - position);
                name += typeName.Replace('+', '>');

                Type[] args = type.GetGenericArguments();

                foreach (Type arg in args)
                    name += "+(" + arg.GetFastSerializationTypeName() + ")";               
            }
            else
            {
                name += type.FullName;
                name = name.Replace('+', '>');
            }
            return name;
        }


        public static Type FindType(string name)
        {
            if (UseOnlyCurrentAssembly)
            {
                return Type.GetType(name);
            }

            // The first assembly that defines the name wins; if none does, an exception is thrown.
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();

            foreach (var assembly in assemblies)
            {
                Type type = assembly.GetType(name);

                if (type != null)
                    return type;
            }

            throw new Exception(string.Format("Coudn't find type {0}", name));
        }

        /// <summary>
        /// Splits at the first '+' into the definition name and its arguments. Each +( ... ) is
        /// read by counting parentheses so nested arguments stay whole; each argument is built
        /// recursively, and the definition found as name`N is then closed over them. For example,
        /// A+(B+(C))+(D) gives name A and arguments B+(C) and D, and resolves A`2.
        /// </summary>
        public static Type ConstructType(string str)
        {
            if (str.Contains("+"))
            {
                int pos = str.IndexOf('+');
                string name = str.Remove(pos);
                str = str.Remove(0, pos);

                List<Type> argTypes = new List<Type>();

                for (int i = 0; i < str.Length; )
                {
                    char c = str[i];
                    if (c == '+')
                    {
                        string arg = null;
                        int param = 0;
                        i++;
                        while (i < str.Length)
                        {
                            c = str[i];
                            if (c == '(')
                            {
                                if (param++ == 0)
                                {
                                    i++;
                                    continue;
                                }
                            }
                            if (c == ')')
                            {
                                if (--param == 0)
                                {
                                    i++;
                                    break;
                                }
                            }
                            arg += c.ToString();
                            i++;
                        }

                        Type type = ConstructType(arg);
                        argTypes.Add(type);
                    }
                }
                Type genericType = FindType(name.Replace('>', '+') + "`" + argTypes.Count.ToString());
                return genericType.MakeGenericType(argTypes.ToArray());
            }

            // '>' goes back to '+' so nested types match their CLR names.
            str = str.Replace('>', '+');
            return FindType(str);
        }

        public static SMAP ToMap(this IFSSerializable obj)
        {
            if (obj == null)
                return null;

            SMAP map = new SMAP();
            // The name is set before OnSerialize so implementations may overwrite it, as the list,
            // pair and dictionary types do.
            map.name = obj.GetType().GetFastSerializationTypeName();
            obj.OnSerialize(map);
            return map;
        }

        public static object GetObj(this SMAP i_map, string key)
        {
            if (i_map.Objects.dic.ContainsKey(key))
            {
                if (i_map.Objects[key] == null) return null;

                object obj;
                // A map without a name cannot be instantiated, so it yields null rather than an
                // object.
                if (i_map.Objects[key].name != null)
                    obj = Activator.CreateInstance(ConstructTypeOf(typeof(IFSSerializable), i_map.Objects[key].name));

                else
                    return null;

                if (obj != null)
                {
                    IFSSerializable ser_obj = obj as IFSSerializable;
                    if(ser_obj != null)
                    {
                        ser_obj.OnDeserialize(i_map.Objects.dic[key]);
                        obj = ser_obj;
                    }
                }
                return obj;
            }
            return null;
        }

        public static T GetObjAs<T>(this SMAP i_map, string key) where T : IFSSerializable
        {
            if (i_map.Objects.dic.ContainsKey(key))
            {
                if (i_map.Objects[key] == null) return default(T);

                T obj;
                // && binds tighter than ||. The stored name is used when it is non-empty and
                // differs from T's full name, and always when T is the interface itself, which
                // cannot be created directly.
                if (!String.IsNullOrEmpty(i_map.Objects[key].name) && i_map.Objects[key].name != typeof(T).FullName || typeof(T).Equals(typeof(IFSSerializable)))
                {
                    obj = (T)Activator.CreateInstance(ConstructTypeOf(typeof(T), i_map.Objects[key].name));
                }
                else
                {
                    obj = Activator.CreateInstance<T>();
                }

                obj.OnDeserialize(i_map.Objects.dic[key]);
                return obj;
            }
            return default(T);
        }

        /// <summary>
        /// Checks the rebuilt type against the expected base before any instance is created; a null
        /// type can only come from the Type.GetType lookup.
        /// </summary>
        private static Type ConstructTypeOf(Type expected, string name)
        {
            Type type = ConstructType(name);
            if (type == null || !expected.IsAssignableFrom(type))
                throw new Exception(string.Format("Type '{0}' is not assignable to {1}", name, expected.FullName));
            return type;
        }

        public static T GetEnum<T>(this SMAP i_map, string key)
        {
            return (T)Enum.Parse(typeof(T), i_map.Strings[key]);
        }

        public static FS_SerializationList<T> ToFS_SerializationList<T>(this IEnumerable<T> items)
        {
            if (items == null)
                return null;

            // An existing list is returned as is, not copied, so changes to the result affect the
            // source.
            if (items is FS_SerializationList<T>)
                return (FS_SerializationList<T>)items;

            return new FS_SerializationList<T>(items);
        }

        public static T[] FS_SerializationList_ToArray<T>(this FS_SerializationList<T> list)
        {
            if (list == null)
                return null;

            return list.ToArray();
        }
    }

}
