using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    /// <summary>
    /// What a scene file would hold, made in code: objects by path, serialized fields by name,
    /// and the engine serializer's defaults (lists, [Serializable] classes, views for UI fields).
    /// </summary>
    public static class Kit
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>
        /// The object at a path ("Canvas/MainMenu"), made with its parents when missing.
        /// </summary>
        public static GameObject Obj(string path)
        {
            string[] parts = path.Split('/');
            Transform parent = null;
            GameObject go = null;
            foreach (string part in parts)
            {
                Transform found = parent == null ? Roots.FirstOrDefault(r => r != null && r.name == part)?.transform : parent.Find(part);
                if (found == null)
                {
                    go = new GameObject(part);
                    if (parent != null)
                    {
                        go.transform.SetParent(parent, false);
                    }
                    else
                    {
                        // Roots wake when the whole scene is made (Wake), after their data is set.
                        go.SetActive(false);
                        Roots.Add(go);
                    }
                    found = go.transform;
                }
                go = found.gameObject;
                parent = found;
            }
            return go;
        }

        /// <summary>
        /// Roots made by the scene being built.
        /// </summary>
        public static readonly List<GameObject> Roots = new List<GameObject>();

        /// <summary>
        /// Wakes the scene's roots in order, as a scene load does once all data is in place.
        /// </summary>
        public static void Wake()
        {
            foreach (GameObject root in Roots.ToList())
            {
                if (root != null)
                {
                    root.SetActive(true);
                }
            }
            Roots.Clear();
        }

        /// <summary>
        /// Adds a component on the object at a path, filled with the serializer's defaults and
        /// the given field values (an anonymous object: field name = value). Views made for it go
        /// inside the child named by `inside` (the panel its code shows and hides) when given.
        /// </summary>
        public static T Add<T>(string path, object values = null, string inside = null) where T : Component
        {
            GameObject go = Obj(path);
            return Fill(go.GetComponent<T>() ?? go.AddComponent<T>(), values, inside);
        }

        /// <summary>
        /// A UI object: the object at a path with a RectTransform.
        /// </summary>
        public static GameObject Ui(string path)
        {
            GameObject go = Obj(path);
            if (go.GetComponent<RectTransform>() == null)
            {
                go.AddComponent<RectTransform>();
            }
            return go;
        }

        /// <summary>
        /// Sets fields by name, public or private, on the type or its bases.
        /// </summary>
        public static T Set<T>(T target, object values)
        {
            if (values == null)
            {
                return target;
            }
            foreach (PropertyInfo p in values.GetType().GetProperties())
            {
                FieldInfo f = Field(target.GetType(), p.Name) ?? throw new MissingFieldException(target.GetType().Name, p.Name);
                f.SetValue(target, Convert(p.GetValue(values), f.FieldType));
            }
            return target;
        }

        static object Convert(object value, Type type)
        {
            if (value is IList list && !type.IsInstanceOfType(value) && type.IsGenericType)
            {
                var typed = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                {
                    typed.Add(item);
                }
                return typed;
            }
            if (value is IList arr && type.IsArray && !type.IsInstanceOfType(value))
            {
                Array a = Array.CreateInstance(type.GetElementType(), arr.Count);
                for (int i = 0; i < arr.Count; i++)
                {
                    a.SetValue(arr[i], i);
                }
                return a;
            }
            return value;
        }

        static FieldInfo Field(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Fields);
                if (f != null)
                {
                    return f;
                }
            }
            return null;
        }

        /// <summary>
        /// The serializer's defaults, then the given values. Lists, arrays and [Serializable]
        /// classes are never null; a null field of an engine or UI type gets a child view named
        /// after the field (inside the child named `inside`, when given).
        /// </summary>
        public static T Fill<T>(T target, object values = null, string inside = null)
        {
            Set(target, values);
            for (Type t = target.GetType(); t != null && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsStatic || f.IsInitOnly || f.GetValue(target) != null || !(f.IsPublic || f.IsDefined(typeof(SerializeField))))
                    {
                        continue;
                    }
                    object made = Default(f.FieldType, target as Component, f.Name, inside);
                    if (made != null)
                    {
                        f.SetValue(target, made);
                    }
                }
            }
            return target;
        }

        static readonly Dictionary<Type, Type> Concrete = new Dictionary<Type, Type>
        {
            { typeof(TMP_Text), typeof(TextMeshProUGUI) },
            { typeof(Graphic), typeof(Image) },
            { typeof(Selectable), typeof(Button) },
            { typeof(Renderer), typeof(MeshRenderer) },
        };

        /// <summary>
        /// Kinds that a scene wires on purpose only (they catch rays, render or move).
        /// </summary>
        static readonly Type[] Wired = { typeof(Collider), typeof(Camera), typeof(Rigidbody) };

        static object Default(Type type, Component owner, string name, string inside)
        {
            if (type == typeof(string))
            {
                return "";
            }
            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(type);
            }
            if (type == typeof(Material))
            {
                return new Material((Shader)null);
            }
            if (type == typeof(Sprite))
            {
                return Blank.Sprite;
            }
            if (owner != null && type == typeof(GameObject))
            {
                return Child(owner, name, inside);
            }
            if (owner != null && typeof(Component).IsAssignableFrom(type) && type.Assembly == typeof(GameObject).Assembly)
            {
                Type make = Concrete.TryGetValue(type, out Type c) ? c : type;
                if (make.IsAbstract || Wired.Any(w => w.IsAssignableFrom(make)))
                {
                    return null;
                }
                GameObject child = Child(owner, name, inside);
                if (make == typeof(Transform))
                {
                    return child.transform;
                }
                return child.GetComponent(make) ?? child.AddComponent(make);
            }
            if (!typeof(UnityEngine.Object).IsAssignableFrom(type) && type.IsClass && type.IsDefined(typeof(SerializableAttribute)) && type.GetConstructor(Type.EmptyTypes) != null && !typeof(Delegate).IsAssignableFrom(type))
            {
                return Fill(Activator.CreateInstance(type));
            }
            return null;
        }

        static GameObject Child(Component owner, string name, string inside = null)
        {
            Transform parent = inside != null && name != inside ? Child(owner, inside).transform : owner.transform;
            Transform existing = parent.Find(name);
            if (existing != null)
            {
                return existing.gameObject;
            }
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            if (owner.GetComponent<RectTransform>() != null)
            {
                go.AddComponent<RectTransform>();
            }
            return go;
        }

        /// <summary>
        /// A data asset with the serializer's defaults and the given values.
        /// </summary>
        public static T Asset<T>(string name, object values = null) where T : ScriptableObject
        {
            T asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            return Fill(asset, values);
        }
    }

    /// <summary>
    /// Blank art: the placeholders that stand where the game's art would be.
    /// </summary>
    public static class Blank
    {
        public static readonly Sprite Sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
    }
}
