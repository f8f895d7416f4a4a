/*
 * Lets flags of the player's civilisation replenish while they are inside this trigger, by setting
 * CanReplenish on entry. Leaving the trigger clears CanReplenish for any flag, whether or not it
 * was added.
 */
using SoltaVex.Citizens.Buildings;
using System.Collections.Generic;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class ReplenishmentArea : MonoBehaviour
	{
		[SerializeField]
        private List<Flag> _nearbyFlags = new List<Flag>();

        public Building Building;

		private void OnTriggerEnter(Collider other)
		{
			var flag = other.GetComponent<Flag>();
			if (flag == null) return;

            if (!_nearbyFlags.Contains(flag) && flag.OwnerPlayer.OwnerCivilisation.IsPlayer)
			{
                flag.CanReplenish = true;
                _nearbyFlags.Add(flag);
			}
		}

		private void OnTriggerExit(Collider other)
		{
			var flag = other.GetComponent<Flag>();
			if (flag != null)
			{
                flag.CanReplenish = false;
                _nearbyFlags.Remove(flag);
			}
		}
    }
}
