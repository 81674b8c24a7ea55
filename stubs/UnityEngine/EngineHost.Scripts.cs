// Part of the Unity engine stand-in: Unity is the game's host and is not rebuilt here.
// Coroutines of scripts.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        const double TimeEpsilon = 1e-5;

        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static bool s_InEndOfFrame;

        // ---- Coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null."); return null; }
            if (!owner || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + ((object)owner == null ? "null" : owner.name) + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = owner };
            c.m_Stack.Push(routine);
            s_Coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_Coroutines)
                if (c.m_Owner == (object)owner) c.m_Done = true;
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
                if (y is WaitForEndOfFrame)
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
                case Coroutine other: return other.m_Done;
                case WWW www: return www.isDone;
                case AsyncOperation op: return op.isDone;
                // Any other yielded value that is not an enumerator resumes after one frame, with
                // no further check. Unity gives WaitForSeconds and WaitForFixedUpdate their own
                // timing.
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
