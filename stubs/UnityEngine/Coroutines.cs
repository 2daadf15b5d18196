// Stand-in for Unity's coroutine scheduler and yield instructions (Coroutine, WaitForSeconds, WaitForSecondsRealtime, AsyncOperation) on the virtual clock.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    /// <summary>Yielded as a nested enumerator: MoveNext keeps the coroutine waiting while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly double m_Until;
        public WaitForSecondsRealtime(float time) { m_Until = Time.s_Realtime + time; }
        public override bool keepWaiting { get { return Time.s_Realtime < m_Until - 1e-6; } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;
        public bool isDone { get { return m_Done; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal static readonly List<Coroutine> s_All = new List<Coroutine>();
        internal MonoBehaviour m_Owner;
        private readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        private object m_Wait;
        private int m_Frame;
        private double m_Until;
        internal bool m_Done;

        private Coroutine() { }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!Lifecycle.IsLiveActive(owner.m_GameObject))
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = owner };
            c.m_Stack.Push(routine);
            s_All.Add(c);
            c.Step();
            return c;
        }

        internal static void StopWhere(Predicate<Coroutine> match)
        {
            foreach (Coroutine c in s_All) if (!c.m_Done && match(c)) c.m_Done = true;
        }

        /// <summary>Runs the coroutine up to its next yield; nested enumerators run in place; an exception is logged and ends it.</summary>
        private void Step()
        {
            while (!m_Done)
            {
                IEnumerator top = m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    m_Done = true;
                    return;
                }
                if (m_Done) return;
                if (!moved)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0) m_Done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { m_Stack.Push(nested); continue; }
                if (y is Coroutine co && co.m_Done) continue;
                m_Wait = y;
                m_Frame = Time.s_FrameCount;
                if (y is WaitForSeconds w) m_Until = Time.s_Time + w.m_Seconds;
                return;
            }
        }

        private bool Ready()
        {
            if (Time.s_FrameCount <= m_Frame) return false;
            if (m_Wait is WaitForSeconds) return Time.s_Time >= m_Until - 1e-6;
            if (m_Wait is Coroutine c) return c.m_Done;
            if (m_Wait is AsyncOperation a) return a.isDone;
            return true;
        }

        /// <summary>Resumes every coroutine whose wait is over (after Update).</summary>
        internal static void RunPhase()
        {
            foreach (Coroutine c in s_All.ToArray())
            {
                if (c.m_Done) continue;
                if (c.m_Owner == null || !Lifecycle.IsLiveActive(c.m_Owner.m_GameObject)) { c.m_Done = true; continue; }
                if (c.Ready()) c.Step();
            }
            s_All.RemoveAll(c => c.m_Done);
        }
    }
}
