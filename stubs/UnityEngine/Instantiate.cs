// Stand-in for the Unity engine API: Object.Instantiate as a deep copy whose references into the copied hierarchy point into the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Assembly s_Engine = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        internal static object Create(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        /// <summary>
        /// Fields a copy carries: for the game's types those Unity serializes (public or [SerializeField], not
        /// [NonSerialized] or readonly, of a serializable type); for the engine's own types every field but the
        /// object bookkeeping.
        /// </summary>
        internal static FieldInfo[] Fields(Type type)
        {
            if (s_Fields.TryGetValue(type, out FieldInfo[] r)) return r;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour)
                 && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsEngineType(t))
                    {
                        if (f.Name != "m_Parent" && f.Name != "m_Children") list.Add(f);
                    }
                    else if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && IsSerializable(f.FieldType))
                        list.Add(f);
                }
            return s_Fields[type] = list.ToArray();
        }

        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            // A list of lists or of arrays counts as serializable here, so it is copied into the
            // clone; Unity does not serialize such nested containers.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            if (t.IsValueType && IsEngineType(t)) return true;
            return !t.IsAbstract && !t.IsInterface && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");
        }

        /// <summary>The stand-in's own types (their state may sit in any field).</summary>
        static bool IsEngineType(Type t) { return t.Assembly == s_Engine && (t.Namespace ?? "").StartsWith("UnityEngine"); }

        static bool IsUnityEvent(Type t)
        {
            for (; t != null; t = t.BaseType) if (t.Name == "UnityEventBase") return true;
            return false;
        }

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Action<Transform> place)
        {
            if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject src = original as GameObject ?? (original as Component)?.m_GameObject;
            if (src == null)
            {
                var copy = (Object)Create(original.GetType());
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject root = CloneAll(new[] { src }, map)[0];
            root.name = src.name + "(Clone)";
            if (parent != null) root.m_Transform.SetParent(parent, worldPositionStays);
            place?.Invoke(root.m_Transform);
            Activate(root, src);
            return (Object)map[original];
        }

        /// <summary>A scene's view: its top objects copied together (references between them hold), names kept.</summary>
        internal static void InstantiateScene(List<Object> tops)
        {
            var srcs = tops.OfType<GameObject>().ToArray();
            GameObject[] roots = CloneAll(srcs, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
            for (int i = 0; i < roots.Length; i++) Activate(roots[i], srcs[i]);
        }

        static GameObject[] CloneAll(GameObject[] srcs, Dictionary<object, object> map)
        {
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject[] roots = srcs.Select(s => CloneTree(s, map, pairs, true)).ToArray();
            foreach (var p in pairs) CopyFields(p.Key, p.Value, map, 0);
            return roots;
        }

        static void Activate(GameObject root, GameObject src)
        {
            root.m_ActiveSelf = src.m_ActiveSelf;
            if (root.activeInHierarchy) Engine.ActivationChanged(root, true);
        }

        /// <summary>The copied objects and components, unwired; the root stays inactive until the fields are in.</summary>
        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs, bool isRoot)
        {
            var dst = new GameObject(src.name) { layer = src.layer, isStatic = src.isStatic };
            dst.m_ActiveSelf = !isRoot && src.m_ActiveSelf;
            map[src] = dst;
            foreach (Component c in src.m_Components)
            {
                if (!Object.IsAlive(c)) continue;
                Component d;
                if (c is Transform)
                {
                    if (c.GetType() != typeof(Transform)) dst.m_Transform.ReplaceWith((Transform)Create(c.GetType()));
                    d = dst.m_Transform;
                }
                else
                {
                    d = (Component)Create(c.GetType());
                    d.m_GameObject = dst;
                    dst.m_Components.Add(d);
                    if (d is MonoBehaviour mb && !dst.m_IsTemplate) Engine.Behaviours.Add(mb);
                }
                if (c is Behaviour b) ((Behaviour)d).m_Enabled = b.m_Enabled;
                map[c] = d;
                pairs.Add(new KeyValuePair<Component, Component>(c, d));
            }
            foreach (Transform child in src.m_Transform.m_Children)
            {
                if (!Object.IsAlive(child)) continue;
                GameObject dc = CloneTree(child.m_GameObject, map, pairs, false);
                dc.m_Transform.m_Parent = dst.m_Transform;
                dst.m_Transform.m_Children.Add(dc.m_Transform);
            }
            return dst;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo f in Fields(src.GetType()))
                f.SetValue(dst, CloneValue(f.GetValue(src), map, depth, IsEngineType(f.DeclaringType)));
        }

        /// <summary>References into the copy are remapped, serializable values are copied, the rest is shared.</summary>
        static object CloneValue(object v, Dictionary<object, object> map, int depth, bool engineOwned)
        {
            if (v == null || v is string || v is ValueType && IsEngineType(v.GetType()) || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            Type t = v.GetType();
            // Any UnityEvent-derived value becomes a new empty event of the same type, so the
            // clone has no listeners; Unity's Instantiate copies the listeners set in the
            // Inspector (persistent calls) along with the rest of the serialized data.
            if (IsUnityEvent(t)) return Create(t);
            if (depth > 10) return null;
            if (v is Array a)
            {
                Array r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(CloneValue(a.GetValue(i), map, depth + 1, engineOwned), i);
                return r;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var r = (IList)Create(t);
                foreach (object e in (IList)v) r.Add(CloneValue(e, map, depth + 1, engineOwned));
                return r;
            }
            if (!t.IsDefined(typeof(SerializableAttribute), false) || typeof(Delegate).IsAssignableFrom(t)) return engineOwned ? v : null;
            object copy = Create(t);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
    }
}
