// Stand-in for UnityEngine (Unity engine core): the frame loop the host drives, destroys, invokes and the loop's SynchronizationContext.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>Runs frames: the host calls Frame with a fixed step.</summary>
    public static class EngineLoop
    {
        internal sealed class PendingInvoke
        {
            internal MonoBehaviour owner;
            internal MethodInfo method;
            internal float due;
            internal float rate;
        }

        internal static readonly List<MonoBehaviour> PendingStarts = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> Invokes = new List<PendingInvoke>();
        private static readonly List<(Object obj, float due)> Destroys = new List<(Object, float)>();
        private static LoopContext Context = new LoopContext();

        /// <summary>Raised each frame after LateUpdate and coroutines.</summary>
        public static event Action AfterLateUpdate;

        /// <summary>Raised by Reset so other stand-in parts can clear their state.</summary>
        internal static event Action Resetting;

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; set; }

        /// <summary>Ends the game: OnApplicationQuit reaches every live behaviour once.</summary>
        public static void Quit()
        {
            if (QuitRequested)
            {
                return;
            }
            QuitRequested = true;
            foreach (MonoBehaviour mb in MonoBehaviour.Live.ToArray())
            {
                if (!mb.destroyed && mb.awoken)
                {
                    Call(MonoBehaviour.FindMethod(mb.GetType(), "OnApplicationQuit", typeof(MonoBehaviour)), mb, null);
                }
            }
        }

        /// <summary>Logs an exception thrown by game code, as Unity does.</summary>
        public static void Report(Exception e) => Debug.LogException(e);

        internal static object Call(MethodInfo m, object target, object[] args)
        {
            if (m == null)
            {
                return null;
            }
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Report(e);
            }
            return null;
        }

        /// <summary>Installs the loop's SynchronizationContext on the calling thread.</summary>
        internal static void Install()
        {
            if (SynchronizationContext.Current != Context)
            {
                SynchronizationContext.SetSynchronizationContext(Context);
            }
        }

        /// <summary>Runs one whole frame.</summary>
        public static void Frame(float deltaTime)
        {
            Install();
            Time.Advance(deltaTime);
            Input.NextFrame();
            SceneManager.Process();
            // No Time.maximumDeltaTime cap applies here as it would in Unity. One Frame(1f) at the
            // default 0.02 step runs about fifty FixedUpdate and Physics.Simulate passes in a row.
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.inFixed = true;
                Each(MonoBehaviour.Msg.FixedUpdate);
                Time.inFixed = false;
                Physics.Simulate();
            }
            Camera.SendMouseEvents();
            // Start runs after this frame's FixedUpdate steps, and Each skips behaviours that have
            // not started. So a new behaviour misses FixedUpdate on its first frame, whereas in
            // Unity Start comes before the first FixedUpdate.
            RunStarts();
            Each(MonoBehaviour.Msg.Update);
            RunCoroutines();
            RunInvokes();
            Each(MonoBehaviour.Msg.LateUpdate);
            // OnGUI runs once for each keyboard key that went down or up this frame, and not at
            // all on frames with no such change. Unity also calls it for mouse, layout and repaint
            // events.
            foreach (Event e in Input.KeyEvents())
            {
                Event.current = e;
                Each(MonoBehaviour.Msg.OnGUI);
            }
            Event.current = null;
            foreach (Action a in AfterLateUpdate?.GetInvocationList() ?? Array.Empty<Delegate>())
            {
                try
                {
                    a();
                }
                catch (Exception e)
                {
                    Report(e);
                }
            }
            RunDestroys();
            Context.Drain();
            Pace(deltaTime);
        }

        private static readonly System.Diagnostics.Stopwatch Clock = System.Diagnostics.Stopwatch.StartNew();

        /// <summary>
        /// While an async method awaits (Task.Delay runs on the wall clock, as in Unity), a frame
        /// lasts its real step; otherwise frames run as fast as they can.
        /// </summary>
        private static void Pace(float deltaTime)
        {
            if (Context.Running > 0)
            {
                int left = (int)(deltaTime * 1000 - Clock.ElapsedMilliseconds);
                if (left > 0)
                {
                    Thread.Sleep(left);
                }
            }
            Clock.Restart();
        }

        private static void Each(MonoBehaviour.Msg msg)
        {
            foreach (MonoBehaviour mb in MonoBehaviour.Live.ToArray())
            {
                if (mb.started && !mb.destroyed && mb.Method(msg) != null && mb.isActiveAndEnabled)
                {
                    mb.Send(msg);
                }
            }
        }

        private static void RunStarts()
        {
            bool ran = true;
            while (ran)
            {
                ran = false;
                foreach (MonoBehaviour mb in PendingStarts.ToArray())
                {
                    if (mb.destroyed)
                    {
                        PendingStarts.Remove(mb);
                    }
                    else if (mb.isActiveAndEnabled)
                    {
                        PendingStarts.Remove(mb);
                        mb.started = true;
                        mb.Send(MonoBehaviour.Msg.Start);
                        ran = true;
                    }
                }
            }
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine c in Coroutines.ToArray())
            {
                if (!c.done && c.Ready)
                {
                    c.Step();
                }
            }
            Coroutines.RemoveAll(c => c.done);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in Coroutines)
            {
                if (ReferenceEquals(c.owner, owner))
                {
                    c.done = true;
                }
            }
        }

        private static void RunInvokes()
        {
            foreach (PendingInvoke p in Invokes.ToArray())
            {
                if (p.owner.destroyed)
                {
                    Invokes.Remove(p);
                }
                else if (Time.time >= p.due && Invokes.Contains(p))
                {
                    if (p.rate > 0f)
                    {
                        p.due += p.rate;
                    }
                    else
                    {
                        Invokes.Remove(p);
                    }
                    Call(p.method, p.owner, null);
                }
            }
        }

        internal static void QueueDestroy(Object obj, float t) => Destroys.Add((obj, Time.time + t));

        private static void RunDestroys()
        {
            var due = Destroys.FindAll(d => d.due <= Time.time);
            Destroys.RemoveAll(d => d.due <= Time.time);
            foreach ((Object obj, float _) in due)
            {
                DestroyNow(obj);
            }
            GameObject.All.RemoveAll(g => g.destroyed);
            MonoBehaviour.Live.RemoveAll(m => m.destroyed);
        }

        /// <summary>Destroys an object now: OnDisable and OnDestroy run, children go too.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                {
                    go.activeSelfField = false;
                    go.Propagate(false);
                }
                foreach (Transform t in go.transform.Tree().ToArray())
                {
                    foreach (Component c in t.gameObject.components.ToArray())
                    {
                        Kill(c);
                    }
                    t.gameObject.destroyed = true;
                }
                go.transform.SetParentRaw(null);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb && mb.isActiveAndEnabled)
                {
                    mb.Send(MonoBehaviour.Msg.OnDisable);
                }
                Kill(c);
                c.gameObject.components.RemoveAll(x => ReferenceEquals(x, c));
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void Kill(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb);
                if (mb.awoken)
                {
                    mb.Send(MonoBehaviour.Msg.OnDestroy);
                }
            }
            c.destroyed = true;
        }

        /// <summary>Clears all objects, scenes and engine state (OnDisable/OnDestroy run).</summary>
        public static void Reset()
        {
            Install();
            foreach (GameObject go in GameObject.All.ToArray())
            {
                if (go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            GameObject.All.Clear();
            MonoBehaviour.Live.Clear();
            PendingStarts.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            Destroys.Clear();
            ScriptableObject.Made.Clear();
            // A new context, so the old world's pending awaits end in the old one and never run here.
            Context = new LoopContext();
            Install();
            QuitRequested = false;
            Time.Reset();
            Input.Reset();
            SceneManager.Reset();
            PlayerPrefs.Reset();
            Screen.Reset();
            foreach (Action a in Resetting?.GetInvocationList() ?? Array.Empty<Delegate>())
            {
                a();
            }
        }

        /// <summary>Runs posted continuations on the loop thread, once per frame.</summary>
        private sealed class LoopContext : SynchronizationContext
        {
            private readonly object gate = new object();
            private List<(SendOrPostCallback cb, object state)> queue = new List<(SendOrPostCallback, object)>();

            /// <summary>async void methods still running; their awaits wait on the wall clock.</summary>
            internal int Running;

            public override void OperationStarted() => Interlocked.Increment(ref Running);

            public override void OperationCompleted() => Interlocked.Decrement(ref Running);

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (gate)
                {
                    queue.Add((d, state));
                }
            }

            public override void Send(SendOrPostCallback d, object state) => d(state);

            public override SynchronizationContext CreateCopy() => this;

            internal void Drain()
            {
                List<(SendOrPostCallback cb, object state)> work;
                lock (gate)
                {
                    work = queue;
                    queue = new List<(SendOrPostCallback, object)>();
                }
                foreach ((SendOrPostCallback cb, object state) in work)
                {
                    try
                    {
                        cb(state);
                    }
                    catch (Exception e)
                    {
                        Report(e);
                    }
                }
            }
        }
    }
}
