// Stand-in for Unity's UnityEngine.Animator, AnimatorStateInfo and RuntimeAnimatorController (states with a length, entering triggers, end events and a next state).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    /// <summary>Built in code by the host: new RuntimeAnimatorController("Fade").State("Idle", 0).State("FadeIn", 0.5f,
    /// new[] { "FadeIn" }, new[] { "OnFadeInEnd" }, "Idle"). The first state is the default one.</summary>
    public class RuntimeAnimatorController : Object
    {
        internal sealed class StateDef
        {
            public string name;
            /// <summary>StringToHash of name and of "Base Layer." + name, worked out once.</summary>
            public int shortHash, fullHash;
            public float length;
            public string[] triggers, endEvents;
            public string next;
        }

        internal readonly List<StateDef> states = new List<StateDef>();

        public RuntimeAnimatorController(string name) { this.name = name; }

        /// <summary>Adds a state: triggers enter it (from any state), its endEvents are called by name on the
        /// Animator's GameObject when normalizedTime reaches 1, then next (if any) is entered.</summary>
        public RuntimeAnimatorController State(string name, float length, string[] triggers = null, string[] endEvents = null, string next = null)
        {
            states.Add(new StateDef
            {
                name = name, shortHash = Animator.StringToHash(name), fullHash = Animator.StringToHash("Base Layer." + name),
                length = length, triggers = triggers ?? new string[0], endEvents = endEvents ?? new string[0], next = next,
            });
            return this;
        }

        internal StateDef Find(string stateName)
        {
            foreach (var s in states)
                if (s.name == stateName || "Base Layer." + s.name == stateName) return s;
            return null;
        }

        internal StateDef Find(int hash)
        {
            foreach (var s in states)
                if (s.shortHash == hash || s.fullHash == hash) return s;
            return null;
        }
    }

    public struct AnimatorStateInfo
    {
        internal string name;
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public int fullPathHash { get; internal set; }
        public int shortNameHash { get; internal set; }

        public bool IsName(string name)
        {
            return this.name != null && (name == this.name || name == "Base Layer." + this.name);
        }
    }

    /// <summary>Runs its controller's states, advancing with Time.deltaTime × speed in Update. Triggers
    /// take effect at once when the Animator is active (else at its next Update). Without a controller it
    /// does nothing.</summary>
    public class Animator : Behaviour
    {
        [SerializeField] RuntimeAnimatorController m_Controller;
        public float speed = 1f;

        RuntimeAnimatorController.StateDef state;
        float stateTime;
        bool endReached, goNext;
        readonly List<string> pendingTriggers = new List<string>();

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_Controller;
            set { m_Controller = value; state = null; pendingTriggers.Clear(); }
        }

        public static int StringToHash(string name)
        {
            return (int)Crc32.Compute(Encoding.UTF8.GetBytes(name ?? ""));
        }

        RuntimeAnimatorController.StateDef Current
        {
            get
            {
                if (m_Controller == null || m_Controller.states.Count == 0) return null;
                if (state == null || !m_Controller.states.Contains(state)) Enter(m_Controller.states[0], 0f);
                return state;
            }
        }

        void Enter(RuntimeAnimatorController.StateDef s, float time)
        {
            state = s;
            stateTime = time;
            endReached = goNext = false;
        }

        float Normalized(RuntimeAnimatorController.StateDef s)
        {
            return s.length > 0f ? stateTime / s.length : 1f;
        }

        public void SetTrigger(string name)
        {
            if (!pendingTriggers.Contains(name)) pendingTriggers.Add(name);
            if (enabled && gameObject.activeInHierarchy) ApplyTriggers();
        }

        void ApplyTriggers()
        {
            if (Current == null) return;
            for (int i = 0; i < pendingTriggers.Count; i++)
                foreach (var s in m_Controller.states)
                    if (Array.IndexOf(s.triggers, pendingTriggers[i]) >= 0)
                    {
                        pendingTriggers.RemoveAt(i);
                        Enter(s, 0f);
                        return;
                    }
        }

        /// <summary>normalizedTime: negative infinity keeps the state's time if it is already playing.</summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (Current == null) return;
            Goto(m_Controller.Find(stateName), stateName, normalizedTime);
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (Current == null) return;
            Goto(m_Controller.Find(stateNameHash), stateNameHash.ToString(), normalizedTime);
        }

        void Goto(RuntimeAnimatorController.StateDef s, string what, float normalizedTime)
        {
            if (s == null) { Debug.LogWarning("Animator.GotoState: State could not be found: " + what); return; }
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (s != state) Enter(s, 0f);
                return;
            }
            Enter(s, normalizedTime * s.length);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var s = Current;
            if (s == null) return new AnimatorStateInfo();
            return new AnimatorStateInfo
            {
                name = s.name,
                normalizedTime = Normalized(s),
                length = s.length,
                fullPathHash = s.fullHash,
                shortNameHash = s.shortHash,
            };
        }

        public bool IsInTransition(int layerIndex) { return false; }

        /// <summary>Advances by deltaTime seconds (scaled by speed), as the engine does each frame.</summary>
        public void Update(float deltaTime)
        {
            if (Current == null) return;
            ApplyTriggers();
            if (goNext)
            {
                var next = m_Controller.Find(state.next);
                if (next != null) Enter(next, 0f);
                else goNext = false;
            }
            stateTime += deltaTime * speed;
            if (endReached || Normalized(state) < 1f) return;
            endReached = true;
            var ended = state;
            foreach (var ev in ended.endEvents) SendEvent(ev);
            if (state == ended && !string.IsNullOrEmpty(ended.next)) goNext = true;
        }

        void Update() { Update(Time.deltaTime); }

        /// <summary>An animation event: every component on this GameObject with a parameterless method of
        /// that name gets it called.</summary>
        void SendEvent(string method)
        {
            const BindingFlags F = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            bool found = false;
            foreach (var c in gameObject.GetComponents<Component>())
            {
                if (c == null) continue;
                for (var t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                {
                    var m = t.GetMethod(method, F | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    if (m == null) continue;
                    found = true;
                    try { m.Invoke(c, null); }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                    break;
                }
            }
            if (!found) Debug.LogError("'" + name + "' AnimationEvent '" + method + "' has no receiver!");
        }
    }
}
