/*
 * Holds an IgnorePlacables flag and a Set Applicators entry in the component's context menu.
 */
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class ObjectUtilities : MonoBehaviour
    {
        public bool IgnorePlacables;

        [ContextMenu("Set Applicators")]
        public void SetApplicators()
        {
        }
    }
}
