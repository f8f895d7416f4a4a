/*
 * Switches a Flag between surface and underground movement by how far it is from its destination,
 * checking once per second. CheckPos measures that distance and calls GoUnderground or
 * GoOverground, which swap the AIPath graph, RVO layers, ground mask and GameObject layer
 * together. surfaceLayer carries the GameObject layer across a burrow so surfacing can restore it,
 * and BurrowedOnce plus the unit stats decide whether a unit may burrow again.
 */
using UnityEngine;
using Pathfinding;
using Pathfinding.RVO;

namespace SoltaVex.Citizens
{
    public class BurrowComponent : MonoBehaviour
    {
        public Flag Parent;
        public bool UnderGround;
        public GameObject UndergroundParticle;
        public bool BurrowedOnce;
        private int surfaceLayer;

        void Start()
        {
            // CheckPos is called by name, first one second after Start and then every second, so
            // renaming it silently stops the burrow checks.
            InvokeRepeating("CheckPos", 1f, 1f);
        }

        private void CheckPos()
        {
            // Distance uses only X and Z, so height differences, such as a burrowed unit sitting
            // below its target, do not count.
            Vector2 currentPosition = new Vector2(Parent.CachedTransform.position.x, Parent.CachedTransform.position.z);
            Vector2 targetPosition = new Vector2(Parent.Target.x, Parent.Target.z);
            if(Parent.ObjectTarget != null)
            {
                targetPosition.x = Parent.ObjectTarget.transform.position.x;
                targetPosition.y = Parent.ObjectTarget.transform.position.z;
            }
            float distance = Vector2.Distance(targetPosition, currentPosition);
            if (UnderGround)
            {
                int layerMask = 1 << 8;
                RaycastHit hit;
                // While underground, each check spawns a particle where a ray cast from 100 units
                // above hits layer 8; with no prefab or no hit, no particle is spawned.
                if (UndergroundParticle && Physics.Raycast(Parent.CachedTransform.position + new Vector3(0, 100, 0), Parent.CachedTransform.TransformDirection(Vector3.down), out hit, Mathf.Infinity, layerMask))
                {
                    GameObject particle = Instantiate(UndergroundParticle, hit.point, Parent.CachedTransform.rotation);
                }
            }
            // At exactly 12 neither branch runs; for example, 15 while on the surface leads to a
            // burrow and 5 while underground leads to surfacing.
            if (Parent.IsAlive && distance > 12f)
            {
                if (UnderGround)
                {
                    return;
                }
                // && binds tighter than ||, so this is true on a first burrow or whenever
                // CanReBurrow is set.
                if (!BurrowedOnce || BurrowedOnce && Parent.UnitStats.CanReBurrow)
                {
                    GoUnderground();
                }
            }
            else if (Parent.IsAlive && distance < 12f && UnderGround)
            {
                GoOverground();
            }
        }



        public void GoUnderground()
        {
            int layerMask = 1 << 8;
            RaycastHit hit;
            // Nothing changes unless a ray cast from 2 units above the unit hits layer 8.
            if (Physics.Raycast(Parent.CachedTransform.position + new Vector3(0, 2f, 0), Parent.CachedTransform.TransformDirection(Vector3.down), out hit, Mathf.Infinity, layerMask))
            {
                Parent.AIPath.pathfindingSettings.graphMask.value = GraphMask.FromGraphName("Burrow Graph");
                // Saving only while on the surface stops a repeat call from overwriting the stored
                // layer with 16.
                if (!UnderGround) surfaceLayer = Parent.gameObject.layer;
                Parent.gameObject.layer = 16;

                Parent.AIPath.rvoSettings.layer = RVOLayer.Layer17;
                Parent.AIPath.rvoSettings.collidesWith = RVOLayer.Layer17;
                UnderGround = true;
                Parent.AIPath.groundMask = 1 << 17;
                ActionsManager.instance.Units.CallonUnitBurrow(Parent);
                BurrowedOnce = true;
            }
        }

        public void GoOverground()
        {
            int layerMask = 1 << 8;
            RaycastHit hit;
            if (Physics.Raycast(Parent.CachedTransform.position + new Vector3(0, 100, 0), Parent.CachedTransform.TransformDirection(Vector3.down), out hit, Mathf.Infinity, layerMask))
            {
                Parent.AIPath.pathfindingSettings.graphMask.value = GraphMask.FromGraphName("Main Ground");
                // Eases the unit to 2 units above the hit point over 0.3 seconds instead of
                // snapping it there.
                LeanTween.move(Parent.gameObject, hit.point + new Vector3(0, 2f, 0), .3f);
                Parent.gameObject.layer = surfaceLayer;

                Parent.AIPath.rvoSettings.layer = RVOLayer.Layer4;
                Parent.AIPath.rvoSettings.collidesWith = RVOLayer.Layer4;
                UnderGround = false;
                // -1 sets every bit, so ground checks see all layers again.
                Parent.AIPath.groundMask = -1;
            }
        }

        
    }
}
