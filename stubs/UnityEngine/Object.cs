// Stand-in for UnityEngine (Unity engine core): Object, Component, Behaviour, ScriptableObject, Resources (loaded assets) and object cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Base of engine objects; compares equal to null once destroyed.</summary>
    public class Object
    {
        private static int nextId;

        [NonSerialized] private readonly int id = ++nextId;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] private string objectName = "";

        public virtual string name
        {
            get => objectName;
            set => objectName = value ?? "";
        }

        public int GetInstanceID() => id;

        public override string ToString() => $"{name} ({GetType().FullName})";
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => id;

        private static bool IsNull(Object o) => o is null || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        /// <summary>Destroys the object at the end of the frame (or after t seconds of scaled time).</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (!IsNull(obj))
            {
                EngineLoop.QueueDestroy(obj, t);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj))
            {
                EngineLoop.DestroyNow(obj);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is GameObject g ? g : (target as Component)?.gameObject;
            if (go == null)
            {
                return;
            }
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.ownScene = SceneManagement.SceneManager.DontDestroyScene;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object =>
            FindObjectsOfType(typeof(T), includeInactive).Cast<T>().ToArray();

        /// <summary>All live GameObjects or enabled components of the type on active GameObjects.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T), false).Cast<T>().ToArray();

        private static Object[] FindObjectsOfType(Type type, bool includeInactive)
        {
            var found = new List<Object>();
            foreach (GameObject go in GameObject.All)
            {
                if (go.destroyed || !includeInactive && !go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                foreach (Component c in go.components)
                {
                    if (!c.destroyed && type.IsInstanceOfType(c) && (includeInactive || c is not Behaviour b || b.enabled))
                    {
                        found.Add(c);
                    }
                }
            }
            return found.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, null);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)Cloner.Clone(original, parent, worldPositionStays, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Cloner.Clone(original, null, false, (position, rotation));

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Cloner.Clone(original, parent, false, (position, rotation));
    }

    /// <summary>Something attached to a GameObject.</summary>
    public class Component : Object
    {
        [NonSerialized] internal static GameObject constructing;
        [NonSerialized] private readonly GameObject owner;

        protected Component()
        {
            owner = constructing;
        }

        public GameObject gameObject => owner;
        public Transform transform => owner.transform;

        public override string name
        {
            get => owner.name;
            set => owner.name = value;
        }

        public string tag
        {
            get => owner.tag;
            set => owner.tag = value;
        }

        public bool CompareTag(string t) => owner.CompareTag(t);
        public T GetComponent<T>() => owner.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => owner.TryGetComponent(out component);
        public T[] GetComponents<T>() => owner.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => owner.GetComponentInParent<T>(includeInactive);
    }

    /// <summary>A component that can be enabled and disabled.</summary>
    public class Behaviour : Component
    {
        [NonSerialized] private bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value)
                {
                    return;
                }
                isEnabled = value;
                if (this is MonoBehaviour mb && gameObject.activeInHierarchy && mb.awoken)
                {
                    if (value)
                    {
                        mb.Enable();
                    }
                    else
                    {
                        mb.Send(MonoBehaviour.Msg.OnDisable);
                    }
                }
            }
        }

        public bool isActiveAndEnabled => isEnabled && gameObject.activeInHierarchy && (this is not MonoBehaviour mb || mb.awoken);
    }

    /// <summary>A data asset object; Awake and OnEnable run on creation.</summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            // Like the engine, a type without a parameterless constructor is made without one.
            var so = (ScriptableObject)(type.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(type, true)
                : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type));
            so.Wake();
            // Only assets made by CreateInstance join this list, and
            // Resources.FindObjectsOfTypeAll reads nothing else. In this stub that call finds no
            // GameObjects, no components and no Instantiate clones of a ScriptableObject, while
            // Unity's returns every loaded object of the type.
            Made.Add(so);
            return so;
        }

        /// <summary>Every ScriptableObject made since the last reset (the loaded assets).</summary>
        internal static readonly List<ScriptableObject> Made = new List<ScriptableObject>();

        internal void Wake()
        {
            foreach (string m in new[] { "Awake", "OnEnable" })
            {
                MethodInfo mi = MonoBehaviour.FindMethod(GetType(), m, typeof(ScriptableObject));
                EngineLoop.Call(mi, this, null);
            }
        }
    }

    /// <summary>Access to loaded assets.</summary>
    public static class Resources
    {
        /// <summary>Every live asset (ScriptableObject) of the type, in the order they were made.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => ScriptableObject.Made.OfType<T>().Where(o => o).ToArray();
    }

    /// <summary>Clones objects and trees following the serialisation rules.</summary>
    internal static class Cloner
    {
        private static readonly Dictionary<Type, FieldInfo[]> FieldCache = new Dictionary<Type, FieldInfo[]>();
        private static readonly Assembly EngineAssembly = typeof(Object).Assembly;

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, (Vector3 p, Quaternion r)? place)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (original is ScriptableObject || !(original is GameObject || original is Component))
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                (copy as ScriptableObject)?.Wake();
                return copy;
            }
            GameObject srcGo = original as GameObject ?? ((Component)original).gameObject;
            GameObject root = CloneTree(srcGo, map);
            foreach (KeyValuePair<object, object> pair in map.ToArray())
            {
                if (pair.Key is Component c && c is not Transform)
                {
                    CopyFields(c, pair.Value, map);
                    if (c is Behaviour b)
                    {
                        ((Behaviour)pair.Value).enabled = b.enabled;
                    }
                }
            }
            root.name = srcGo.name + "(Clone)";
            Transform t = root.transform;
            if (parent != null)
            {
                t.SetParent(parent, worldPositionStays);
            }
            if (place.HasValue)
            {
                t.position = place.Value.p;
                t.rotation = place.Value.r;
            }
            root.ownScene = SceneManagement.SceneManager.TargetScene;
            root.FinishConstruction();
            return (Object)map[original];
        }

        private static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, true);
            map[src] = go;
            go.layer = src.layer;
            go.tag = src.tag;
            go.activeSelfField = src.activeSelf;
            Transform st = src.transform;
            if (st is RectTransform)
            {
                go.AddComponent(typeof(RectTransform));
            }
            go.transform.CopyLocal(st);
            map[st] = go.transform;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                map[c] = go.AddComponent(c.GetType(), false);
            }
            foreach (Transform child in st.children)
            {
                GameObject cc = CloneTree(child.gameObject, map);
                cc.transform.SetParentRaw(go.transform);
            }
            return go;
        }

        private static FieldInfo[] Fields(Type type)
        {
            lock (FieldCache)
            {
                if (FieldCache.TryGetValue(type, out FieldInfo[] fields))
                {
                    return fields;
                }
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                {
                    bool engine = t.Assembly == EngineAssembly;
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || typeof(Delegate).IsAssignableFrom(f.FieldType) && !engine)
                        {
                            continue;
                        }
                        if (engine || (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly)
                        {
                            list.Add(f);
                        }
                    }
                }
                return FieldCache[type] = list.ToArray();
            }
        }

        private static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            bool engine = src.GetType().Assembly == EngineAssembly;
            foreach (FieldInfo f in Fields(src.GetType()))
            {
                object v = f.GetValue(src);
                if (CopyValue(v, map, engine || f.DeclaringType.Assembly == EngineAssembly, out object copy))
                {
                    f.SetValue(dst, copy);
                }
            }
        }

        /// <summary>Copies one field value; false when the value is not serialised (the clone keeps its own).</summary>
        private static bool CopyValue(object v, Dictionary<object, object> map, bool engine, out object copy)
        {
            copy = v;
            if (v is Delegate d && d.Target is Object target && map.TryGetValue(target, out object clone))
            {
                // A listener on an object of the cloned tree calls the clone, as persistent listeners do.
                copy = Delegate.CreateDelegate(d.GetType(), clone, d.Method);
                return true;
            }
            // A null field is copied as null, even when its type is a plain [Serializable] class.
            // Unity's serializer does not keep null for such a class, and gives the clone a new
            // default instance instead.
            if (v == null || v is string || v.GetType().IsValueType || v is Delegate || v is Type)
            {
                return true;
            }
            if (v is Object o)
            {
                copy = map.TryGetValue(o, out object m) ? m : o;
                return true;
            }
            Type t = v.GetType();
            if (v is Array arr)
            {
                var na = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++)
                {
                    CopyValue(arr.GetValue(i), map, engine, out object e);
                    na.SetValue(e, i);
                }
                copy = na;
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v)
                {
                    CopyValue(item, map, engine, out object e);
                    nl.Add(e);
                }
                copy = nl;
                return true;
            }
            if (t.Assembly == EngineAssembly || !engine && (t.Attributes & TypeAttributes.Serializable) != 0 && !(t.Namespace ?? "").StartsWith("System"))
            {
                // A plain [Serializable] object reached twice maps to one copy here, so shared
                // references and cycles survive the clone. Unity's serializer writes these classes
                // by value, so the clone gets separate copies.
                if (map.TryGetValue(v, out object done))
                {
                    copy = done;
                    return true;
                }
                object n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                    ? Activator.CreateInstance(t, true)
                    : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                map[v] = n;
                CopyFields(v, n, map);
                copy = n;
                return true;
            }
            return engine;
        }
    }
}
