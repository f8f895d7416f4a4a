/*
 * A charge that blows up when its OwnerBuilding is destroyed. It listens to the building-destroyed
 * callback and calls Detonate only for its own building. Detonate fires the UnityEvent, shows the
 * particle objects, hides the decorations and may play a destruction sound. It then damages the
 * flags that TNTRange has collected in Flags.
 */
using System.Collections.Generic;
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.Managers.SoundManager;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering.Universal;

namespace SoltaVex.Citizens
{
    public class TNT : MonoBehaviour
    {
        public Building OwnerBuilding;
        /// <summary>
        /// The damage type is found by this name through DataManager at detonation time.
        /// </summary>
        public string DamageType = "Fire";
        public float DamageDealt;
        public List<Flag> Flags = new List<Flag>();
        public bool DamagePlayerUnits;
        public List<AudioClip> DestructionSound;
        public AudioSource AudioSource;
        public UnityEvent Event;

        public List<GameObject> ParticleParent;

        public List<GameObject> DecorationParent;
        
        void Start()
        {
            ActionsManager.instance.Buildings.OnDestroyBuildingCallback += CheckDetonate;
        }

        void CheckDetonate(Building building)
        {
            if (building == OwnerBuilding)
            {
                Detonate();
            }
        }

        public void Detonate()
        {
            Event?.Invoke();
            
            foreach (var gm in ParticleParent)
            {
                gm.SetActive(true);
            }
            
            foreach (var gm in DecorationParent)
            {
                gm.SetActive(false);
            }
            
            // The sound plays only when an AudioSource is set and at least one clip exists;
            // otherwise the rest of the detonation still runs.
            if (AudioSource && DestructionSound.Count > 0)
            {
                SoundManager.Instance.Play(DestructionSound.GetRandomElement(), ref AudioSource, false);
            }


            foreach (Flag flag in Flags)
            {
                // Skips the owner building's own flag so the blast doesn't damage the building it
                // belongs to; the null checks let this work when either one is missing.
                if (OwnerBuilding != null && OwnerBuilding.BuildingFlag != null && flag == OwnerBuilding.BuildingFlag)
                {
                    continue;
                }
                
                if (flag != null && flag.IsAlive)
                {
                    // Dead or null flags still in the list are skipped; each hit passes a null
                    // source.
                    flag.TakeDamage(DamageDealt, null, DataManager.Instance.GetDamageType(DamageType));
                }
            }
        }
    }
}
