// Stand-in for the Unity engine (UnityEngine.MonoBehaviour and the coroutine yield types), run by Host.Step.
//
// AsyncOperation subclassing contract (for UnityWebRequestAsyncOperation, AssetBundleCreateRequest,
// AssetBundleRequest, ...): derive from AsyncOperation and EITHER override
//     protected internal override bool IsCompleted()     // polled by the scheduler once per frame
// (and optionally `protected internal override float GetProgress()`; outside this assembly the
// modifier is `protected override`), OR call the protected `SetDone()` when the work is finished.
// `isDone` and `progress` (1 once done) read those. A coroutine that yields the operation resumes in
// the coroutine phase of the first later frame where isDone is true. Nothing sleeps: the scheduler
// only polls, so real I/O (HTTP) must run on its own task and report through IsCompleted().
// Any yielded object that is an IEnumerator (WWW as Unity's CustomYieldInstruction) runs as a nested
// routine: MoveNext once per frame while it returns true (Current ignored), then the caller goes on.
using System;
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public MonoBehaviour() { }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Scheduler.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            IEnumerator routine = Messages.Call(this, methodName) as IEnumerator;
            if (routine == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            return Scheduler.Start(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine) { Scheduler.Stop(this, routine); }
        public void StopCoroutine(Coroutine routine) { Scheduler.Stop(this, routine); }
        public void StopCoroutine(string methodName) { Scheduler.Stop(this, methodName); }
        public void StopAllCoroutines() { Scheduler.StopAll(this); }

        public void Invoke(string methodName, float time)
        {
            Scheduler.Invoke(this, methodName, time);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal bool m_Done;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
        public WaitForEndOfFrame() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        private bool m_Done;

        public AsyncOperation() { }

        public bool isDone { get { return IsCompleted(); } }
        public float progress { get { return IsCompleted() ? 1f : GetProgress(); } }

        protected internal virtual bool IsCompleted() { return m_Done; }
        protected internal virtual float GetProgress() { return 0f; }
        protected void SetDone() { m_Done = true; }
        internal void MarkDone() { m_Done = true; }
    }
}
