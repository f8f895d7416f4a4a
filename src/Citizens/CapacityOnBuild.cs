/*
 * Raises the storage capacity of one resource as a building levels up, and takes it back when the
 * building is destroyed. Awake subscribes both handlers to the shared ActionsManager building
 * events, and OnDestroy removes them. Each handler ignores events for any building other than the
 * assigned one.
 */
using UnityEngine;
using SoltaVex.Citizens.Resources;
using SoltaVex.Citizens.Buildings;
using System.Linq;
using System.Collections.Generic;

namespace SoltaVex.Citizens
{
	public class CapacityOnBuild : MonoBehaviour
	{
		public Building Building;
        public ResourceStorage Resource;

		[System.Serializable]
		public class OnBuild
		{
			public int Level;
			public int Increase;
		}

		public List<OnBuild> OnBuilds = new List<OnBuild>();

		void Awake()
		{
            ActionsManager.instance.Buildings.OnUpgradedBuildingCallback += OnBuiltBuildingCallback;
            ActionsManager.instance.Buildings.OnDestroyBuildingCallback += OnDestroyBuildingCallback;
		}

		/// <summary>
		/// Callback to sent when the building is destroyed
		/// </summary>
		/// <param name="building">Destroyed building</param>
		private void OnDestroyBuildingCallback(Building building)
		{
			if (Building != building)
				return;

			// Reverses every increase granted up to the current level: with entries for level 1
			// (+5) and level 2 (+10), destroying a level 2 building changes capacity by -15.
			foreach (var item in OnBuilds.Where(n => n.Level <= building.Level))
			{
				ResourcesManager.instance.ChangeStorageCapacity(Resource, -item.Increase);
			}
		}

		/// <summary>
		/// Callback to sent when a building is built
		/// </summary>
		/// <param name="building">Currently built building</param>
		private void OnBuiltBuildingCallback(Building building)
		{
			if (Building != building)
			{
				return;
			}

            // Only an entry for exactly the new level applies; reaching a level without one
            // changes nothing.
            OnBuild onBuildData = OnBuilds.FirstOrDefault(n => n.Level == building.Level);
            if (onBuildData == null)
                return;

            ResourcesManager.instance.ChangeStorageCapacity(Resource, onBuildData.Increase);
		}

		private void OnDestroy()
		{
			ActionsManager.instance.Buildings.OnUpgradedBuildingCallback -= OnBuiltBuildingCallback;
			ActionsManager.instance.Buildings.OnDestroyBuildingCallback -= OnDestroyBuildingCallback;
		}
	}
}
