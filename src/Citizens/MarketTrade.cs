/*
 * Holds two actions. One adds a fixed Amount of a Resource through ResourcesManager. The other
 * copies CaravanMultiplier onto the CaravanHandler singleton when one exists.
 */
using SoltaVex.Citizens.Resources;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class MarketTrade : MonoBehaviour
    {
        public Resource Resource;
        public int Amount;
        public double CaravanMultiplier = 1.2f;

        public void AddResource()
        {
            ResourcesManager.instance.AddResource(Resource, Amount,"",true);
        }

        public void SetCaravanMultiplier()
        {
            if (CaravanHandler.Instance != null)
            {
                CaravanHandler.Instance.CaravanMultiplier = CaravanMultiplier;    
            }
        }
    }
}
