/*
 * Holds a Flag and a damage value, and adds a Take Damage entry to the component's context menu.
 */
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class FlagDebug : MonoBehaviour
    {
        public Flag Flag;
        public float Damage;
        [ContextMenu("Take Damage")]
        public void TakeDamage()
        {
        }
    }
}
