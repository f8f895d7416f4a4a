// Stand-in for UnityEngine (Unity asset bundle module): reads the stand-in's own plain bundle format, not Unity bundles.
// Format: a UTF-8 JSON array of objects {"name": string, "parent": string or null, "position": [x, y, z]}.
// Each entry becomes a blank GameObject (only a Transform) at that local position, under the earlier entry named
// "parent"; entries without a parent are the bundle's assets (what LoadAsset and LoadAllAssets return).
// Example: [{"name":"Hierarchy","parent":null,"position":[0,0,0]},{"name":"Spawn","parent":"Hierarchy","position":[5,0,2]}]
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>A loaded bundle: its assets are kept under an inactive root until Unload.</summary>
    public class AssetBundle : Object
    {
        private GameObject root;

        /// <summary>Reads a bundle; null (and an error logged) when the data is not a bundle of this format.</summary>
        public static AssetBundle LoadFromStream(Stream stream)
        {
            JArray entries;
            try
            {
                entries = JArray.Parse(new StreamReader(stream).ReadToEnd());
            }
            catch (JsonException e)
            {
                Debug.LogError("Failed to read data for the AssetBundle: " + e.Message);
                return null;
            }
            var bundle = new AssetBundle { root = new GameObject("AssetBundle") };
            bundle.root.SetActive(false);
            DontDestroyOnLoad(bundle.root);
            var made = new List<GameObject>();
            foreach (JToken e in entries)
            {
                var go = new GameObject((string)e["name"] ?? "GameObject");
                string parent = (string)e["parent"];
                GameObject p = string.IsNullOrEmpty(parent) ? bundle.root : made.FirstOrDefault(m => m.name == parent) ?? bundle.root;
                go.transform.SetParent(p.transform, false);
                float[] pos = e["position"]?.ToObject<float[]>() ?? new float[3];
                go.transform.localPosition = new Vector3(pos[0], pos[1], pos[2]);
                made.Add(go);
            }
            return bundle;
        }

        private IEnumerable<GameObject> Assets => root == null ? Enumerable.Empty<GameObject>() : root.transform.Cast<Transform>().Select(t => t.gameObject);

        public T LoadAsset<T>(string name) where T : Object => Assets.Where(g => g.name == name).Select(As<T>).FirstOrDefault(a => a != null);

        public T[] LoadAllAssets<T>() where T : Object => Assets.Select(As<T>).Where(a => a != null).ToArray();

        private static T As<T>(GameObject go) where T : Object => go as T ?? (typeof(Component).IsAssignableFrom(typeof(T)) ? go.GetComponent(typeof(T)) as T : null);

        /// <summary>Frees the bundle; objects instantiated from its assets stay.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (root != null)
            {
                Destroy(root);
                root = null;
            }
        }
    }
}
