using UnityEngine;

namespace SoltaVex.Citizens
{
    /// <summary>
    /// Destroys its GameObject delay seconds after Start. The timer starts in Start, so delay can
    /// be set right after AddComponent.
    /// </summary>
    public class DelayedDestroy : MonoBehaviour
    {
        public float delay;

        void Start()
        {
            Destroy(gameObject, delay);
        }
    }
}
