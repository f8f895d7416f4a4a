/*
 * Serializable pair of a prefab and its string Id, so Unity can edit and save it in the inspector.
 */
using UnityEngine;

namespace SoltaVex.Citizens
{
    [System.Serializable]
    public class SlotDefinition
    {
        public GameObject Prefab;
        public string Id;
    }
}
