/*
 * Derives a flag's movement speed, attack range, attack cooldown and attack animation speed from
 * base values plus the owner's percentage stat modifiers. Callers set bases through the setters
 * and then call UpdateStats, which recomputes all four and tells the owner to refresh its range
 * info; the getters return these cached results, so they stay stale until the next UpdateStats. A
 * modifier applies when its keyword is "ANY" or is among the owner's unit keywords.
 */
using System;
using System.Linq;
using UnityEngine;

namespace SoltaVex.Citizens
{
    [Serializable]
    public class BaseFlagStats
    {
        /// <summary>
        /// Speed and animation speed start with defaults, while range and cooldown stay zero until
        /// their setters are called.
        /// </summary>
        private float _baseSpeed = 3.5f;
        private float _baseAnimAttackSpeed = 1.0f;
        
        private Flag _owner;
        private float _baseAttackRange;
        private float _baseAttackCooldown;
        private float _speed;
        private float _attackCooldown;
        private float _animAttackSpeed;
        private float _attackRange;

        public float Speed
        {
            get { return _speed; }
        }

        public float AttackCooldown
        {
            get { return _attackCooldown; }
        }

        public float AnimAttackSpeed
        {
            get { return _animAttackSpeed; }
        }

        public float AttackRange
        {
            get { return _attackRange; }
        }

        public BaseFlagStats(Flag owner)
        {
            _owner = owner;
        }
        
        public void UpdateStats()
        {
            CalculateStats();
        }

        public void SetBaseSpeed(float speed)
        {
            _baseSpeed = speed;
        }
        
        public void SetBaseAttackRange(float attackRange)
        {
            _baseAttackRange = attackRange;
        }
        
        public void SetBaseAttackCooldown(float cooldown)
        {
            _baseAttackCooldown = cooldown;
        }
        
        public void SetBaseAnimAttackSpeed(float animSpeed)
        {
            _baseAnimAttackSpeed = animSpeed;
        }

        void CalculateStats()
        {
            _speed = GetSpeed();
            _attackRange = GetAttackRange();
            _attackCooldown = GetAttackCooldown();
            _animAttackSpeed = GetAttackSpeed();
            
            // Runs after the fields are updated so the owner reads the new attack range.
            _owner.SetRangeInfo();
        }
        
        float GetSpeed()
        {
            float modifiers = 0;
            foreach (var mod in _owner.StatModifiers.Where(n => n.ModType == ModifierType.Movement))
            {
                if (mod.AppliesToUnitWithKeyword == ("ANY") || _owner.UnitStats.KeyWords.Contains(mod.AppliesToUnitWithKeyword))
                {
                    // Each matching modifier adds a share of the base, not of the running total;
                    // for example base 3.5 with +20% and -10% gives 3.5 + 0.7 - 0.35 = 3.85.
                    modifiers += _baseSpeed * (mod.Percentage / 100.0f);
                }
            }

            return _baseSpeed + modifiers;
        }
        
        float GetAttackRange()
        {
            float modifiers = 0;
            foreach (var mod in _owner.StatModifiers.Where(n => n.ModType == ModifierType.Range))
            {
                if (mod.AppliesToUnitWithKeyword == ("ANY") || _owner.UnitStats.KeyWords.Contains(mod.AppliesToUnitWithKeyword))
                {
                    modifiers += _baseAttackRange * (mod.Percentage / 100.0f);
                }
            }

            float returnValue = _baseAttackRange + modifiers;
            // A result below 0.5 is replaced with 1.0; for example base 2 with a -80% modifier
            // gives 0.4, which becomes 1.0.
            if (returnValue < 0.5)
            {
                returnValue = 1.0f;
            }
            return returnValue;
        }
        
        float GetAttackCooldown()
        {
            float modifiers = 0;
            foreach (var mod in _owner.StatModifiers.Where(n => n.ModType == ModifierType.AttackSpeed))
            {
                if (mod.ModType == ModifierType.AttackSpeed)
                {
                    if (mod.AppliesToUnitWithKeyword == ("ANY") || _owner.UnitStats.KeyWords.Contains(mod.AppliesToUnitWithKeyword))
                    {
                        // Each matching modifier overwrites the value instead of adding, so only
                        // the last matching one counts; a positive percentage shortens the
                        // cooldown, for example base 2 with 25% gives 1.5.
                        modifiers = _baseAttackCooldown * (mod.Percentage / 100.0f);
                    }
                }
            }

            return _baseAttackCooldown - modifiers;
        }
        
        float GetAttackSpeed()
        {
            float modifiers = 0;
            foreach (var mod in _owner.StatModifiers.Where(n => n.ModType == ModifierType.AttackSpeed))
            {
                if (mod.ModType == ModifierType.AttackSpeed)
                {
                    if (mod.AppliesToUnitWithKeyword == ("ANY") || _owner.UnitStats.KeyWords.Contains(mod.AppliesToUnitWithKeyword))
                    {
                        // Reads the same AttackSpeed modifiers as the cooldown but raises
                        // animation speed instead, again keeping only the last match; base 1.0
                        // with 25% gives 1.25.
                        modifiers = _baseAnimAttackSpeed * (mod.Percentage / 100.0f);
                    }
                }
            }

            return _baseAnimAttackSpeed + modifiers;
        }
    }
}
