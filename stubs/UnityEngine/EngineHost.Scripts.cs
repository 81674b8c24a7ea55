// Part of the Unity engine stand-in: Unity is the game's host and is not rebuilt here.
// Invoke timers and coroutines of scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        const double TimeEpsilon = 1e-5;

        sealed class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public double Time;
            public float Repeat;
            public bool Cancelled;
        }

        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static bool s_InEndOfFrame;

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
        {
            if (!owner) return;
            s_Invokes.Add(new InvokeEntry { Owner = owner, Method = method, Time = Time.s_Time + Math.Max(0f, delay), Repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            foreach (InvokeEntry e in s_Invokes)
                if (e.Owner == (object)owner && (method == null || e.Method == method)) e.Cancelled = true;
            s_Invokes.RemoveAll(e => e.Cancelled);
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            foreach (InvokeEntry e in s_Invokes)
                if (!e.Cancelled && e.Owner == (object)owner && (method == null || e.Method == method)) return true;
            return false;
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (e.Cancelled) continue;
                if (e.Owner.m_Destroyed) { e.Cancelled = true; continue; }
                if (Time.s_Time + TimeEpsilon < e.Time) continue;
                if (e.Repeat >= 0) e.Time += Math.Max(e.Repeat, 1e-6f);
                else e.Cancelled = true;
                MethodInfo m = null;
                foreach (MethodInfo c in MethodsNamed(e.Owner.GetType(), e.Method))
                    if (c.GetParameters().Length == 0) { m = c; break; }
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called.");
                    continue;
                }
                Invoke(e.Owner, m, null);
            }
            s_Invokes.RemoveAll(e => e.Cancelled);
        }

        // ---- Coroutines ----

        internal static IEnumerator CallRoutineByName(MonoBehaviour owner, string methodName, object value)
        {
            foreach (MethodInfo m in MethodsNamed(owner.GetType(), methodName))
            {
                if (!typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) continue;
                if (m.GetParameters().Length == 1 || value == null)
                    return Invoke(owner, m, value) as IEnumerator;
            }
            Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
            return null;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null."); return null; }
            if (!owner || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + ((object)owner == null ? "null" : owner.name) + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = methodName };
            c.m_Stack.Push(routine);
            s_Coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in s_Coroutines)
                if (c.m_Owner == (object)owner && (match == null || match(c))) c.m_Done = true;
        }

        /// <summary>Runs the coroutine up to its next yield; nested enumerators run inside it.</summary>
        static void Advance(Coroutine c)
        {
            while (!c.m_Done)
            {
                if (c.m_Stack.Count == 0)
                {
                    // Finished: coroutines waiting on this one go on at once, as in Unity.
                    c.m_Done = true;
                    foreach (Coroutine waiter in s_Coroutines.ToArray())
                        if (!waiter.m_Done && waiter.m_Wait == c && Time.s_FrameCount >= waiter.m_ResumeFrame) Advance(waiter);
                    return;
                }
                IEnumerator top = c.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.m_Done = true; return; }
                if (c.m_Done) return;
                if (!moved) { c.m_Stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { c.m_Stack.Push(nested); continue; }
                c.m_Wait = y;
                c.m_EndOfFrame = false;
                c.m_ResumeFrame = Time.s_FrameCount + 1;
                if (y is WaitForSeconds ws) c.m_ResumeTime = (float)(Time.s_Time + ws.m_Seconds);
                else if (y is WaitForEndOfFrame)
                {
                    c.m_EndOfFrame = true;
                    c.m_ResumeFrame = s_InEndOfFrame || !s_InFrame ? Time.s_FrameCount + 1 : Time.s_FrameCount;
                }
                return;
            }
        }

        static bool Ready(Coroutine c, bool endOfFramePass)
        {
            if (Time.s_FrameCount < c.m_ResumeFrame) return false;
            if (c.m_EndOfFrame) return endOfFramePass;
            if (endOfFramePass) return false;
            switch (c.m_Wait)
            {
                case WaitForSeconds _: return Time.s_Time + TimeEpsilon >= c.m_ResumeTime;
                case Coroutine other: return other.m_Done;
                case WWW www: return www.isDone;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        static void RunCoroutines(bool endOfFramePass)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Done) continue;
                if (c.m_Owner.m_Destroyed) { c.m_Done = true; continue; }
                if (Ready(c, endOfFramePass)) Advance(c);
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }
    }
}
