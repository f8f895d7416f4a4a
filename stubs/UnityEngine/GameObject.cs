// Stand-in for UnityEngine (Unity engine core): GameObject with components, activation and lookup.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>An object in a scene: a Transform plus components.</summary>
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> All = new List<GameObject>();

        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal bool underConstruction;
        internal SceneData ownScene;
        private Transform transformField;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        internal GameObject(string name, bool deferred)
        {
            this.name = name;
            underConstruction = deferred;
            ownScene = SceneManager.TargetScene;
            transformField = (Transform)Attach(typeof(Transform));
            All.Add(this);
        }

        public Transform transform => transformField;
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is stored as the layer in this stub, while Unity accepts only layers 0 to 31 and
        /// reports an error for other values.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag in this stub, while Unity throws when the tag is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => activeSelfField;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transformField; t != null; t = t.parent)
                {
                    if (!t.gameObject.activeSelfField)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>The scene the object's root belongs to.</summary>
        public Scene scene => new Scene(transformField.root.gameObject.ownScene);

        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (activeSelfField == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            activeSelfField = value;
            bool now = activeInHierarchy;
            if (was != now && !underConstruction)
            {
                Propagate(now);
            }
        }

        /// <summary>Runs Awake/OnEnable or OnDisable through the active part of the tree.</summary>
        internal void Propagate(bool active)
        {
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    if (active != activeInHierarchy || destroyed)
                    {
                        return;
                    }
                    if (active)
                    {
                        mb.Activate();
                    }
                    else
                    {
                        mb.Deactivate();
                    }
                }
            }
            foreach (Transform child in transformField.children.ToArray())
            {
                if (child.gameObject.activeSelfField && !child.destroyed)
                {
                    child.gameObject.Propagate(active);
                }
            }
        }

        internal void FinishConstruction()
        {
            foreach (Transform t in transformField.Tree())
            {
                t.gameObject.underConstruction = false;
            }
            if (activeInHierarchy)
            {
                Propagate(true);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type) => AddComponent(type, true);

        /// <summary>Adds a component; required components first unless cloning (the clone copies them itself).</summary>
        internal Component AddComponent(Type type, bool addRequired)
        {
            if (type == typeof(RectTransform) && transformField is not RectTransform)
            {
                Transform old = transformField;
                var rt = (RectTransform)Attach(type);
                rt.TakeOver(old);
                components.Remove(rt);
                components[components.IndexOf(old)] = rt;
                old.destroyed = true;
                transformField = rt;
                return rt;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return transformField;
            }
            foreach (RequireComponent rc in addRequired ? type.GetCustomAttributes(typeof(RequireComponent), true) : Array.Empty<object>())
            {
                foreach (Type req in new[] { rc.m_Type0, rc.m_Type1 })
                {
                    if (req != null && GetComponent(req) == null)
                    {
                        AddComponent(req);
                    }
                }
            }
            Component c = Attach(type);
            if (c is MonoBehaviour mb)
            {
                MonoBehaviour.Live.Add(mb);
                if (!underConstruction && activeInHierarchy)
                {
                    mb.Activate();
                }
            }
            return c;
        }

        private Component Attach(Type type)
        {
            GameObject prev = Component.constructing;
            Component.constructing = this;
            try
            {
                var c = (Component)Activator.CreateInstance(type, true);
                components.Add(c);
                return c;
            }
            finally
            {
                Component.constructing = prev;
            }
        }

        private static void CheckType(Type t)
        {
            if (!t.IsInterface && !typeof(Component).IsAssignableFrom(t))
            {
                throw new ArgumentException($"GetComponent requires that the requested component '{t.Name}' derives from MonoBehaviour or Component or is an interface.");
            }
        }

        private IEnumerable<T> Own<T>()
        {
            CheckType(typeof(T));
            return components.OfType<T>().Where(c => !((Component)(object)c).destroyed);
        }

        public T GetComponent<T>() => Own<T>().FirstOrDefault();

        public Component GetComponent(Type type)
        {
            CheckType(type);
            return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>() => Own<T>().ToArray();

        private IEnumerable<GameObject> Below(bool includeInactive) =>
            transformField.Tree(includeInactive).Select(t => t.gameObject).Where(g => includeInactive || g.activeInHierarchy);

        public T GetComponentInChildren<T>(bool includeInactive = false) =>
            Below(includeInactive).SelectMany(g => g.Own<T>()).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Below(includeInactive).SelectMany(g => g.Own<T>()).ToArray();

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform t = transformField; t != null; t = t.parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    T c = t.gameObject.GetComponent<T>();
                    if (c != null)
                    {
                        return c;
                    }
                }
            }
            return default;
        }

        /// <summary>Finds an active object by name, or by path ("A/B", "/Root/B").</summary>
        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in All)
            {
                if (go.destroyed || go.name != parts[0] || !go.activeInHierarchy || rooted && go.transform.parent != null)
                {
                    continue;
                }
                Transform t = go.transform;
                for (int i = 1; i < parts.Length && t != null; i++)
                {
                    t = t.children.FirstOrDefault(c => c.name == parts[i] && c.gameObject.activeSelf);
                }
                if (t != null)
                {
                    return t.gameObject;
                }
            }
            return null;
        }
    }
}
