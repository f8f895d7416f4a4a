// Stand-in for UnityEngine (Unity engine core): MonoBehaviour messages, coroutines, yield instructions and invokes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Base of game scripts; the engine loop calls its messages found by reflection.</summary>
    public class MonoBehaviour : Behaviour
    {
        internal enum Msg
        {
            Awake,
            OnEnable,
            Start,
            FixedUpdate,
            Update,
            LateUpdate,
            OnGUI,
            OnDisable,
            OnDestroy
        }

        internal static readonly List<MonoBehaviour> Live = new List<MonoBehaviour>();
        private static readonly Dictionary<Type, MethodInfo[]> MessageCache = new Dictionary<Type, MethodInfo[]>();

        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;
        [NonSerialized] internal bool startQueued;

        internal static MethodInfo FindMethod(Type type, string name, Type stopAt, params Type[] args)
        {
            for (Type t = type; t != null && t != stopAt; t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
                if (m != null)
                {
                    return m;
                }
            }
            return null;
        }

        /// <summary>Calls a message by name (no parameter, or one taking arg) on the behaviours of an active GameObject; for physics and mouse events.</summary>
        internal static void Message(GameObject go, string method, object arg)
        {
            if (go == null || !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed && mb.awoken)
                {
                    MethodInfo m = arg == null ? null : FindMethod(mb.GetType(), method, typeof(MonoBehaviour), arg.GetType());
                    if (m != null)
                    {
                        EngineLoop.Call(m, mb, new[] { arg });
                    }
                    else if ((m = FindMethod(mb.GetType(), method, typeof(MonoBehaviour))) != null)
                    {
                        EngineLoop.Call(m, mb, null);
                    }
                }
            }
        }

        internal MethodInfo Method(Msg msg)
        {
            Type type = GetType();
            if (!MessageCache.TryGetValue(type, out MethodInfo[] methods))
            {
                string[] names = Enum.GetNames(typeof(Msg));
                methods = new MethodInfo[names.Length];
                for (int i = 0; i < names.Length; i++)
                {
                    methods[i] = FindMethod(type, names[i], typeof(MonoBehaviour));
                }
                MessageCache[type] = methods;
            }
            return methods[(int)msg];
        }

        internal void Send(Msg msg)
        {
            MethodInfo m = Method(msg);
            if (m != null && EngineLoop.Call(m, this, null) is IEnumerator routine)
            {
                StartCoroutine(routine);
            }
        }

        internal void Activate()
        {
            if (!awoken)
            {
                awoken = true;
                Send(Msg.Awake);
            }
            if (enabled && !destroyed && gameObject.activeInHierarchy)
            {
                Enable();
            }
        }

        internal void Enable()
        {
            Send(Msg.OnEnable);
            if (!started && !startQueued)
            {
                startQueued = true;
                EngineLoop.PendingStarts.Add(this);
            }
        }

        internal void Deactivate()
        {
            if (awoken && enabled)
            {
                Send(Msg.OnDisable);
            }
            EngineLoop.StopCoroutines(this);
        }

        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            EngineLoop.Coroutines.Add(co);
            co.Step();
            return co;
        }

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = FindMethod(GetType(), methodName, typeof(MonoBehaviour), value == null ? Type.EmptyTypes : new[] { value.GetType() })
                ?? FindMethod(GetType(), methodName, typeof(MonoBehaviour), typeof(object));
            if (m == null)
            {
                Debug.LogError($"Coroutine '{methodName}' couldn't be started!");
                return null;
            }
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            return StartCoroutine(routine);
        }

        public void Invoke(string methodName, float time) => AddInvoke(methodName, time, -1f);

        public void InvokeRepeating(string methodName, float time, float repeatRate) => AddInvoke(methodName, time, repeatRate);

        private void AddInvoke(string methodName, float time, float rate)
        {
            MethodInfo m = FindMethod(GetType(), methodName, typeof(MonoBehaviour));
            if (m == null)
            {
                Debug.LogError($"Trying to Invoke method: {GetType().Name}.{methodName} couldn't be called.");
                return;
            }
            EngineLoop.Invokes.Add(new EngineLoop.PendingInvoke { owner = this, method = m, due = Time.time + time, rate = rate });
        }

        public void CancelInvoke() => EngineLoop.Invokes.RemoveAll(i => i.owner == this);

        public void CancelInvoke(string methodName) => EngineLoop.Invokes.RemoveAll(i => i.owner == this && i.method.Name == methodName);
    }

    /// <summary>Base of the things a coroutine can yield.</summary>
    public class YieldInstruction
    {
    }

    /// <summary>Waits the given seconds of scaled time.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>Waits until the predicate is true.</summary>
    public sealed class WaitUntil : IEnumerator
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        /// <summary>
        /// WaitUntil is a plain IEnumerator here, unlike Unity, where it derives from
        /// CustomYieldInstruction. When yielded, a coroutine runs it as a nested routine. While the
        /// predicate is false, MoveNext returns true with a null Current, so the predicate is
        /// checked again on a later step. Once the predicate is true, the routine ends and the
        /// outer routine goes on in that same step.
        /// </summary>
        public bool keepWaiting => !predicate();
        public object Current => null;
        public bool MoveNext() => keepWaiting;

        public void Reset()
        {
        }
    }

    /// <summary>A running coroutine; yielding it waits for it to finish.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal bool done;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private object waitFor;
        private float resumeAt;
        private int steppedFrame = -1;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        /// <summary>True when the current wait is over.</summary>
        internal bool Ready => steppedFrame != Time.frameCount && waitFor switch
        {
            Coroutine c => c.done,
            AsyncOperation op => op.isDone,
            WaitForSeconds => Time.time >= resumeAt,
            _ => true
        };

        /// <summary>Runs the routine to its next yield.</summary>
        internal void Step()
        {
            steppedFrame = Time.frameCount;
            waitFor = null;
            while (!done)
            {
                if (owner == null)
                {
                    done = true;
                    return;
                }
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    EngineLoop.Report(e);
                    done = true;
                    return;
                }
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                    {
                        done = true;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                waitFor = current;
                if (current is WaitForSeconds w)
                {
                    resumeAt = Time.time + w.seconds;
                }
                return;
            }
        }
    }
}
