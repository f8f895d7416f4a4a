/*
 * An add-on to an owning building, charged and built in two separate calls. TakeCosts deducts each
 * listed resource cost. Build grants AddAbilities to the building's flag, plays the optional
 * sound, adds itself to Owner.Upgrades and reveals the Activation objects.
 */
using System.Collections.Generic;
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.Managers.SoundManager;
using SoltaVex.Citizens.Resources;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class ExternalBuildingUpgrade : MonoBehaviour
    {
        public AudioClip BuildSound;
        public Building Owner;
        public string Id;
        public List<ResourceAmount> Costs;
        public List<ScriptableAbility> AddAbilities;

        public GameObject Activation;
        public GameObject StaticActivation;

        public void TakeCosts()
        {
            foreach (var c in Costs)
            {
                Debug.Log("take!");
                ResourcesManager.instance.TakeResource(c.Resource, c.Amount);
            }
        }

        public void Build()
        {
            foreach (var a in AddAbilities)
            {
                Owner.BuildingFlag.AddAbility(a, false, false);
            }

            if (BuildSound != null)
            {
                SoundManager.Instance.Play(BuildSound);
            }

            // Activation is dropped 5 units before being shown, then tweened back up 5 over one
            // second, so it rises into its starting height.
            Activation.transform.position = Activation.transform.position + new Vector3(0, -5, 0); 
            Owner.Upgrades.Add(this);
            Activation.SetActive(true);
            if (StaticActivation != null)
            {
                StaticActivation.SetActive(true);
            }
            LeanTween.moveY(Activation, Activation.transform.position.y+5, 1);
        }

        public List<ResourceAmount> GetCosts()
        {
            return Costs;
        }
    }
}
