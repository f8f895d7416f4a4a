using UnityEngine;

namespace SoltaVex.Citizens
{
    /// <summary>
    /// Extension methods on GameObject.
    /// </summary>
    public static class GameObjectExtensions
    {
        /// <summary>
        /// Destroys the component of type T if the object has one; Destroy takes effect at the end
        /// of the frame.
        /// </summary>
        public static void RemoveComponent<T>(this GameObject go) where T : Component
        {
            T component = go.GetComponent<T>();
            if (component != null)
            {
                Object.Destroy(component);
            }
        }
    }
}
