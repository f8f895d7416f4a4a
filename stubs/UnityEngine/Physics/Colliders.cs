// Stand-in for UnityEngine (Unity physics module): colliders with world bounds; box, mesh and terrain colliders act as their world bounds box.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Base of the colliders: enabled, isTrigger, world bounds, closest point, the rigidbody it belongs to.</summary>
    public class Collider : Component
    {
        internal static readonly List<Collider> All = new List<Collider>();

        internal Collider()
        {
            All.Add(this);
        }

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>The Rigidbody on this object or a parent.</summary>
        public Rigidbody attachedRigidbody => gameObject.GetComponentInParent<Rigidbody>(true);

        /// <summary>World-space axis-aligned bounds.</summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        /// <summary>The point on or in the collider nearest to position (position itself when inside).</summary>
        public virtual Vector3 ClosestPoint(Vector3 position) => bounds.ClosestPoint(position);

        /// <summary>Ray (grown by radius) against the collider; no hit when the ray starts inside.</summary>
        internal virtual bool Cast(Ray ray, float radius, out float distance, out Vector3 normal)
        {
            Bounds b = bounds;
            b.size += Vector3.one * (2f * radius);
            return CastBox(b, ray, out distance, out normal);
        }

        /// <summary>Whether the two colliders touch (a sphere against the other's closest point, else bounds).</summary>
        internal bool Overlaps(Collider other)
        {
            if (other is SphereCollider s)
            {
                Vector3 c = s.WorldCenter;
                return (ClosestPoint(c) - c).sqrMagnitude <= s.WorldRadius * s.WorldRadius;
            }
            if (this is SphereCollider)
            {
                return other.Overlaps(this);
            }
            return bounds.Intersects(other.bounds);
        }

        internal static bool CastBox(Bounds b, Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            Vector3 min = b.min, max = b.max;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = Axis(ray.origin, axis), d = Axis(ray.direction, axis);
                float lo = Axis(min, axis), hi = Axis(max, axis);
                if (Mathf.Abs(d) < 1e-8f)
                {
                    if (o < lo || o > hi)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                if (t1 > t2)
                {
                    (t1, t2) = (t2, t1);
                }
                if (t1 > near)
                {
                    near = t1;
                    normal = WithAxis(Vector3.zero, axis, d > 0 ? -1f : 1f);
                }
                far = Mathf.Min(far, t2);
            }
            distance = near;
            return near <= far && near >= 0f;
        }

        private static float Axis(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;

        internal static Vector3 WithAxis(Vector3 v, int axis, float value) =>
            new Vector3(axis == 0 ? value : v.x, axis == 1 ? value : v.y, axis == 2 ? value : v.z);

        /// <summary>World bounds of a local box under the transform (all eight corners).</summary>
        internal Bounds WorldBox(Vector3 center, Vector3 size)
        {
            Vector3 min = Vector3.one * float.PositiveInfinity, max = Vector3.one * float.NegativeInfinity;
            for (int i = 0; i < 8; i++)
            {
                var corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
                Vector3 w = transform.TransformPoint(center + Vector3.Scale(corner, size));
                min = Vector3.Min(min, w);
                max = Vector3.Max(max, w);
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }
    }

    /// <summary>A box (center, size in local space); it acts as its world bounds box.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds => WorldBox(center, size);
    }

    /// <summary>A sphere (center in local space, radius scaled by the largest scale axis).</summary>
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal Vector3 WorldCenter => transform.TransformPoint(center);

        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }

        public override Bounds bounds => new Bounds(WorldCenter, Vector3.one * (2f * WorldRadius));

        public override Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 c = WorldCenter, d = position - c;
            float r = WorldRadius;
            return d.sqrMagnitude <= r * r ? position : c + d.normalized * r;
        }

        internal override bool Cast(Ray ray, float radius, out float distance, out Vector3 normal)
        {
            Vector3 c = WorldCenter, oc = ray.origin - c;
            float r = WorldRadius + radius;
            float b = Vector3.Dot(oc, ray.direction), q = oc.sqrMagnitude - r * r;
            float disc = b * b - q;
            distance = -b - MathF.Sqrt(Mathf.Max(disc, 0f));
            normal = (ray.GetPoint(distance) - c).normalized;
            return q > 0f && disc >= 0f && distance >= 0f;
        }
    }

    /// <summary>A capsule (center, radius, height, direction 0/1/2 = local X/Y/Z); casts use its bounds.</summary>
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        public override Bounds bounds
        {
            get
            {
                Vector3 size = WithAxis(Vector3.one * (2f * radius), direction, Mathf.Max(height, 2f * radius));
                return WorldBox(center, size);
            }
        }
    }

    /// <summary>A mesh collider: the world bounds box of its mesh.</summary>
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }

        public override Bounds bounds => sharedMesh == null ? base.bounds : WorldBox(sharedMesh.bounds.center, sharedMesh.bounds.size);
    }

    /// <summary>A terrain collider: the box from the object's position spanning terrainData.size.</summary>
    public class TerrainCollider : Collider
    {
        public TerrainData terrainData { get; set; }

        public override Bounds bounds => terrainData == null ? base.bounds : WorldBox(terrainData.size * 0.5f, terrainData.size);
    }

    /// <summary>Terrain data: only its size (width, height, length).</summary>
    public class TerrainData : Object
    {
        public Vector3 size { get; set; } = new Vector3(1000f, 600f, 1000f);
    }
}
