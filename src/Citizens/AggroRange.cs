/*
 * Keeps a list of opposing units within the parent flag's aggro radius, refreshed on a timer that
 * Start launches. With Spatial set it scans SpatialGrid cells every 0.4 seconds and measures
 * distance on the XZ plane; otherwise it runs a physics sphere overlap on the agent layers every
 * 0.2 seconds. Only PlayerUnit against AiUnit tag pairs count as opposing, and readers get the
 * list through FlagsInRange, which first prunes dead or destroyed entries.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class AggroRange : MonoBehaviour
    {
        /// <summary>
        /// Must be set before Start, which reads its cached transform; its tag decides which side
        /// counts as the enemy.
        /// </summary>
        public Flag Parent;
        public bool Spatial = true;
        private Transform _cachedTransform;
        
        [SerializeField] private List<Flag> _flagsInRange = new List<Flag>();

        public List<Flag> FlagsInRange
        {
            get
            {
                // Pruning on read drops units that died between scans, since the list is only
                // rebuilt on the timer.
                _flagsInRange.RemoveAll(n => n == null || !n.IsAlive);
                return _flagsInRange;
            }
        }

        void Start()
        {
            _cachedTransform = Parent.CachedTransform;
            _flagsInRange = new List<Flag>();
            
            // Spatial is read only here, so changing it after Start does not switch the scan mode.
            if (Spatial)
            {
                InvokeRepeating("CheckCollisionsSpatial", 0.0f, 0.4f);
            }
            else
            {
                InvokeRepeating("CheckCollisionsPhysics", 0.0f, 0.2f);
            }
        }

        private void OnDestroy()
        {
            CancelInvoke("CheckCollisionsSpatial");
        }

        public void Kill()
        {
            Destroy(gameObject);
        }

        private void CheckCollisionsPhysics()
        {
            float radius = Parent.CurrentLevelData.AggroRange;
            Vector3 center = Parent.CachedTransform.position;

            // Define allowed layers for aggro detection
            int layerMask = LayerMask.GetMask("Agent", "BurrowAgent", "FlyingAgent");

            // Check if any colliders from the valid layers overlap with the sphere
            Collider[] hitColliders = Physics.OverlapSphere(center, radius, layerMask);
            // The list is rebuilt from scratch each scan, so units that left the sphere drop out.
            _flagsInRange.Clear();

            foreach (var hitCollider in hitColliders)
            {
                Flag flag = hitCollider.GetComponent<Flag>();

                // A flag with the same tag as the parent, or with neither tag, is ignored.
                if (flag && Parent.CompareTag("PlayerUnit") && hitCollider.CompareTag("AiUnit"))
                {
                    _flagsInRange.Add(flag);
                }
                else if (flag && Parent.CompareTag("AiUnit") && hitCollider.CompareTag("PlayerUnit"))
                {
                    _flagsInRange.Add(flag);
                }
            }
        }

        void CheckCollisionsSpatial()
        {
            float radius = Parent.CurrentLevelData.AggroRange;
            Vector3 center = Parent.CachedTransform.position;

            // Clear current aggro list
            _flagsInRange.Clear();

            // Check nearby grid cells within the radius
            int gridRadius = Mathf.CeilToInt(radius / SpatialGrid.Instance.cellSize);
            // Covers a square of cells around the parent's cell; for example radius 10 with
            // cellSize 4 gives gridRadius 3, a 7 by 7 block, and the exact distance test below
            // trims the corners.
            for (int x = -gridRadius; x <= gridRadius; x++)
            {
                for (int z = -gridRadius; z <= gridRadius; z++)
                {
                    Vector2Int gridPosition = SpatialGrid.Instance.GetGridPosition(center) + new Vector2Int(x, z);

                    // Check if the grid cell exists and retrieve flags
                    if (SpatialGrid.Instance.grid.ContainsKey(gridPosition))
                    {
                        foreach (var flag in SpatialGrid.Instance.grid[gridPosition])
                        {
                            // Height is ignored, so units above or below within the horizontal
                            // radius still count.
                            var myPosition = new Vector2(center.x, center.z);
                            var otherPosition = new Vector2(flag.CachedTransform.position.x, flag.CachedTransform.position.z);
                            
                            if (Vector2.Distance(myPosition, otherPosition) <= radius)
                            {
                                if (Parent.CompareTag("PlayerUnit") && flag.CompareTag("AiUnit"))
                                {
                                    // Keeps a flag listed once even if it turns up more than once
                                    // across the scanned cells.
                                    if (!_flagsInRange.Contains(flag))
                                    {
                                        _flagsInRange.Add(flag);
                                    }
                                }
                                else if (Parent.CompareTag("AiUnit") && flag.CompareTag("PlayerUnit"))
                                {
                                    if (!_flagsInRange.Contains(flag))
                                    {
                                        _flagsInRange.Add(flag);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
