/*
 * Heals the building owner's flags that stand in its trigger, once per second starting one second
 * after Start. The trigger only collects flags of the player's civilisation, and HealUnits skips
 * destroyed, dead or differently owned ones. Each healed flag gains a share of its level health
 * set by the building's level, and a flag whose health reaches HealthToNextUnit gains a sub-unit.
 */
using SoltaVex.Citizens.Buildings;
using SoltaVex.UI;
using System.Collections.Generic;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class HouseOfHealing : MonoBehaviour
	{
		[SerializeField]
        private List<Flag> _nearbyFlags = new List<Flag>();

        public Building Building;

        [Space(10)]
        public List<int> HealingPercentage = new List<int>() { 1, 2, 3 };

        public Sprite HealingIcon;

		private void Start()
		{
			InvokeRepeating(nameof(HealUnits), 1, 1);
		}

		public void HealUnits()
		{
			if (GameStateManager.Instance.Paused)
				return;

			// Building.Level indexes this list, so the default three entries cover levels 0 to 2.
			int healingPercentage = HealingPercentage[Building.Level];

            foreach (var flag in _nearbyFlags)
			{
                if (flag == null || !flag.IsAlive || flag.OwnerPlayer.OwnerCivilisation.Id != Building.Owner.Id)
					continue;

                if (flag.Health > 0 && flag.Health < flag.HealthToNextUnit)
				{
                    // With level health 200 and 2 percent, hpAdd is 4. Health may pass
                    // HealthToNextUnit, and the check below then adds the sub-unit in the same
                    // tick.
                    float hpAdd = (flag.CurrentLevelData.Health / 100f) * healingPercentage;

                    flag.Health += hpAdd;
                    if (UI_FloatingBarsManager.instance != null && hpAdd > 0)
                    {
                        UI_FloatingBarsManager.instance.CreateBar(HealingIcon, hpAdd.ToString("F0"), flag.CachedTransform.position, Color.green);
                    }
                    
                    ActionsManager.instance.Units.CallOnFlagAddHp(flag, healingPercentage);
				}

                if (flag.Health > 0 && flag.Health >= flag.HealthToNextUnit)
				{
					flag.AddSubUnit();
				}
			}
		}

		private void OnTriggerEnter(Collider other)
		{
			var flag = other.GetComponent<Flag>();
			if (flag == null)
                return;

            if (!_nearbyFlags.Contains(flag) && flag.OwnerPlayer.OwnerCivilisation.IsPlayer)
                _nearbyFlags.Add(flag);
		}

		private void OnTriggerExit(Collider other)
		{
			var flag = other.GetComponent<Flag>();
            if (flag != null)
                _nearbyFlags.Remove(flag);
		}
    }
}
