// Stand-in for the Unity engine API: coroutines (yield null, WaitForSeconds, WaitForEndOfFrame, Coroutine, nested IEnumerator).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>A running routine: a stack of IEnumerators (a yielded IEnumerator runs nested).</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        // what it waits for
        internal int m_WaitFrame = -1;         // yield null: resumes after Update of a later frame
        internal float m_WaitUntil = -1;       // WaitForSeconds: resumes when Time.time reaches it
        internal bool m_WaitEndOfFrame;
        internal Coroutine m_WaitFor;
        internal Coroutine() { }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> s_All = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = owner, m_Routine = routine };
            c.m_Stack.Push(routine);
            s_All.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in s_All) if (c.m_Owner == (object)owner && c.m_Routine == routine) c.m_Done = true;
        }

        internal static void Stop(Coroutine c) { if (c != null) c.m_Done = true; }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_All) if (c.m_Owner == (object)owner) c.m_Done = true;
        }

        /// <summary>Advances the routine until it waits for something; the wait is recorded on it.</summary>
        static void Step(Coroutine c)
        {
            c.m_WaitFrame = -1; c.m_WaitUntil = -1; c.m_WaitEndOfFrame = false; c.m_WaitFor = null;
            while (!c.m_Done && c.m_Stack.Count > 0)
            {
                IEnumerator top = c.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.m_Done = true; break; }
                if (!more) { c.m_Stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { c.m_Stack.Push(nested); continue; }
                if (y is WaitForSeconds w) c.m_WaitUntil = Time.time + w.m_Seconds;
                else if (y is WaitForEndOfFrame) c.m_WaitEndOfFrame = true;
                else if (y is Coroutine other && !other.m_Done) c.m_WaitFor = other;
                else if (y is Coroutine) continue;
                else c.m_WaitFrame = Time.frameCount;
                return;
            }
            c.m_Done = true;
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            if (c.m_Done || !Object.IsAlive(c.m_Owner)) return false;
            if (endOfFrame) return c.m_WaitEndOfFrame;
            if (c.m_WaitFor != null) return c.m_WaitFor.m_Done;
            if (c.m_WaitUntil >= 0) return Time.time >= c.m_WaitUntil;
            return c.m_WaitFrame >= 0 && c.m_WaitFrame < Time.frameCount;
        }

        /// <summary>Resumes the routines whose wait is over: after Update, or at the end of the frame.</summary>
        internal static void Resume(bool endOfFrame)
        {
            foreach (Coroutine c in s_All.ToArray())
                if (Ready(c, endOfFrame)) Step(c);
            // a routine waiting for one that ended in this pass goes on in the same frame
            for (bool again = !endOfFrame; again;)
            {
                again = false;
                foreach (Coroutine c in s_All.ToArray())
                    if (c.m_WaitFor != null && Ready(c, false)) { Step(c); again = true; }
            }
            s_All.RemoveAll(c => c.m_Done = c.m_Done || !Object.IsAlive(c.m_Owner));
        }
    }
}
