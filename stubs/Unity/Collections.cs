// Stand-in for Unity.Collections (Unity package): NativeArray over a managed array, Allocator, ReadOnly.
using System;

namespace Unity.Collections
{
    /// <summary>Allocation kinds (all are managed memory here).</summary>
    public enum Allocator
    {
        Persistent = 4
    }

    /// <summary>An array shared by all copies of the struct (jobs write into the caller's data).</summary>
    public struct NativeArray<T> : IDisposable where T : struct
    {
        private T[] items;

        public NativeArray(int length, Allocator allocator)
        {
            items = new T[length];
        }

        public bool IsCreated => items != null;

        public int Length => items?.Length ?? 0;

        public T this[int index]
        {
            get => Items[index];
            set => Items[index] = value;
        }

        private T[] Items => items ?? throw new ObjectDisposedException("The NativeArray has been deallocated, it is not allowed to access it");

        public void Dispose()
        {
            if (items == null)
            {
                throw new InvalidOperationException("The NativeArray can not be Disposed because it was not allocated with a valid allocator.");
            }
            items = null;
        }
    }

    /// <summary>Marks job data the job only reads.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class ReadOnlyAttribute : Attribute
    {
    }
}
