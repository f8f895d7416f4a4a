/*
 * Component whose Start and BuildUpdate methods both have empty bodies.
 */
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class BuildingObstacle : MonoBehaviour
    {
        void Start()
        {

        }

        public void BuildUpdate()
        {
        }
    }
}
