/*
 * Marker component with no behaviour of its own; its Start and Update do nothing.
 */
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class EnemyInfluenceSphere : MonoBehaviour
    {
        void Start()
        {
        
        }

        void Update()
        {
        
        }
    }   
}
