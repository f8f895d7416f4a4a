// Stand-in for Unity.Burst (Unity package): the BurstCompile marker (code runs as plain C#).
using System;

namespace Unity.Burst
{
    /// <summary>Marks a job for the Burst compiler; no effect here.</summary>
    [AttributeUsage(AttributeTargets.Struct | AttributeTargets.Class | AttributeTargets.Method)]
    public sealed class BurstCompileAttribute : Attribute
    {
    }
}
