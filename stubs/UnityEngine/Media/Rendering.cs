// Stand-in for UnityEngine (Unity engine core): Shader, Material, Mesh, MeshFilter and renderers; blank placeholders that keep their properties, no drawing.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    /// <summary>Named values (shader properties, animator parameters) kept in a list so clones get their own copy.</summary>
    internal sealed class PropertyTable
    {
        private List<KeyValuePair<string, object>> entries = new List<KeyValuePair<string, object>>();

        internal T Get<T>(string name, T fallback)
        {
            int i = entries.FindIndex(e => e.Key == name);
            return i >= 0 && entries[i].Value is T v ? v : fallback;
        }

        internal void Set(string name, object value)
        {
            entries.RemoveAll(e => e.Key == name);
            entries.Add(new KeyValuePair<string, object>(name, value));
        }

        internal PropertyTable Copy() => new PropertyTable { entries = new List<KeyValuePair<string, object>>(entries) };
    }

    /// <summary>A shader: property ids and global values.</summary>
    public class Shader : Object
    {
        private static readonly List<string> Ids = new List<string>();
        private static readonly PropertyTable Globals = new PropertyTable();

        /// <summary>A stable id per property name.</summary>
        public static int PropertyToID(string name)
        {
            int i = Ids.IndexOf(name);
            if (i < 0)
            {
                Ids.Add(name);
                i = Ids.Count - 1;
            }
            return i;
        }

        internal static string IdToName(int id) => Ids[id];

        public static void SetGlobalFloat(string name, float value) => Globals.Set(name, value);
    }

    /// <summary>A material: shader, keywords and property values (kept, not drawn).</summary>
    public class Material : Object
    {
        private PropertyTable values = new PropertyTable();

        private Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            values = source.values.Copy();
        }

        public Shader shader { get; set; }

        /// <summary>The main colour ("_Color").</summary>
        public Color color
        {
            get => values.Get("_Color", Color.white);
            set => values.Set("_Color", value);
        }

        public void SetFloat(string name, float value) => values.Set(name, value);

        public void SetColor(string name, Color value) => values.Set(name, value);

        public void SetColor(int nameID, Color value) => SetColor(Shader.IdToName(nameID), value);

        public void EnableKeyword(string keyword) => values.Set("keyword:" + keyword, true);
    }

    /// <summary>Primitive kinds of mesh indices.</summary>
    public enum MeshTopology
    {
        Triangles = 0
    }

    /// <summary>Mesh geometry: vertices, indices and their bounds.</summary>
    public class Mesh : Object
    {
        private Vector3[] vertices = Array.Empty<Vector3>();
        private int[] indices = Array.Empty<int>();

        public IndexFormat indexFormat { get; set; }

        /// <summary>Local bounds of the vertices.</summary>
        public Bounds bounds { get; private set; }

        public void SetVertices(List<Vector3> inVertices)
        {
            vertices = inVertices.ToArray();
            if (vertices.Length == 0)
            {
                bounds = default;
                return;
            }
            Vector3 min = vertices[0], max = vertices[0];
            foreach (Vector3 v in vertices)
            {
                min = Vector3.Min(min, v);
                max = Vector3.Max(max, v);
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        public void SetIndices(int[] indices, MeshTopology topology, int submesh) => this.indices = indices;
    }

    /// <summary>Holds the mesh of an object.</summary>
    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    /// <summary>Base of renderers: enabled and materials (reading material or materials makes this renderer's own copies, as in Unity).</summary>
    public class Renderer : Component
    {
        private Material[] shared = Array.Empty<Material>();
        private bool instanced;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get => shared.Length > 0 ? shared[0] : null;
            set
            {
                shared = new[] { value };
                instanced = false;
            }
        }

        public Material material
        {
            get => materials.Length > 0 ? shared[0] : null;
            set => sharedMaterial = value;
        }

        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    shared = Array.ConvertAll(shared, m => m == null ? null : new Material(m) { name = m.name + " (Instance)" });
                    instanced = true;
                }
                return (Material[])shared.Clone();
            }
        }
    }

    /// <summary>Draws a mesh (placeholder).</summary>
    public class MeshRenderer : Renderer
    {
    }

    /// <summary>Draws a sprite (placeholder): sprite, color, size.</summary>
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public Vector2 size { get; set; }
    }
}
