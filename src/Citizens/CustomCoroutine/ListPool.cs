using System.Collections.Generic;

namespace SoltaVex.Citizens.CustomCoroutine
{
    /// <summary>
    /// A pool of generic Lists.
    /// </summary>
    public static class ListPool<T>
    {
        private static readonly ObjectPool<List<T>> _listPool = new ObjectPool<List<T>>();

        /// <summary>
        /// Take a List off the pool and return it.
        /// </summary>
        /// <returns>An empty List object off the pool.</returns>
        public static List<T> Get()
        {
            return _listPool.Get();
        }

        /// <summary>
        /// Return a List to the pool once it's finished with.
        /// </summary>
        /// <param name="toRelease">The List to return to the pool.</param>
        public static void Release(List<T> toRelease)
        {
            // Only the first element is type-checked; if it is IFlushable, every element is cast,
            // so the list must hold only IFlushable items.
            if (toRelease.Count > 0 && toRelease[0] is IFlushable)
            {
                foreach (var obj in toRelease)
                {
                    ((IFlushable)obj).Flush();
                }
            }
            // Clearing before pooling makes Get always hand out an empty list.
            toRelease.Clear();
            // Releasing the same list twice puts it on the stack twice, and two callers would then
            // share it.
            _listPool.Release(toRelease);
        }

        /// <summary>
        /// Return a List to the pool once it's finished with.
        /// Doesn't call Flush on existing objects in the list.
        /// </summary>
        /// <param name="toRelease">The List to return to the pool.</param>
        public static void ReleaseNoFlush(List<T> toRelease)
        {
            toRelease.Clear();
            _listPool.Release(toRelease);
        }
    }
}
