// Stand-in for UnityEngine.SceneManagement (Unity engine core): scenes built by host builders, single/additive and async loads.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A load in progress; yield it to wait until it is done.</summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;

        /// <summary>Raised once when the operation is done.</summary>
        public event Action<AsyncOperation> completed;

        /// <summary>
        /// Handlers are invoked only here, so a handler added after this call is never run in this
        /// stub, unlike Unity, which invokes a handler registered on an already finished operation
        /// in the next frame.
        /// </summary>
        internal void Complete()
        {
            isDone = true;
            progress = 1f;
            foreach (Action<AsyncOperation> a in completed?.GetInvocationList() ?? Array.Empty<Delegate>())
            {
                try
                {
                    a(this);
                }
                catch (Exception e)
                {
                    EngineLoop.Report(e);
                }
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>How a scene is loaded.</summary>
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    internal sealed class SceneData
    {
        internal string name;
        internal bool loaded;
    }

    /// <summary>A handle to a loaded (or not found) scene.</summary>
    public struct Scene
    {
        private readonly SceneData data;

        internal Scene(SceneData data)
        {
            this.data = data;
        }

        public string name => data?.name;
        public bool isLoaded => data != null && data.loaded;

        /// <summary>The scene's root objects, inactive ones too.</summary>
        public GameObject[] GetRootGameObjects()
        {
            SceneData d = data;
            return GameObject.All.Where(g => !g.destroyed && g.transform.parent == null && g.ownScene == d).ToArray();
        }
    }

    /// <summary>Loads the scenes the host registered (build index = order of registration).</summary>
    public static class SceneManager
    {
        private sealed class Load
        {
            internal int index;
            internal LoadSceneMode mode;
            internal AsyncOperation op;
        }

        private static readonly List<(string name, Action<Scene> build)> Build = new List<(string, Action<Scene>)>();
        private static readonly List<SceneData> Loaded = new List<SceneData>();
        private static readonly List<Load> Queue = new List<Load>();
        private static SceneData active;
        private static SceneData building;

        internal static readonly SceneData DontDestroyScene = new SceneData { name = "DontDestroyOnLoad", loaded = true };

        /// <summary>Raised after a scene is built.</summary>
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>The scene new objects go to: the one being built, else the active one.</summary>
        internal static SceneData TargetScene => building ?? Active;

        private static SceneData Active
        {
            get
            {
                if (active == null)
                {
                    active = new SceneData { name = "", loaded = true };
                    Loaded.Add(active);
                }
                return active;
            }
        }

        /// <summary>Host: adds a scene to the build list with the code that builds its objects.</summary>
        public static void RegisterScene(string name, Action<Scene> build)
        {
            int i = Build.FindIndex(b => b.name == name);
            if (i >= 0)
            {
                Build[i] = (name, build);
            }
            else
            {
                Build.Add((name, build));
            }
        }

        /// <summary>Number of loaded scenes (the DontDestroyOnLoad scene is not counted).</summary>
        public static int sceneCount => Active != null ? Loaded.Count : 0;

        public static Scene GetSceneAt(int index) => new Scene(Loaded[index]);

        public static Scene GetActiveScene() => new Scene(Active);

        public static Scene GetSceneByName(string name) => new Scene(Loaded.FirstOrDefault(s => s.name == name));

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => LoadScene(IndexOf(sceneName), mode);

        /// <summary>Loads at the start of the next frame.</summary>
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            AsyncOperation op = Enqueue(sceneBuildIndex, mode);
            if (op != null)
            {
                op.progress = 0.9f;
            }
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) =>
            Enqueue(IndexOf(sceneName), mode);

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) =>
            Enqueue(sceneBuildIndex, mode);

        private static int IndexOf(string name)
        {
            int i = Build.FindIndex(b => b.name == name);
            if (i < 0)
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            }
            return i;
        }

        private static AsyncOperation Enqueue(int index, LoadSceneMode mode)
        {
            if (index < 0 || index >= Build.Count)
            {
                if (index >= Build.Count)
                {
                    Debug.LogError($"Scene with build index {index} couldn't be loaded because it is not in the build settings.");
                }
                return null;
            }
            var load = new Load { index = index, mode = mode, op = new AsyncOperation() };
            Queue.Add(load);
            return load.op;
        }

        /// <summary>Advances the first queued load; called once per frame by the loop.</summary>
        internal static void Process()
        {
            while (Queue.Count > 0)
            {
                Load load = Queue[0];
                if (load.op.progress < 0.9f)
                {
                    load.op.progress = Math.Min(0.9f, load.op.progress + 0.3f);
                    return;
                }
                if (!load.op.allowSceneActivation)
                {
                    return;
                }
                Queue.RemoveAt(0);
                Activate(load);
            }
        }

        private static void Activate(Load load)
        {
            if (load.mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in GameObject.All.ToArray())
                {
                    if (!go.destroyed && go.transform.parent == null && go.ownScene != DontDestroyScene)
                    {
                        EngineLoop.DestroyNow(go);
                    }
                }
                foreach (SceneData s in Loaded)
                {
                    s.loaded = false;
                }
                Loaded.Clear();
            }
            var scene = new SceneData { name = Build[load.index].name, loaded = true };
            Loaded.Add(scene);
            if (load.mode == LoadSceneMode.Single)
            {
                active = scene;
            }
            building = scene;
            try
            {
                Build[load.index].build(new Scene(scene));
            }
            catch (Exception e)
            {
                EngineLoop.Report(e);
            }
            finally
            {
                building = null;
            }
            foreach (Action<Scene, LoadSceneMode> a in sceneLoaded?.GetInvocationList() ?? Array.Empty<Delegate>())
            {
                try
                {
                    a(new Scene(scene), load.mode);
                }
                catch (Exception e)
                {
                    EngineLoop.Report(e);
                }
            }
            load.op.Complete();
        }

        internal static void Reset()
        {
            Build.Clear();
            Loaded.Clear();
            Queue.Clear();
            active = null;
            building = null;
            sceneLoaded = null;
        }
    }
}
