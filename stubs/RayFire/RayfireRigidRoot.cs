// Stand-in for RayFire: the rigid root that turns prepared fragments into falling debris.
using UnityEngine;

namespace RayFire
{
    /// <summary>
    /// The root of prefractured fragments.
    /// </summary>
    public class RayfireRigidRoot : MonoBehaviour
    {
        /// <summary>
        /// Starts the fragments' simulation; the stand-in has no physics for them, so they stay in place.
        /// </summary>
        public void Initialize()
        {
        }
    }
}
