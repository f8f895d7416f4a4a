/*
 * IncreaseWater plays a random flood sound and eases the Water object's height to TargetAmount
 * over one second. It then destroys every building in BuildingsManager whose position lies below
 * the water surface. Without Water it does nothing.
 */
using System.Collections.Generic;
using SoltaVex.Citizens.Managers.SoundManager;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class Flood : MonoBehaviour
    {
        public GameObject Water;
        public float TargetAmount;

        public List<AudioClip> FloodSound = new List<AudioClip>();

        public void IncreaseWater()
        {
            if (Water != null)
            {
                SoundManager.Instance.RandomSoundEffect(FloodSound);
                LeanTween.moveY(Water, TargetAmount, 1f)
                    .setEaseInQuad()
                    .setOnComplete(() => DestroyBuildings());
            }
        }

        private void DestroyBuildings()
        {
            var affectedBuildings = SoltaVex.Citizens.Managers.BuildingsManager.instance.CurrentBuildingsScripts;
            List<SoltaVex.Citizens.Buildings.Building> listOfDeadBuildings = new List<SoltaVex.Citizens.Buildings.Building>();

            foreach (var building in affectedBuildings)
            {
                var height = building.gameObject.transform.position.y;

                // Compares the building's origin: with water at y 3, a building at y 2 is
                // destroyed and one at exactly 3 survives.
                if (height < Water.transform.position.y)
                {
                    listOfDeadBuildings.Add(building);
                }
            }

            // Destroying after the scan means the manager's list is not being enumerated while
            // DestroyBuilding runs.
            foreach (var building in listOfDeadBuildings)
            {
                building.DestroyBuilding();
            }
        }
    }
}
