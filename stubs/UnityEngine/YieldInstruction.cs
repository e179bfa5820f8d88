// Stands in for the Unity engine's YieldInstruction family: the values a coroutine yields to wait
// (WaitForSeconds, WaitForEndOfFrame), the Coroutine handle, and AsyncOperation. EngineHost runs them.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    /// <summary>Waits the given time in scaled (Time.timeScale) seconds.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    /// <summary>Waits until the end of the current frame.</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>The result of an asynchronous engine call; here the work is always done at once.</summary>
    public class AsyncOperation : YieldInstruction
    {
    }

    /// <summary>A running coroutine: a stack of enumerators, the innermost one running.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done, m_WaitEndOfFrame;
        internal double m_WaitUntil;
        internal long m_YieldFrame = -1;
        internal Coroutine m_WaitFor;
        internal List<Coroutine> m_Waiters;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Stack.Push(routine);
        }

        /// <summary>Runs the routine until it yields something to wait for, or ends.</summary>
        internal void Advance()
        {
            m_WaitFor = null;
            m_WaitEndOfFrame = false;
            m_WaitUntil = 0;
            while (!m_Done)
            {
                if (m_Stack.Count == 0) { Finish(); return; }
                IEnumerator top = m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (System.Exception e) { EngineHost.LogException(e); Finish(); return; }
                if (m_Done) return; // the routine stopped itself (its object was deactivated or destroyed)
                if (!moved) { m_Stack.Pop(); continue; }
                object current = top.Current;
                m_YieldFrame = EngineHost.s_Frame;
                switch (current)
                {
                    case IEnumerator nested:
                        m_Stack.Push(nested);
                        continue;
                    case Coroutine other:
                        if (other.m_Done) continue;
                        m_WaitFor = other;
                        (other.m_Waiters ??= new List<Coroutine>()).Add(this);
                        return;
                    case WaitForSeconds wait:
                        m_WaitUntil = EngineHost.s_Time + wait.m_Seconds;
                        return;
                    case WaitForEndOfFrame _:
                        m_WaitEndOfFrame = true;
                        return;
                    default:
                        return;
                }
            }
        }

        /// <summary>Ends the coroutine; those waiting on it resume at once.</summary>
        internal void Finish()
        {
            if (m_Done) return;
            m_Done = true;
            m_Stack.Clear();
            if (m_Waiters == null) return;
            foreach (Coroutine waiter in m_Waiters)
                if (!waiter.m_Done && waiter.m_WaitFor == this) waiter.Advance();
            m_Waiters = null;
        }
    }
}
