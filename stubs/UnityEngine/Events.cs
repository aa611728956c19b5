// Stand-in for Unity's UnityEngine.Events (UnityEvent, UnityEvent<T>, UnityAction) with runtime and persistent listeners.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>A listener saved with the event, as a scene or prefab wires it: a method by name on a
    /// target object, with an optional constant argument (text converted to the parameter type).
    /// Being serialized, Instantiate copies it and points the target at the copy.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public string argument;

        internal void Invoke(object dynamicArg, bool hasDynamic)
        {
            if (target == null || string.IsNullOrEmpty(methodName)) return;
            const BindingFlags F = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (var t = target.GetType(); t != null; t = t.BaseType)
                foreach (var m in t.GetMethods(F | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != methodName) continue;
                    var ps = m.GetParameters();
                    if (argument != null && ps.Length == 1) { Call(m, new[] { Convert(argument, ps[0].ParameterType) }); return; }
                    if (argument == null && hasDynamic && ps.Length == 1 && (dynamicArg == null || ps[0].ParameterType.IsInstanceOfType(dynamicArg)))
                    { Call(m, new[] { dynamicArg }); return; }
                    if (argument == null && ps.Length == 0) { Call(m, null); return; }
                }
            Debug.LogWarning("UnityEvent: no method " + methodName + " fitting the call on " + target.name);
        }

        void Call(MethodInfo m, object[] args)
        {
            try { m.Invoke(target, args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }

        static object Convert(string text, Type type)
        {
            if (type == typeof(string)) return text;
            if (type.IsEnum) return Enum.Parse(type, text);
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        /// <summary>Stand-in only: adds a saved listener (what the inspector does in Unity).</summary>
        public void AddPersistentListener(Object target, string methodName, string argument = null)
        {
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
        }

        protected void InvokePersistent(object arg, bool hasArg)
        {
            foreach (var call in m_PersistentCalls.ToArray()) call.Invoke(arg, hasArg);
        }
    }

    /// <summary>Persistent calls run first, then the listeners added at run time. Stand-in: run-time listeners are
    /// copied by Instantiate too (method-group listeners on objects inside the copy point at the copies).</summary>
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> listeners = new List<UnityAction>();
        List<UnityAction> L => listeners ?? (listeners = new List<UnityAction>());

        public void AddListener(UnityAction call) { L.Add(call); }
        public void RemoveAllListeners() { L.Clear(); }

        public void Invoke()
        {
            InvokePersistent(null, false);
            foreach (var call in L.ToArray()) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        List<UnityAction<T0>> L => listeners ?? (listeners = new List<UnityAction<T0>>());

        public void AddListener(UnityAction<T0> call) { L.Add(call); }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0, true);
            foreach (var call in L.ToArray()) call(arg0);
        }
    }
}
