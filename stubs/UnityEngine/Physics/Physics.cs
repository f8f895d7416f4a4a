// Stand-in for UnityEngine (Unity physics module): Physics queries with layer masks, triggers, plain rigidbody motion, LayerMask, RaycastHit, Collision.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Scene queries (raycasts, sphere casts, overlaps) and the per-step trigger and collision messages.</summary>
    public static class Physics
    {
        /// <summary>All layers but "Ignore Raycast".</summary>
        internal const int DefaultRaycastLayers = ~(1 << 2);
        private const int AllLayers = -1;

        private static readonly HashSet<(Collider, Collider)> Ignored = new HashSet<(Collider, Collider)>();
        private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        /// <summary>
        /// Gravity is a fixed constant in this stub, unlike Unity, where Physics.gravity is a
        /// settable property.
        /// </summary>
        private static readonly Vector3 Gravity = new Vector3(0f, -9.81f, 0f);

        static Physics()
        {
            EngineLoop.Resetting += () =>
            {
                Ignored.Clear();
                touching.Clear();
                Collider.All.Clear();
                Rigidbody.All.Clear();
                Camera.All.Clear();
                Camera.ResetMouse();
            };
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Cast(ray, 0f, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) => Cast(ray, 0f, out hitInfo, maxDistance, layerMask);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
            Cast(new Ray(origin, direction), 0f, out hitInfo, maxDistance, layerMask);

        /// <summary>Sweeps a sphere along the ray (colliders grown by the radius) and reports the nearest hit.</summary>
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
            Cast(ray, radius, out hitInfo, maxDistance, layerMask);

        /// <summary>Colliders (triggers too) touching or inside the sphere.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius) => OverlapSphere(position, radius, AllLayers);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) =>
            Live().Where(c => InMask(c, layerMask) && (c.ClosestPoint(position) - position).sqrMagnitude <= radius * radius).ToArray();

        /// <summary>Stops collisions and trigger messages between two colliders (or lets them happen again).</summary>
        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (ignore)
            {
                Ignored.Add(Key(collider1, collider2));
            }
            else
            {
                Ignored.Remove(Key(collider1, collider2));
            }
        }

        private static (Collider, Collider) Key(Collider a, Collider b) => a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);

        private static bool InMask(Collider c, int mask) => (mask & (1 << c.gameObject.layer)) != 0;

        /// <summary>Enabled colliders on active objects.</summary>
        internal static List<Collider> Live()
        {
            Collider.All.RemoveAll(c => c.destroyed);
            return Collider.All.FindAll(c => c.enabled && c.gameObject.activeInHierarchy);
        }

        private static bool Cast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float best = maxDistance;
            bool found = false;
            foreach (Collider c in Live())
            {
                if (InMask(c, layerMask) && c.Cast(ray, radius, out float d, out Vector3 normal) && d <= best)
                {
                    best = d;
                    found = true;
                    Vector3 centre = ray.GetPoint(d);
                    hitInfo = new RaycastHit { point = radius > 0f ? c.ClosestPoint(centre) : centre, normal = normal, distance = d, collider = c };
                }
            }
            return found;
        }

        /// <summary>One physics step (called by EngineLoop after FixedUpdate): moves rigidbodies, then sends trigger and collision messages.</summary>
        internal static void Simulate()
        {
            float dt = Time.fixedDeltaTime;
            List<Collider> live = Live();
            var now = new HashSet<(Collider, Collider)>();
            Rigidbody.All.RemoveAll(b => b.destroyed);
            foreach (Rigidbody body in Rigidbody.All.Where(b => !b.isKinematic && b.gameObject.activeInHierarchy).ToList())
            {
                Move(body, dt, live, now);
            }
            var entered = new List<(Collider, Collider)>();
            Bounds[] box = live.Select(c => c.bounds).ToArray();
            Rigidbody[] owner = live.Select(c => c.attachedRigidbody).ToArray();
            for (int i = 0; i < live.Count; i++)
            {
                if (!live[i].isTrigger)
                {
                    continue;
                }
                for (int j = 0; j < live.Count; j++)
                {
                    Collider t = live[i], o = live[j];
                    if (i == j || o.isTrigger && j < i || owner[i] == null && owner[j] == null || owner[i] != null && owner[i] == owner[j]
                        || !box[i].Intersects(box[j]) || Ignored.Contains(Key(t, o)) || (t is SphereCollider || o is SphereCollider) && !t.Overlaps(o))
                    {
                        continue;
                    }
                    (Collider, Collider) pair = Key(t, o);
                    if (now.Add(pair) && !touching.Contains(pair))
                    {
                        entered.Add(pair);
                    }
                }
            }
            HashSet<(Collider, Collider)> before = touching;
            touching = now;
            foreach ((Collider a, Collider b) in entered)
            {
                Send(a, b, "OnTriggerEnter");
            }
            foreach ((Collider a, Collider b) in now.Where(p => before.Contains(p) && (p.Item1.isTrigger || p.Item2.isTrigger)))
            {
                Send(a, b, "OnTriggerStay");
            }
            var alive = new HashSet<Collider>(live);
            foreach ((Collider a, Collider b) in before.Where(p => !now.Contains(p) && (p.Item1.isTrigger || p.Item2.isTrigger)))
            {
                // As in Unity, no exit message when a party was destroyed or disabled.
                if (alive.Contains(a) && alive.Contains(b))
                {
                    Send(a, b, "OnTriggerExit");
                }
            }
        }

        /// <summary>Gravity and velocity move the body; a move into a solid collider stops the body where it touches and is reported once as OnCollisionEnter (colliders it already overlapped do not block).</summary>
        private static void Move(Rigidbody body, float dt, List<Collider> live, HashSet<(Collider, Collider)> now)
        {
            if (body.useGravity)
            {
                body.velocity += Gravity * dt;
            }
            List<Collider> own = live.FindAll(c => c.attachedRigidbody == body && !c.isTrigger);
            Vector3 step = body.velocity * dt;
            if (step == Vector3.zero)
            {
                now.UnionWith(touching.Where(p => own.Contains(p.Item1) || own.Contains(p.Item2)));
                return;
            }
            Transform t = body.transform;
            Vector3 from = t.position;
            List<(Collider, Collider)> inside = Blocking(body, own, live, null);
            t.position = from + step;
            List<(Collider, Collider)> hits = Blocking(body, own, live, inside);
            if (hits.Count == 0)
            {
                return;
            }
            float free = 0f, blocked = 1f;
            for (int i = 0; i < 12; i++)
            {
                float mid = (free + blocked) * 0.5f;
                t.position = from + step * mid;
                if (Blocking(body, own, live, inside).Count == 0)
                {
                    free = mid;
                }
                else
                {
                    blocked = mid;
                }
            }
            t.position = from + step * free;
            // On any contact this stub stops the body entirely. In Unity the solver keeps the
            // motion along the contact surface and applies friction and bounce.
            body.velocity = Vector3.zero;
            // Only OnCollisionEnter is ever sent here. Unity also sends OnCollisionStay and
            // OnCollisionExit.
            foreach ((Collider a, Collider b) in hits)
            {
                if (now.Add((a, b)) && !touching.Contains((a, b)))
                {
                    Send(a, b, "OnCollisionEnter");
                }
            }
        }

        private static List<(Collider, Collider)> Blocking(Rigidbody body, List<Collider> own, List<Collider> live, List<(Collider, Collider)> except)
        {
            var hits = new List<(Collider, Collider)>();
            foreach (Collider mine in own)
            {
                foreach (Collider other in live)
                {
                    (Collider, Collider) pair = Key(mine, other);
                    if (!other.isTrigger && other.attachedRigidbody != body && !Ignored.Contains(pair) && except?.Contains(pair) != true && mine.Overlaps(other))
                    {
                        hits.Add(pair);
                    }
                }
            }
            return hits;
        }

        /// <summary>Sends a trigger or collision message to the scripts of both colliders (and of their rigidbodies' objects).</summary>
        private static void Send(Collider a, Collider b, string message)
        {
            bool collision = message.StartsWith("OnCollision");
            foreach ((Collider self, Collider other) in new[] { (a, b), (b, a) })
            {
                object arg = collision ? new Collision(other) : other;
                MonoBehaviour.Message(self.gameObject, message, arg);
                Rigidbody rb = self.attachedRigidbody;
                if (rb != null && rb.gameObject != self.gameObject)
                {
                    MonoBehaviour.Message(rb.gameObject, message, arg);
                }
            }
        }
    }

    /// <summary>Result of a raycast.</summary>
    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;

        /// <summary>The rigidbody's transform if the collider has one, else the collider's.</summary>
        public Transform transform => collider == null ? null : collider.attachedRigidbody != null ? collider.attachedRigidbody.transform : collider.transform;
    }

    /// <summary>Contact information passed to OnCollisionEnter.</summary>
    public class Collision
    {
        internal Collision(Collider other)
        {
            collider = other;
        }

        public Collider collider { get; }
        public GameObject gameObject => collider.gameObject;
    }

    /// <summary>A bit set of layers; layer names come from a table the host fills.</summary>
    [Serializable]
    public struct LayerMask
    {
        private static readonly string[] Names = new string[32];

        [SerializeField] private int m_Mask;

        static LayerMask()
        {
            Names[0] = "Default";
            Names[2] = "Ignore Raycast";
        }

        public int value
        {
            get => m_Mask;
            set => m_Mask = value;
        }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;

        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        /// <summary>Host: names a layer (as the project's tag and layer settings would).</summary>
        public static void SetLayerName(int layer, string name) => Names[layer] = name;

        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? Names[layer] ?? "" : "";

        public static int NameToLayer(string layerName) => Array.IndexOf(Names, layerName);

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }

    /// <summary>How AddForce changes the velocity (unit mass).</summary>
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1
    }

    /// <summary>A body moved by its velocity and gravity each physics step (no rotation, no bounce).</summary>
    public class Rigidbody : Component
    {
        internal static readonly List<Rigidbody> All = new List<Rigidbody>();

        public Rigidbody()
        {
            All.Add(this);
        }

        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;

        /// <summary>Force: velocity += force * fixed step; Impulse: velocity += force (mass 1). Kinematic bodies ignore forces.</summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (!isKinematic)
            {
                // The mass is taken as 1 in this stub. Unity divides the change by the body's mass
                // for both Force and Impulse.
                velocity += mode == ForceMode.Impulse ? force : force * Time.fixedDeltaTime;
            }
        }
    }
}
