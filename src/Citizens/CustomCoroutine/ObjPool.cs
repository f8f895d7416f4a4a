namespace SoltaVex.Citizens.CustomCoroutine
{
#pragma warning disable 693
    internal static class ObjPool<T> where T : class, IFlushable, new()
    {
        private static readonly ObjectPool<T> _objPool = new ObjectPool<T>();

        public static T Get()
        {
            // The flushed flag is cleared here so the next Release of this object is accepted.
            var result = _objPool.Get();
            result.SetFlushed(false);
            return result;
        }

        public static void Release(T toRelease)
        {
            // There have been unexplained incidences where the object is in the pool twice.
            // This guarantees that it can only be added once.
            if (toRelease.GetFlushed())
            {
                return;
            }

            toRelease.SetFlushed(true);
            _objPool.Release(toRelease);
        }
    }

    /// <summary>
    /// LIFO stack with no size limit; a new T is made whenever it is empty.
    /// </summary>
    public class ObjectPool<T> where T : new()
    {
        private readonly System.Collections.Generic.Stack<T> _stack = new System.Collections.Generic.Stack<T>();

        public T Get()
        {
            return _stack.Count == 0 ? new T() : _stack.Pop();
        }

        public void Release(T element)
        {
            _stack.Push(element);
        }
    }
}
