/*
 * Inspector context-menu helper that forwards destroy, upgrade and build commands to the
 * referenced Building and logs each of its costs as resource name and amount. The build command
 * passes null as its argument.
 */
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.Resources;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class D_Building : MonoBehaviour
    {
        public Building Building;
        
        [ContextMenu("Destroy")]
        public void DestroyBuilding()
        {
            Building.DestroyBuilding();
        }
        [ContextMenu("Get Costs")]
        public void GetCosts()
        {
            foreach (var resourceAmount in Building.GetCosts())
            {
                Debug.Log(resourceAmount.Resource.Name + " " + resourceAmount.Amount);
            }
        }        
        [ContextMenu("Upgrade")]
        public void Upgrade()
        {
            Building.Upgrade();
        }
        [ContextMenu("Build")]
        public void Build()
        {
            Building.Build(null);
        }
    }
}
