// Stand-in for the Unity engine API: the engine's bookkeeping (live objects, MonoBehaviour messages by reflection, destruction).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        /// <summary>Live (scene) GameObjects and MonoBehaviours in creation order; destroyed ones are dropped at the end of a frame.</summary>
        internal static readonly List<GameObject> LiveObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        /// <summary>While above zero, new GameObjects are assets (templates), not scene objects.</summary>
        internal static int LoadingAssets;

        static readonly List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>The engine's message: a parameterless method of that name, of any visibility, the most derived one.</summary>
        static MethodInfo FindMessage(Type type, string message)
        {
            if (s_Messages.TryGetValue((type, message), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return s_Messages[(type, message)] = m;
        }

        internal static bool HasMessage(MonoBehaviour mb, string message) { return FindMessage(mb.GetType(), message) != null; }

        /// <summary>Calls the message; an exception is logged and the engine goes on. An IEnumerator Start runs as a coroutine.</summary>
        internal static void Send(MonoBehaviour mb, string message)
        {
            MethodInfo m = FindMessage(mb.GetType(), message);
            if (m == null) return;
            try
            {
                object r = m.Invoke(mb, null);
                if (r is IEnumerator routine) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        internal static void AwakeAndEnable(MonoBehaviour mb)
        {
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Send(mb, "Awake");
            }
            if (mb.m_Enabled && !mb.m_OnEnableCalled && Object.IsAlive(mb) && mb.m_GameObject.activeInHierarchy)
            {
                mb.m_OnEnableCalled = true;
                Send(mb, "OnEnable");
            }
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb.m_OnEnableCalled) return;
            mb.m_OnEnableCalled = false;
            Send(mb, "OnDisable");
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.m_GameObject.m_IsTemplate || !mb.m_GameObject.activeInHierarchy || !Object.IsAlive(mb)) return;
            if (mb.m_Enabled) AwakeAndEnable(mb);
            else Disable(mb);
        }

        /// <summary>The object became active (Awake/OnEnable down the tree) or inactive (OnDisable, coroutines stop).</summary>
        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            if (go.m_IsTemplate) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || !Object.IsAlive(mb)) continue;
                if (nowActive) { if (go.activeInHierarchy) AwakeAndEnable(mb); }
                else { Disable(mb); Coroutines.StopAll(mb); }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf) ActivationChanged(child.m_GameObject, nowActive);
        }

        internal static void Destroy(Object obj, float t)
        {
            if (!Object.IsAlive(obj)) return;
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
            if (obj is GameObject go && go.m_IsTemplate || obj is Component c && c.m_GameObject.m_IsTemplate) { Debug.LogError("Destroying assets is not permitted to avoid data loss."); return; }
            s_PendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        /// <summary>Destroys what is due (end of frame, or when its delay has passed).</summary>
        internal static void ProcessDestroys()
        {
            var due = s_PendingDestroy.FindAll(p => p.Value <= Time.time);
            s_PendingDestroy.RemoveAll(p => p.Value <= Time.time);
            foreach (var p in due) DestroyNow(p.Key);
            LiveObjects.RemoveAll(o => o.m_Destroyed);
            Behaviours.RemoveAll(b => b.m_Destroyed);
        }

        /// <summary>OnDisable (if enabled) and OnDestroy (if it was ever awake), then the object counts as null.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (!Object.IsAlive(obj)) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) ActivationChanged(go, false);
                DestroyTree(go);
                Transform parent = go.m_Transform.m_Parent;
                if (parent != null) parent.m_Children.Remove(go.m_Transform);
                go.m_Transform.m_Parent = null;
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb) { Disable(mb); Coroutines.StopAll(mb); if (mb.m_Awoken) Send(mb, "OnDestroy"); }
                c.m_GameObject.m_Components.Remove(c);
                c.m_Destroyed = true;
            }
            else obj.m_Destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed) { Coroutines.StopAll(mb); Send(mb, "OnDestroy"); }
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) DestroyTree(child.m_GameObject);
            foreach (Component c in go.m_Components) c.m_Destroyed = true;
            go.m_Destroyed = true;
        }

        /// <summary>Name or path ("a/b", "/root/b") of the object.</summary>
        internal static bool MatchesPath(GameObject go, string path)
        {
            bool rooted = path.StartsWith("/");
            string[] parts = path.Trim('/').Split('/');
            Transform t = go.m_Transform;
            for (int i = parts.Length - 1; i >= 0; i--, t = t.m_Parent)
                if (t == null || t.m_GameObject.name != parts[i]) return false;
            return !rooted || t == null;
        }
    }
}
