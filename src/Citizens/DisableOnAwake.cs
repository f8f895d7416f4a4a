/*
 * Deactivates its own GameObject as soon as it awakes, so the object starts hidden in play.
 */
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class DisableOnAwake : MonoBehaviour
    {
        void Awake()
        {
            gameObject.SetActive(false);
        }
    }
}
