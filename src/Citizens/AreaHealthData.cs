/*
 * Serializable data for an area heal: Cast picks which flags qualify and Heal applies the amount
 * to each. The caster, the caster's own flags and enemy flags each have their own toggle. All
 * three are also gated by how long ago they were attacked, and the other flags must be within
 * _range of the caster. Heal computes a flat or percentile amount and caps health at
 * HealthToNextUnit. It can resurrect a subunit, and it shows a floating number for heals that stay
 * below that cap.
 */
using SoltaVex.Citizens.Enums;
using SoltaVex.UI;

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace SoltaVex.Citizens
{
    [Serializable]
    public class AreaHealthData : BaseAbilityData
    {
        [SerializeField]
        public bool _affectCaster = false;
        [SerializeField]
        public bool _affectEnemies = false;
        [SerializeField]
        public bool _affectFriends;

        [SerializeField]
        public int _affectFlagLimit = 0;
        [SerializeField]
        public float _range;
        [SerializeField]
        public float _minimumTimeSinceLastAttack;

        [SerializeField]
        public DataType _healType;
        [SerializeField]
        public bool _canResurrectSubunits = false;
        [SerializeField]
        public bool _maxHpOnResurrect = false;

        [SerializeField]
        public bool _showIconInBar = true;
        [SerializeField]
        public Sprite _overrideIcon;

        [SerializeField]
        public float _healValue;
        [SerializeField]
        public bool _healToNextUnit = false;

        [SerializeField]
        public Color _floatingBarColor;

        public void Cast(Flag caster, Vector3 position, Flag target, AbilityBase abilityBase)
        {
            var alliedUnits = new List<Flag>();
            var affected = 0;

            // The caster needs TimeSinceAttacked of at least the minimum. The other branches skip
            // on equality, so other flags need strictly more.
            if (_affectCaster && caster.TimeSinceAttacked >= _minimumTimeSinceLastAttack)
                Heal(caster, ref affected, abilityBase);

            if (_affectFriends)
            {
                foreach (var unit in caster.OwnerPlayer.OwnedFlags)
                {
                    // The caster is skipped here because it has its own toggle, and buildings are
                    // never healed through this branch.
                    if (unit == caster || unit.UnitStats.IsBuilding || unit.TimeSinceAttacked <= _minimumTimeSinceLastAttack) continue;

                    if (Vector3.Distance(unit.CachedTransform.position, caster.CachedTransform.position) <= _range)
                    {
                        Heal(unit, ref affected, abilityBase);
                    }
                }
            }

            if (_affectEnemies)
            {
                // Enemies are the flags of the first player that is not the caster's owner, so
                // only one opposing player is considered.
                var enemyUnits = NewBattlefield.Instance.Players.FirstOrDefault(n => n != caster.OwnerPlayer).OwnedFlags;

                foreach (var unit in enemyUnits)
                {
                    if (unit.TimeSinceAttacked <= _minimumTimeSinceLastAttack)
                        continue;

                    if (Vector3.Distance(unit.CachedTransform.position, caster.CachedTransform.position) <= _range)
                    {
                        Heal(unit, ref affected, abilityBase);
                    }
                }
            }
        }

        void Heal(Flag hitObject, ref int affected, AbilityBase abilityBase)
        {
            float value = _healValue;

            switch (_healType)
            {
                case DataType.Percentile:

                    affected++;

                    // The percentile heal is taken from current Health, then truncated, with a
                    // floor of 1. Health 300 at 10 gives 30. Health 5 at 10 truncates to 0, which
                    // is raised to 1.
                    value = hitObject.Health / 100 * _healValue;
                    value = (int)value;

                    if (value == 0)
                        value = 1;
                    break;
            }

            // Health is only raised when its whole part is below the threshold, and it is
            // truncated afterwards. The added-HP event reports the computed value even if it
            // overshoots.
            if ((int)hitObject.Health < (int)hitObject.HealthToNextUnit)
            {
                hitObject.Health += value;
                hitObject.Health = (int)hitObject.Health;

                ActionsManager.instance.Units.CallOnFlagAddHp(hitObject, value);
            }

            if (_healToNextUnit)
                hitObject.Health = hitObject.HealthToNextUnit;

            // Resurrection needs health at the threshold and fewer living soldiers than
            // SoldierNumber + 1.
            if (_canResurrectSubunits && hitObject.Health >= hitObject.HealthToNextUnit && hitObject.LivingSoldiers < hitObject.UnitStats.SoldierNumber + 1)
            {
                hitObject.AddSubUnit(_maxHpOnResurrect, false);
            }

            // Overshoot is clamped back to the threshold and the method returns, so no floating
            // bar is shown for a heal that reaches the cap.
            if (hitObject.Health > hitObject.HealthToNextUnit || (int)hitObject.Health == (int)hitObject.HealthToNextUnit)
            {
                hitObject.Health = hitObject.HealthToNextUnit;
                return;
            }


            var icon = abilityBase.AbilityObject.Icon;

            if (!_showIconInBar)
                icon = null;

            if (_overrideIcon != null && _showIconInBar)
                icon = _overrideIcon;

            if (UI_FloatingBarsManager.instance != null && value != 0)
                UI_FloatingBarsManager.instance.CreateBar(icon, value.ToString("F0"), hitObject.CachedTransform.position, _floatingBarColor);
        }

        /// <summary>
        /// Returned in the same order as the labels from GetValuesDescr, index for index.
        /// </summary>
        public float[] GetValues()
        {
            return new float[2] { _healValue, _range };
        }

        public string[] GetValuesDescr()
        {
            return new string[2] { "Heal Value: ", "Heal Range: " };
        }
    }
}
