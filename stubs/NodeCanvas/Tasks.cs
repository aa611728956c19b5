// Stand-in for NodeCanvas.Framework tasks: ActionTask (execute/update/end/stop) and ConditionTask (CheckOnce).
using System;
using System.Collections;
using UnityEngine;

namespace NodeCanvas.Framework
{
    [Serializable]
    public abstract class Task
    {
        [NonSerialized] private Component _agent;

        internal void SetOwner(Component newAgent, IBlackboard bb)
        {
            if (newAgent != null) _agent = newAgent;
        }

        /// <summary>Runs the routine on the agent's MonoBehaviour; code before the first yield runs inside this call.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Run(_agent, routine, Guard());

        internal virtual Func<bool> Guard() => () => true;
    }

    /// <summary>An action: OnExecute once, OnUpdate each frame until EndAction, OnStop at the end or when interrupted.</summary>
    [Serializable]
    public abstract class ActionTask : Task
    {
        [NonSerialized] private bool _running;
        [NonSerialized] private int _run;
        [NonSerialized] private Action<bool> _onDone;

        public bool isRunning => _running;

        internal void Execute(Component agent, IBlackboard bb, Action<bool> onDone)
        {
            Serial.Bind(this, agent, bb);
            _run++;
            _running = true;
            _onDone = onDone;
            OnExecute();
        }

        internal void Tick()
        {
            if (_running) OnUpdate();
        }

        /// <summary>Stops a running action without finishing it (graph stopped or node left).</summary>
        internal void Interrupt()
        {
            if (!_running) return;
            _running = false;
            _run++;
            _onDone = null;
            OnStop(true);
        }

        public void EndAction() => EndAction(true);

        public void EndAction(bool success)
        {
            if (!_running) return;
            _running = false;
            var done = _onDone;
            _onDone = null;
            OnStop(false);
            done?.Invoke(success);
        }

        // A coroutine started by one run dies when a later run starts or the action is interrupted.
        internal override Func<bool> Guard()
        {
            var run = _run;
            return () => _run == run;
        }

        protected virtual void OnExecute() { }
        protected virtual void OnUpdate() { }
        protected virtual void OnStop() { }
        protected virtual void OnStop(bool interrupted) { OnStop(); }
    }

    [Serializable]
    public abstract class ConditionTask : Task
    {
        public bool CheckOnce(Component agent, IBlackboard bb)
        {
            Serial.Bind(this, agent, bb);
            return OnCheck();
        }

        protected abstract bool OnCheck();
    }

    internal static class Coroutines
    {
        public static Coroutine Run(Component owner, IEnumerator routine, Func<bool> alive)
        {
            var host = owner as MonoBehaviour;
            if (host == null && owner != null) host = owner.GetComponent<MonoBehaviour>();
            if (host == null)
            {
                Debug.LogError("NodeCanvas: no MonoBehaviour agent to run a coroutine on.");
                return null;
            }
            return host.StartCoroutine(Guarded(routine, alive));
        }

        static IEnumerator Guarded(IEnumerator routine, Func<bool> alive)
        {
            while (alive() && routine.MoveNext()) yield return routine.Current;
        }
    }
}
