/*
 * Registers a baked NavMeshData with the global NavMesh while enabled and removes it when
 * disabled. ReloadNavmesh swaps the registered instance for one placed at this object's position
 * plus Offset, with its rotation. OnEnable runs ReloadNavmesh once, so the data starts aligned.
 */
using UnityEngine;
using UnityEngine.AI;

namespace SoltaVex.Citizens
{
    public class NavmeshUpdater : MonoBehaviour
    {
        [SerializeField] 
        public NavMeshData m_NavMeshData;
        private NavMeshDataInstance m_NavMeshInstance;
        
        public Vector3 Offset;
        
        private void OnEnable()
        {
            m_NavMeshInstance = NavMesh.AddNavMeshData(m_NavMeshData);
            
            ReloadNavmesh();
        }

        private void OnDisable()
        {
            NavMesh.RemoveNavMeshData(m_NavMeshInstance);
        }

        [ContextMenu("Reload")]
        public void ReloadNavmesh()
        {
            
            
            // The old instance is removed before the data is added again, so the same data is not
            // registered twice.
            NavMesh.RemoveNavMeshData(m_NavMeshInstance);
            
            
            var mesh = gameObject.GetComponent<TerrainCollider>();

            m_NavMeshData.position = transform.position + Offset;
            m_NavMeshData.rotation = transform.rotation;
            m_NavMeshInstance = NavMesh.AddNavMeshData(m_NavMeshData);
        }
    }
}
