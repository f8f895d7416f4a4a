/*
 * A spawned projectile that shrinks to nothing over ScaleTime and then destroys itself. Init takes
 * its settings from the spawner. On a collision it looks for a Building under the hit object's
 * root. Unbuilt buildings are passed through while DestroyBuildings is set; otherwise, with
 * KillProjectileOnHit, the fireball shrinks away in half a second and stops reacting to further
 * hits.
 */
using System.Collections.Generic;
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Managers.SoundManager;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class Fireball : MonoBehaviour
    {
        public float ScaleTime = 6f;

        public List<string> DestroyRawMaterialIds = new List<string>();
        public List<string> IgnoreRawMaterialIds = new List<string>(); // Completely ignore/invulnerable to these raw materials
        public bool DestroyBuildings = true;
        public bool DestroyTownhall;
        public bool KillProjectileOnHit;

        bool alreadyHit;

        // Start is called before the first frame update
        void Start()
        {
            LeanTween.scale(gameObject, new Vector3(0f, 0f, 0f), ScaleTime)
                .setOnComplete(() => Die());
        }

        public void Init
         (List<string> rawMaterialIds
         , bool destroyBuildings
         , bool destroyTownhall
         , List<string> ignoreRawMaterialIds
         , bool killProjectileOnHit
         )
        {
            DestroyRawMaterialIds = rawMaterialIds;
            DestroyBuildings = destroyBuildings;
            DestroyTownhall = destroyTownhall;
            IgnoreRawMaterialIds = ignoreRawMaterialIds;
            KillProjectileOnHit = killProjectileOnHit;
        }

        private void Die()
        {
            Destroy(gameObject);
        }

        void OnCollisionEnter(Collision collision)
        {
            if (alreadyHit && KillProjectileOnHit)
                return;

            // Going to the root and searching its children finds the building even when one of its
            // child colliders was hit.
            var parentGO = collision.collider.gameObject.transform.root;

            var building = parentGO.GetComponentInChildren<Building>();

            if(building != null && DestroyBuildings && !building.IsBuilt)
            {
                // The ignored collider pair stays in effect, so the fireball keeps passing through
                // that part of the building.
                Physics.IgnoreCollision(GetComponent<Collider>(), collision.collider, true);
                return;
            }
            else if (KillProjectileOnHit)
            {
                alreadyHit = true;
                // Stops the ScaleTime shrink, so only the short 0.5 s tween scales the object and
                // calls Die.
                LeanTween.cancel(gameObject);
                LeanTween.scale(gameObject, new Vector3(0f, 0f, 0f), 0.5f).setOnComplete(() => Die());
            }
        }
    }
}
