// Stand-in for Unity's coroutines and yield instructions (Coroutine, WaitForSeconds, WaitForEndOfFrame, AsyncOperation ...).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    /// <summary>
    /// Unlike Unity's AsyncOperation, there is no progress, priority or allowSceneActivation;
    /// isDone turns true only when the player calls Complete.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        Action<AsyncOperation> handlers;
        public bool isDone { get; private set; }
        /// <summary>Raised when done; a handler added after that runs at once.</summary>
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) Call(value); else handlers += value; }
            remove { handlers -= value; }
        }
        internal void Complete()
        {
            if (isDone) return;
            isDone = true;
            var h = handlers;
            handlers = null;
            if (h != null) foreach (Action<AsyncOperation> a in h.GetInvocationList()) Call(a);
        }
        void Call(Action<AsyncOperation> a)
        {
            try { a(this); } catch (Exception e) { Debug.LogException(e); }
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object _asset;
        public Object asset => _asset;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object wait;
        double until;
        int frame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            stack.Push(routine);
        }

        internal bool Ready(bool endOfFrame)
        {
            if (wait is WaitForEndOfFrame) return endOfFrame && Time.frameCount >= frame;
            if (endOfFrame || Time.frameCount < frame) return false;
            switch (wait)
            {
                case WaitForSeconds _: return Time.t >= until - 1e-6;
                case AsyncOperation op: return op.isDone;
                case Coroutine c: return c.done;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                default: return true;
            }
        }

        /// <summary>Runs the routine (and nested enumerators) to its next yield.</summary>
        internal void Advance()
        {
            while (!done)
            {
                var top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { done = true; Debug.LogException(e); return; }
                if (done) return;
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) { done = true; return; }
                    continue;
                }
                var cur = top.Current;
                if (cur is IEnumerator nested && !(cur is CustomYieldInstruction)) { stack.Push(nested); continue; }
                wait = cur;
                frame = Time.frameCount + 1;
                if (cur is WaitForSeconds ws) until = Time.t + ws.seconds;
                if (cur is WaitForEndOfFrame) frame = Player.inStep && Player.phase < 2 ? Time.frameCount : Time.frameCount + 1;
                return;
            }
        }
    }
}
