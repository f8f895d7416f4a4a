// Stand-in for Unity.Mathematics (Unity package): float3 and quaternion with their conversions to and from Vector3 and Quaternion.
using UnityEngine;

#pragma warning disable CS8981 // Unity.Mathematics names its types in lower case.

namespace Unity.Mathematics
{
    /// <summary>A vector of three floats.</summary>
    public struct float3
    {
        public float x;
        public float y;
        public float z;

        public float3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static float3 operator -(float3 a, float3 b) => new float3(a.x - b.x, a.y - b.y, a.z - b.z);

        public static implicit operator Vector3(float3 v) => new Vector3(v.x, v.y, v.z);
        public static implicit operator float3(Vector3 v) => new float3(v.x, v.y, v.z);
    }

    /// <summary>A rotation quaternion.</summary>
    public struct quaternion
    {
        private Quaternion q;

        public static readonly quaternion identity = new quaternion { q = Quaternion.identity };

        public static implicit operator Quaternion(quaternion v) => v.q;
        public static implicit operator quaternion(Quaternion v) => new quaternion { q = v };
    }
}
