// Stand-in for UnityEngine.Events (Unity engine core): UnityEvent and UnityAction.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>A listener without arguments.</summary>
    public delegate void UnityAction();

    /// <summary>A listener with one argument.</summary>
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>A listener with three arguments.</summary>
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    /// <summary>Listener list shared by the UnityEvent types; a listener's exception is logged and the rest still run.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        private List<Delegate> listeners = new List<Delegate>();

        /// <summary>A call kept as data (target, method name, fixed arguments), as a scene or prefab file holds it; a clone's calls reach the clone's objects.</summary>
        [Serializable]
        private class PersistentCall
        {
            public Object target;
            public string method;
            public object[] args;
        }

        private List<PersistentCall> calls = new List<PersistentCall>();

        private protected void Add(Delegate d) => listeners.Add(d);

        /// <summary>For scene builders: calls target's method (public or not) by name with the given arguments, or with the event's own when none are given.</summary>
        public void AddPersistentListener(Object target, string method, params object[] args) =>
            calls.Add(new PersistentCall { target = target, method = method, args = args });

        private protected void Raise(Action<Delegate> call, params object[] eventArgs)
        {
            foreach (PersistentCall c in calls.ToArray())
            {
                object[] args = c.args.Length > 0 ? c.args : eventArgs;
                System.Reflection.MethodInfo m = c.target == null ? null : c.target.GetType().GetMethod(c.method,
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic,
                    null, Array.ConvertAll(args, a => a?.GetType() ?? typeof(object)), null) ?? c.target?.GetType().GetMethod(c.method,
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                EngineLoop.Call(m, c.target, args);
            }
            foreach (Delegate d in listeners.ToArray())
            {
                try
                {
                    call(d);
                }
                catch (Exception e)
                {
                    EngineLoop.Report(e);
                }
            }
        }
    }

    /// <summary>An event without arguments.</summary>
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void Invoke() => Raise(d => ((UnityAction)d)());
    }

    /// <summary>An event with one argument.</summary>
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void Invoke(T0 arg0) => Raise(d => ((UnityAction<T0>)d)(arg0), arg0);
    }

    /// <summary>An event with three arguments.</summary>
    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => Add(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) => Raise(d => ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2), arg0, arg1, arg2);
    }
}
