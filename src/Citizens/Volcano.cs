/*
 * Fires a burst of fireballs from SpawnPlace, from code or the Inspector's Spawn context menu.
 * Each Projectile copy gets this volcano's destruction settings through Fireball.Init, an upward
 * impulse of Strength with random sideways parts, and a random spawn sound. The projectile prefab
 * needs Fireball and Rigidbody components, as both are fetched without a null check.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Managers.SoundManager;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class Volcano : MonoBehaviour
    {
        public List<string> DestroyRawMaterialIds = new List<string>();
        public List<string> IgnoreRawMaterialIds = new List<string>(); // Completely ignore/invulnerable to these raw materials
        public bool DestroyBuildings = true;
        public bool DestroyTownhall;
        public bool KillProjectileOnHit;

        public GameObject Projectile;
        public GameObject SpawnPlace;
        public List<AudioClip> SpawnSound = new List<AudioClip>();

        public float Strength;
        public float MinXDiviation;
        public float MaxXDiviation;
        public float MinYDiviation;
        public float MaxYDiviation;

        public int MinimumProjectiles = 1;
        public int MaximumProjectiles = 3;


        [ContextMenu("Spawn")]
        public async void SpawnProjectile()
        {
            // The count is drawn once per eruption; the int Range excludes its upper bound, so one
            // is added to include MaximumProjectiles.
            int projectileCount = UnityEngine.Random.Range(MinimumProjectiles, MaximumProjectiles + 1);
            for (int i = 0; i < projectileCount; i++)
            {
                var instance = Instantiate(Projectile, SpawnPlace.transform.position, Quaternion.identity);

                instance.GetComponent<Fireball>().Init(
                    DestroyRawMaterialIds
                    , DestroyBuildings
                    , DestroyTownhall
                    , IgnoreRawMaterialIds
                    , KillProjectileOnHit
                );

                // The Y deviation range is used for the Z axis: with Strength 10 and both
                // deviation ranges -2 to 2, a shot might get the impulse (1.3, 10, -0.7).
                instance.GetComponent<Rigidbody>().AddForce(
                   new Vector3(UnityEngine.Random.Range(MinXDiviation, MaxXDiviation),
                                  Strength,
                                  UnityEngine.Random.Range(MinYDiviation, MaxYDiviation)),
                                  ForceMode.Impulse);

                SoundManager.Instance.RandomSoundEffect(SpawnSound);
                // As an async void method, the first await returns control to the caller; with
                // three projectiles, they leave at about 0, 50 and 100 ms.
                await Task.Delay(50);
            }
        }
    }
}
