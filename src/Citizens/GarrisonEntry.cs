/*
 * Trigger at a garrison entrance that reports arriving flags to ActionsManager along with its
 * parent Garrisonable, but only for flags whose current order is GoToGarrison.
 */
using UnityEngine;


namespace SoltaVex.Citizens
{
    public class GarrisonEntry : MonoBehaviour
    {
        public Garrisonable GarrisonableParent;

        private void OnTriggerEnter(Collider other)
        {
            var flag = other.GetComponent<Flag>();
                
            if (flag != null && flag.CurrentOrder == "GoToGarrison")
            {
                ActionsManager.instance.Units.CallGarrisonableEntranceFlagEnter(GarrisonableParent, flag);
            }

        }
    }
}
