// Stand-in for the Unity engine: coroutines and Invoke, resumed by Host.Step. Internal.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Scheduler
    {
        private enum Wait { Frame, Seconds, EndOfFrame, Routine, Async }

        private sealed class Routine
        {
            internal MonoBehaviour owner;
            internal Coroutine handle;
            internal IEnumerator root;
            internal string method;
            internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
            internal Wait wait;
            internal double until;
            internal object waitOn;
            internal int frame;
            internal bool done;
        }

        private sealed class Pending
        {
            internal MonoBehaviour owner;
            internal string method;
            internal double due;
            internal int frame;
        }

        private static readonly List<Routine> s_Routines = new List<Routine>();
        private static readonly List<Pending> s_Invokes = new List<Pending>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (owner.m_Destroyed || owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Routine r = new Routine { owner = owner, handle = new Coroutine(), root = routine, method = method };
            r.stack.Push(routine);
            s_Routines.Add(r);
            Advance(r);
            return r.handle;
        }

        private static void Finish(Routine r)
        {
            r.done = true;
            r.handle.m_Done = true;
        }

        private static void Advance(Routine r)
        {
            while (!r.done)
            {
                IEnumerator top = r.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(r); return; }
                if (r.done) return;
                if (!more)
                {
                    r.stack.Pop();
                    if (r.stack.Count == 0) { Finish(r); return; }
                    continue;
                }
                object y = top.Current;
                r.frame = Time.s_FrameCount;
                r.waitOn = null;
                // Any yielded value not matched below waits one frame, as null does; in Unity,
                // yielding WaitForFixedUpdate resumes after the next fixed-timestep step, and no
                // case here does that.
                if (y == null) r.wait = Wait.Frame;
                else if (y is WaitForSeconds) { r.wait = Wait.Seconds; r.until = Time.s_Time + ((WaitForSeconds)y).m_Seconds; }
                else if (y is WaitForEndOfFrame) r.wait = Wait.EndOfFrame;
                else if (y is Coroutine) { r.wait = Wait.Routine; r.waitOn = y; }
                else if (y is AsyncOperation) { r.wait = Wait.Async; r.waitOn = y; }
                else if (y is IEnumerator) { r.stack.Push((IEnumerator)y); continue; }
                else r.wait = Wait.Frame;
                return;
            }
        }

        private static bool Alive(Routine r)
        {
            MonoBehaviour o = r.owner;
            return !r.done && !o.m_Destroyed && o.m_GameObject != null && o.m_GameObject.activeInHierarchy;
        }

        // Coroutine phase of a frame (after Update), then due Invokes.
        internal static void Tick()
        {
            foreach (Routine r in s_Routines.ToArray())
            {
                if (!Alive(r)) { Finish(r); continue; }
                if (r.frame >= Time.s_FrameCount) continue;
                bool ready;
                switch (r.wait)
                {
                    case Wait.Frame: ready = true; break;
                    case Wait.Seconds: ready = Time.s_Time >= r.until - 1e-6; break;
                    case Wait.Routine: ready = ((Coroutine)r.waitOn).m_Done; break;
                    case Wait.Async: ready = ((AsyncOperation)r.waitOn).isDone; break;
                    default: ready = false; break;
                }
                if (ready) Advance(r);
            }
            s_Routines.RemoveAll(x => x.done);

            foreach (Pending p in s_Invokes.ToArray())
            {
                if (p.owner.m_Destroyed) { s_Invokes.Remove(p); continue; }
                if (p.frame >= Time.s_FrameCount || Time.s_Time < p.due - 1e-6) continue;
                s_Invokes.Remove(p);
                if (Messages.Find(p.owner.GetType(), p.method, 0) == null)
                    Debug.LogError("Trying to Invoke method: " + p.owner.GetType().Name + "." + p.method + " couldn't be called.");
                else
                    Messages.Call(p.owner, p.method);
            }
        }

        internal static void EndOfFrame()
        {
            foreach (Routine r in s_Routines.ToArray())
            {
                if (!Alive(r)) { Finish(r); continue; }
                if (r.wait == Wait.EndOfFrame) Advance(r);
            }
            s_Routines.RemoveAll(x => x.done);
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay)
        {
            s_Invokes.Add(new Pending { owner = owner, method = method, due = Time.s_Time + delay, frame = Time.s_FrameCount });
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return;
            foreach (Routine r in s_Routines)
                if (ReferenceEquals(r.owner, owner) && ReferenceEquals(r.root, routine)) Finish(r);
        }

        internal static void Stop(MonoBehaviour owner, Coroutine routine)
        {
            if (routine == null) return;
            foreach (Routine r in s_Routines)
                if (ReferenceEquals(r.owner, owner) && ReferenceEquals(r.handle, routine)) Finish(r);
        }

        internal static void Stop(MonoBehaviour owner, string method)
        {
            foreach (Routine r in s_Routines)
                if (ReferenceEquals(r.owner, owner) && r.method == method) Finish(r);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Routine r in s_Routines)
                if (ReferenceEquals(r.owner, owner)) Finish(r);
        }

        internal static void StopAllOn(GameObject go)
        {
            foreach (Routine r in s_Routines)
                if (ReferenceEquals(r.owner.m_GameObject, go)) Finish(r);
        }

        internal static void Reset()
        {
            foreach (Routine r in s_Routines) Finish(r);
            s_Routines.Clear();
            s_Invokes.Clear();
        }
    }
}
