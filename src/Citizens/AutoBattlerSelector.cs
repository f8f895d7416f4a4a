/*
 * Publishes the most recently awoken instance through the static Instance field and holds no other
 * state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.Citizens
{
    public class AutoBattlerSelector : MonoBehaviour
    {
        public static AutoBattlerSelector Instance;

        public void Awake()
        {
            Instance = this;
        }
    }
}
