/*
 * Keeps the Parent flag's UnitsInMeleeRange list current and applies charge effects to enemies
 * that newly enter it. The object follows its parent every frame. After a short start delay it
 * runs an enemy scan every 0.2 s, using either the spatial grid or a physics overlap, as chosen
 * once by Spatial. In spatial mode it also keeps the parent's SpatialGrid entry in step with its
 * movement and removes that entry when destroyed. Player-tagged flags look only for AI-tagged
 * ones, and AI-tagged flags look only for player-tagged ones. Every newly detected enemy goes to
 * HitCharge, which handles knockback against small units and bracing against braced ones.
 */
using System.Collections.Generic;
using DamageNumbersPro;
using SoltaVex.Citizens.LocalizationSystem;
using SoltaVex.Citizens.Managers.VisualEffectsManager;
using SoltaVex.Citizens.Troops;
using UnityEngine;
using SoltaVex.Citizens.Battlefield.Units;
using System.Linq;

namespace SoltaVex.Citizens
{
    public class MeleeRange : MonoBehaviour
    {
        /// <summary>
        /// Inside this class the name Debug refers to this bool, so log calls here must spell out
        /// UnityEngine.Debug.
        /// </summary>
        public bool Debug = false;
        /// <summary>
        /// DelayedStart reads this once, so changing it later does not switch the scanning mode.
        /// </summary>
        public bool Spatial = true;
        public Flag Parent;
        private Transform _cachedTransform;


        // Start is called before the first frame update
        void Start()
        {
            _cachedTransform = transform;
            // Invoke looks up DelayedStart by name, so renaming that method stops all scanning and
            // grid registration.
            Invoke("DelayedStart", 0.1f);
        }

        private void DelayedStart()
        {
            // previousPosition is still the default zero vector at this point, so the removal
            // targets the cell at the origin before the parent is added at its real position.
            ForceUpdateGridPosition();

            if (Spatial)
            {
                // Scans run every 0.2 s but grid updates only every 0.4 s, so a scan may work from
                // a cell position that is one update old.
                InvokeRepeating("CheckCollisionsSpatial", 0f, 0.2f);
                InvokeRepeating("UpdateGridPositionRoutine", 0f, 0.4f);
                SpatialGrid.Instance.AddToGrid(Parent, Parent.CachedTransform.position);
                previousPosition = Parent.CachedTransform.position;
            }
            else
            {
                InvokeRepeating("CheckCollisionsPhysics", 0f, 0.2f);
            }
        }

        // Update is called once per frame
        private void Update()
        {
            // Keeping this object on the parent lets UpdateGridPositionRoutine measure the
            // parent's movement through transform.position.
            _cachedTransform.position = Parent.CachedTransform.position;
        }

        private Vector3 previousPosition;
        private Vector2Int currentGridPos;

        /// <summary>
        /// Re-files the parent in the grid only after it has moved more than 1 unit from where it
        /// was last registered. Smaller moves keep the old cell and the old currentGridPos, which
        /// CheckCollisionsSpatial scans around.
        /// </summary>
        void UpdateGridPositionRoutine()
        {
            if (Vector3.Distance(previousPosition, transform.position) > 1f)
            {
                SpatialGrid.Instance.RemoveFromGrid(Parent, previousPosition);
                SpatialGrid.Instance.AddToGrid(Parent, Parent.CachedTransform.position);
                previousPosition = Parent.CachedTransform.position;
                currentGridPos = SpatialGrid.Instance.GetGridPosition(Parent.CachedTransform.position);
            }
        }

        // Manually updates the grid position
        public void ForceUpdateGridPosition()
        {
            // Unlike the periodic routine, this moves the grid entry no matter how far the parent
            // has moved.
            SpatialGrid.Instance.RemoveFromGrid(Parent, previousPosition);
            SpatialGrid.Instance.AddToGrid(Parent, Parent.CachedTransform.position);
            previousPosition = Parent.CachedTransform.position;
            currentGridPos = SpatialGrid.Instance.GetGridPosition(Parent.CachedTransform.position);
        }

        private void OnDestroy()
        {
            CancelInvoke("CheckCollisionsSpatial");
            CancelInvoke("UpdateGridPositionRoutine");
            // Removal uses previousPosition because that is the position under which the parent
            // was last added.
            SpatialGrid.Instance.RemoveFromGrid(Parent, previousPosition);
        }

        private void CheckCollisionsPhysics()
        {
            // Only AttackRange is used as the radius here; unlike the spatial check, no unit radii
            // are added.
            float radius = Parent.BaseStats.AttackRange;
            Vector3 position = Parent.transform.position;

            int layerMask = LayerMask.GetMask("Agent", "BurrowAgent", "FlyingAgent");

            Collider[] colliders = Physics.OverlapSphere(position, radius, layerMask);
            // Dead or destroyed entries are dropped first, so Contains and the final pruning see
            // only live flags.
            Parent.UnitsInMeleeRange.RemoveAll(n => n == null || n.IsAlive == false);

            foreach (Collider collider in colliders)
            {
                if (Parent.CompareTag("PlayerUnit") && collider.CompareTag("AiUnit"))
                {
                    var otherFlag = collider.GetComponent<Flag>();
                    if (otherFlag != null)
                    {
                        // A player flag engages a flying enemy only if it flies itself or fights
                        // with missiles. The AI branch below has no such limit.
                        if ((Parent.UnitStats.Flying == true
                             || otherFlag.UnitStats.Flying == false
                             || Parent.UnitStats.CombatType == CombatType.Missile))
                        {
                            if (!Parent.UnitsInMeleeRange.Contains(otherFlag))
                            {
                                Parent.UnitsInMeleeRange.Add(otherFlag);
                                // HitCharge fires only when a flag is first added, not on every
                                // tick it stays in range.
                                HitCharge(otherFlag);
                            }
                        }
                    }
                }
                else if (Parent.CompareTag("AiUnit") && collider.CompareTag("PlayerUnit"))
                {
                    var otherFlag = collider.GetComponent<Flag>();
                    if (otherFlag != null)
                    {
                        if (!Parent.UnitsInMeleeRange.Contains(otherFlag))
                        {
                            Parent.UnitsInMeleeRange.Add(otherFlag);
                            HitCharge(otherFlag);
                        }
                    }
                }
            }

            // Flags whose colliders are no longer in the overlap are dropped, so enemies that
            // leave range disappear from the list.
            Parent.UnitsInMeleeRange.RemoveAll(flag => !colliders.Contains(flag.GetComponent<Collider>()));
        }

        private void CheckCollisionsSpatial()
        {
            float radius = Parent.BaseStats.AttackRange;
            Vector3 position = Parent.transform.position;

            // Rebuilt from scratch each tick; flags already in range last tick do not trigger
            // HitCharge again.
            var previousInRange = new List<Flag>(Parent.UnitsInMeleeRange);
            Parent.UnitsInMeleeRange.Clear();

            // Calculate the radius of the calling flag's sub-units
            float callingFlagRadius = Parent.GetRadius(Parent.CachedTransform.position);

            // The cell reach covers AttackRange only. For example, a range of 5 with cellSize 4
            // gives 2, so a 5×5 block of cells centred on currentGridPos is scanned.
            int cellsToCheck = Mathf.CeilToInt(radius / SpatialGrid.Instance.cellSize);

            for (int x = -cellsToCheck; x <= cellsToCheck; x++)
            {
                for (int y = -cellsToCheck; y <= cellsToCheck; y++)
                {
                    Vector2Int cell = currentGridPos + new Vector2Int(x, y);

                    // Cells with no key in the grid hold no flags and are skipped.
                    if (SpatialGrid.Instance.grid.ContainsKey(cell))
                    {
                        foreach (Flag flag in SpatialGrid.Instance.grid[cell])
                        {
                            if (Parent.CompareTag("PlayerUnit") && flag.CompareTag("AiUnit"))
                            {
                                var parent2D = new Vector2(position.x, position.z);
                                var target2D = new Vector2(flag.CachedTransform.position.x, flag.CachedTransform.position.z);
                                var inRange = false;

                                // Against a building, a non-missile attacker measures 3D distance
                                // to the nearest point on the building's collider and adds only
                                // its own radius. Missile attackers and non-building targets use
                                // the centre-to-centre rule instead.
                                if (flag.UnitStats.IsBuilding && Parent.UnitStats.CombatType != CombatType.Missile)
                                {
                                    inRange = Vector3.Distance(Parent.CachedTransform.position, flag.Collider.ClosestPoint(Parent.CachedTransform.position)) <= radius + callingFlagRadius;
                                }
                                else
                                {
                                    // This compares the centre distance in the XZ plane, ignoring
                                    // height, against range plus both radii. For example, range 2,
                                    // own radius 1.5 and target radius 1 give 4.5, so a target 4
                                    // units away counts as in range.
                                    var flagRadius = flag.GetRadius(Parent.CachedTransform.position);
                                    var inRangeTest = radius + callingFlagRadius + flagRadius;
                                    inRange = Vector2.Distance(parent2D, target2D) <= inRangeTest;
                                }


                                if (inRange)
                                {
                                    if ((Parent.UnitStats.Flying == true
                                     || flag.UnitStats.Flying == false
                                     || Parent.UnitStats.CombatType == CombatType.Missile))
                                    {
                                        // Contains stops the same flag from being added twice.
                                        // HitCharge runs only for flags missing from last tick's
                                        // snapshot.
                                        if (!Parent.UnitsInMeleeRange.Contains(flag))
                                        {
                                            Parent.UnitsInMeleeRange.Add(flag);
                                            if (!previousInRange.Contains(flag))
                                                HitCharge(flag);
                                        }
                                    }
                                }
                            }
                            else if (Parent.CompareTag("AiUnit") && flag.CompareTag("PlayerUnit"))
                            {
                                // Mirrors the player branch for AI flags, but without the flying
                                // restriction.
                                var parent2D = new Vector2(position.x, position.z);
                                var target2D = new Vector2(flag.CachedTransform.position.x, flag.CachedTransform.position.z);

                                var inRange = false;
                                if (flag.UnitStats.IsBuilding && Parent.UnitStats.CombatType != CombatType.Missile)
                                {
                                    inRange = Vector3.Distance(Parent.CachedTransform.position, flag.Collider.ClosestPoint(Parent.CachedTransform.position)) <= (radius + callingFlagRadius);
                                }
                                else
                                {
                                    var flagRadius = flag.GetRadius(Parent.CachedTransform.position);
                                    var inRangeTest = radius + callingFlagRadius + flagRadius;
                                    inRange = Vector2.Distance(parent2D, target2D) <= inRangeTest;
                                }

                                if (inRange)
                                {
                                    if (flag != null)
                                    {
                                        if (!Parent.UnitsInMeleeRange.Contains(flag))
                                        {
                                            Parent.UnitsInMeleeRange.Add(flag);
                                            if (!previousInRange.Contains(flag))
                                                HitCharge(flag);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

  

        /// <summary>
        /// Destroys only this range object; Unity then calls OnDestroy, which takes the parent out
        /// of the grid.
        /// </summary>
        public void Kill()
        {
            Destroy(gameObject);
        }

        /// <summary>
        /// Does nothing unless Parent has a "Charge" status effect. The two blocks below each test
        /// it separately, and a target with neither KWord_Small nor KWord_Brace is unaffected.
        /// </summary>
        private void HitCharge(Flag flag)
        {
            bool charged = Parent.StatusEffects.Any(n => n.Id == "Charge");

            if (charged)
            {
                // Knockback applies only to small targets without KWord_Brace; a small braced
                // target falls through to the bracing block instead.
                if (flag.UnitStats.KeyWords.Any(n => n == "KWord_Small"))
                {
                    if (flag.UnitStats.KeyWords.All(n => n != "KWord_Brace"))
                    {
                        var chargeTime = 4f;
                        // The parent strikes first, then the target is stunned for chargeTime.
                        // That is the same 4 s passed to each sub-unit's ResetCharge.
                        Parent.AttackEnemy(flag, true);
                        flag.AddStatusEffect(chargeTime, "Stunned", false, new List<float>());

                        foreach (var sub in flag.SubUnits)
                        {
                            // Dead sub-units and those already marked Charged are skipped, so
                            // overlapping charges do not start a second tween on the same
                            // sub-unit.
                            if (sub.Dead == false && sub.Charged == false)
                            {
                                var randomRange = Random.Range(3f, 7f);
                                var randomRangeZ = Random.Range(3f, 7f);
                                var time = 1f;
                                var pos = sub.transform.position;
                                sub.Charged = true;

                                sub.ResetCharge(chargeTime);

                                var distance =
                                    Mathf.Abs(Parent.CachedTransform.position.x -
                                              sub.CachedTransform.position.x);

                                var sideThreshold = 1f;

                                // The sign of the push always points away from the parent. For
                                // example, a parent at x=10 and a sub-unit at x=7 give a distance
                                // of 3, which is over the threshold, so the sub-unit slides 3–7
                                // units toward lower x over 1 s.
                                if (distance > sideThreshold) //only charge in 180 if distance greater than 1
                                {
                                    if (Parent.CachedTransform.position.x >
                                        sub.CachedTransform.position
                                            .x) //they always flip the same, so the flip is always know
                                    {
                                        randomRange = randomRange * -1f;
                                    }

                                    LeanTween.moveX(sub.gameObject, pos.x + randomRange, time)
                                        .setEase(LeanTweenType.easeOutQuad);
                                }
                                else
                                {
                                    if (Parent.CachedTransform.position.z > sub.CachedTransform.position.z)
                                    {
                                        randomRangeZ = randomRangeZ * -1f;
                                    }

                                    LeanTween.moveZ(sub.gameObject, pos.z + randomRangeZ, time)
                                        .setEase(LeanTweenType.easeOutQuad);
                                }
                            }
                        }
                    }
                }
            }

            if (charged)
            {
                if (flag.UnitStats.KeyWords.Any(n => n == "KWord_Brace"))
                {
                    // Bracing only reacts while the target is Fighting or Idle; in any other state
                    // nothing happens here and the parent keeps its charge.
                    if (flag.State == UnitState.Fighting || flag.State == UnitState.Idle)
                    {
                        var target = flag.UnitUi.SelfTransform;
                        // The "bracing" popup spawns 8 units above the target's UI anchor but then
                        // follows this object, which tracks the parent.
                        DamageNumber dNum = VisualEffectsManager.Instance.Lib.ChargePrefab.Spawn(target.position + new Vector3(0, 8, 0),LocalizationManager.instance.GetText("txt_bracing"));
                        dNum.enableFollowing = true;
                        dNum.followedTarget = transform;

                        // A large charger meeting an anti-large brace takes an immediate
                        // counter-attack. The 100% damage amplification mod is added just before
                        // that AttackEnemy call and removed right after it, so it spans only that
                        // call.
                        if (Parent.UnitStats.KeyWords.Any(n => n == "KWord_Large"))
                        {
                            if (flag.UnitStats.KeyWords.Any(n => n == "KWord_AntiLarge"))
                            {
                                var tempMod = new UnitAbilityModifier()
                                {
                                    Duration = 4f,
                                    Id = "AntiBraceBonus",
                                    AppliesToUnitWithKeyword = "ANY",
                                    ModType = ModifierType.DamageAmplification,
                                    DamageDealerKeyword = "ANY",
                                    Percentage = 100f,
                                    IsPermanent = false
                                };

                                flag.AddMod(tempMod);
                                flag.AttackEnemy(Parent, false);
                                flag.RemoveMod(tempMod);
                            }
                        }

                        // Any braced target in a valid state uses up the parent's charge, whether
                        // or not a counter-attack happened.
                        Parent.RemoveCharge();
                    }
                }
            }
        }
    }
}
