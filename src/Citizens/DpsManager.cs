/*
 * Applies damage over time to flags. AddDps registers a DpsInstance. InvokeRepeating calls
 * DealDamage once per second, starting after one second. Each tick lowers every duration, works
 * out that second's damage, merges the hits per target and damage type, and applies each merged
 * hit once. Expired instances then return their pooled effects and are removed.
 */
using System.Collections.Generic;
using System.Linq;
using SoltaVex.Citizens.Battlefield.Units;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class DpsManager : MonoBehaviour
    {
        public static DpsManager Instance;
        public List<DpsInstance> DpsInstances = new List<DpsInstance>();
        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            InvokeRepeating("DealDamage",1,1);
        }

        /// <summary>
        /// Adds dps to the Manager. The manager will deal ability.DamagePerSecond damage once per second to the owner.
        /// If Percentile Damage = true, ability.DamagePerSecond will be a percentage number representing how much
        /// of the owners health the manager will deal.
        /// Ability duration is specified in seconds, how much damage will be dealt over its time. Deals damage every second.
        /// </summary>
        public void AddDps(DpsData ability, Flag owner, Flag caster)
        {
            // The check looks at the existing instances' Stackable flag, not the new one. A
            // non-stackable effect of the same damage type already on the target blocks any new
            // one.
            foreach (DpsInstance dps in DpsInstances)
            {
                if (dps.Owner == owner && dps.DamageType == ability.DamageType && !dps.Stackable)
                {
                    return;
                }
            }

            DpsInstances.Add(new DpsInstance(owner, ability, caster));
        }

        
        
        public void DealDamage()
        {
            if (GameStateManager.Instance.Paused)
            {
                return;
            }
            List<DpsManager.DpsHit> hits = new List<DpsHit>();
            foreach (DpsInstance dps in DpsInstances)
            {
                if (dps.Owner==null)
                {
                    continue;
                }
                // Duration is lowered before damage is dealt, so a Duration of 3 deals damage on
                // three ticks.
                dps.Duration--;
                float dmg = dps.Damage;
                // Percentile damage uses the target's current health; for example, Health 200 with
                // Damage 5 deals 10. PercentileBaseDamage is checked after it and wins when both
                // are set.
                if (dps.PercentileDamage)
                {
                    dmg = dps.Owner.Health * (dps.Damage/100);
                }
                if (dps.PercentileBaseDamage)
                {
                    dmg = dps.OriginalCasterDamage * (dps.Damage / 100);
                }

                var type = DataManager.Instance.GetDamageType(dps.DamageType);
                // An unknown damage type falls back to "StandardEnemy", or to "StandardPlayer"
                // when the target belongs to an AI civilisation.
                if (type == null)
                {
                    type = DataManager.Instance.GetDamageType("StandardEnemy");
                    if (dps.Owner.OwnerPlayer.OwnerCivilisation.IsAi)
                    {
                        type = DataManager.Instance.GetDamageType("StandardPlayer");
                    }
                }
                
                // Instances with the same target and type are summed into one DpsHit, so
                // TakeDamage is called once per pair each second.
                var exist = hits.FirstOrDefault(n => n.Owner == dps.Owner && n.Type==type);
                if (exist == null)
                {
                    exist = new DpsHit(dmg, dps.Owner, type);
                    hits.Add(exist);
                    continue;
                } 
                exist.Damage += dmg;
                
            }

            foreach (DpsHit hit in hits)
            {
                hit.Owner.TakeDamage(hit.Damage, null, hit.Type);
            }

            // Effects are returned to the pool before RemoveAll drops the instances that own them.
            foreach (DpsInstance dps in DpsInstances)
            {
                if(dps.Owner==null || dps.Duration == 0 || dps.Duration<0)
                {
                    dps.DespawnEffects();
                }
            }
            DpsInstances.RemoveAll(n=>n.Owner==null || n.Duration == 0 || n.Duration<0);
        }
        [System.Serializable]
        public class DpsInstance
        {
            public Flag Owner;
            public float Duration;
            public float Damage;
            public string DamageType;
            public bool PercentileDamage;
            public bool PercentileBaseDamage;
            public bool CopyCasterDamage;
            public bool CopyOwnerDamage;
            public bool Stackable;
            public string EffectId;
            public List<GameObject> Effects = new List<GameObject>();
            private FactoryType _factory;
            public Flag Caster;
            public float OriginalCasterDamage;
            /// <summary>
            /// OriginalCasterDamage falls back to DamagePerSecond and is replaced by the caster's
            /// level damage when there is a caster. CopyOwnerDamage is applied last and overrides
            /// CopyCasterDamage, but it also needs a non-null caster.
            /// </summary>
            public DpsInstance(Flag owner, DpsData ability, Flag caster)
            {
                Owner = owner;
                Duration = ability.Duration;
                Damage = ability.DamagePerSecond;
                DamageType = ability.DamageType;
                PercentileDamage = ability.PercentileDamage;
                PercentileBaseDamage = ability.PercentileBaseDamage;
                Stackable = ability.DpsStackable;
                EffectId = ability.EffectId;
                CopyCasterDamage = ability.CopyCasterDamage;
                CopyOwnerDamage = ability.CopyOwnerDamage;
                Caster = caster;
                OriginalCasterDamage = Damage;
                if (Caster != null)
                {
                    OriginalCasterDamage = Caster.CurrentLevelData.Damage;
                }
                if (CopyCasterDamage && Caster != null)
                {
                    Damage = Caster.CurrentLevelData.Damage;
                }
                
                if (CopyOwnerDamage && Caster != null)
                {
                    Damage = owner.CurrentLevelData.Damage;
                }

                _factory = ObjectFactory.Instance.GetFactory(EffectId);
                // Without a factory for EffectId, no visuals are spawned and the damage still
                // applies.
                if (_factory == null)
                {
                    return;
                }

                // Spawns one pooled effect per living sub-unit and parents it to that sub-unit so
                // it moves with it.
                foreach (SubUnit subUnit in owner.SubUnits)
                {
                    if (subUnit.Dead)
                    {
                        continue;
                    }
                    GameObject effect = _factory.GetFreeObject(false);
                    
                    Effects.Add(effect);
                    
                    effect.transform.position = subUnit.CachedTransform.position;
                    effect.transform.parent = subUnit.CachedTransform;
                }
                
                
            }

            public void DespawnEffects()
            {
                foreach (GameObject e in Effects)
                {
                    if (e != null)
                    {
                        _factory.ReturnObject(e);
                    }
                }

                Effects.Clear();
            }
        }

        /// <summary>
        /// One combined damage total for a single target and damage type in one tick.
        /// </summary>
        public class DpsHit
        {
            public DamageType Type;
            public Flag Owner;
            public float Damage;
            public DpsHit(float dmg, Flag owner, DamageType type)
            {
                Type = type;
                Owner = owner;
                Damage = dmg;
            }
        }

        
    }
}
