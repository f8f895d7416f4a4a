/*
 * Defines the ability components built on AbilityBase. Most of them add only Inspector fields. The
 * exception is UniversalAbility, which carries one list per effect kind: damage over time,
 * lifesteal, status, attack, area heal, modifier, reward and summon. Setup fills every list from a
 * ScriptableAbility asset's Properties, building new data objects instead of keeping the asset's
 * lists, and copies the scalar cast settings into the inherited fields. CastAbility then walks the
 * lists in a fixed order, handing each entry the caster, aim position, target and the ability
 * itself, and calls the base CastAbility last.
 */
using SoltaVex.Citizens.Resources;
using System.Linq;
using UnityEngine;

namespace SoltaVex.Citizens
{
    /// <summary>
    /// Adds nothing to AbilityBase; ApplyMod and Taunt below are the same.
    /// </summary>
    public class ApplyDps : AbilityBase
    {
    }

    public class ApplyMod : AbilityBase
    {

    }

    /// <summary>
    /// Keeps an override icon, a bar colour and a particle as serialized Inspector fields.
    /// </summary>
    public class AreaHeal : AbilityBase
    {
        [SerializeField]
        Sprite _overrideIcon;
        [SerializeField]
        Color _floatingBarColor;

        [SerializeField]
        GameObject _particle;

        /// <summary>
        /// Ending the cast does no extra work here; it only defers to AbilityBase.
        /// </summary>
        public override void EndCast(Flag caster)
        {
            base.EndCast(caster);
        }
    }

    /// <summary>
    /// Holds only a serialized bar colour and override icon on top of AbilityBase.
    /// </summary>
    public class Lifesteal : AbilityBase
    {
        [SerializeField]
        Color _floatingBarColor;
        [SerializeField]
        Sprite _overrideIcon;
    }

    public class Taunt : AbilityBase
    {

    }

    /// <summary>
    /// An ability whose effects come entirely from its data lists, so one component can combine
    /// several effect kinds in a single cast.
    /// </summary>
    public class UniversalAbility : AbilityBase
    {
        /// <summary>
        /// Serialized so that it shows in the Inspector with this default text.
        /// </summary>
        [SerializeField]
        string Info = "Universal Ability Information";

        /// <summary>
        /// These lists are public and serialized, but Setup replaces every one of them with freshly
        /// built lists, so Inspector edits to them last only until Setup runs.
        /// </summary>
        public System.Collections.Generic.List<DpsData> DpsDatas = new System.Collections.Generic.List<DpsData>();
        public System.Collections.Generic.List<LifestealData> LifestealDatas = new System.Collections.Generic.List<LifestealData>();
        public System.Collections.Generic.List<StatusData> StatusDatas = new System.Collections.Generic.List<StatusData>();
        public System.Collections.Generic.List<AttackTargetData> AttackTargetDatas = new System.Collections.Generic.List<AttackTargetData>();
        public System.Collections.Generic.List<AreaHealthData> AreaHealDatas = new System.Collections.Generic.List<AreaHealthData>();
        public System.Collections.Generic.List<ModData> ModDatas = new System.Collections.Generic.List<ModData>();
        public System.Collections.Generic.List<RewardData> RewardDatas = new System.Collections.Generic.List<RewardData>();
        public System.Collections.Generic.List<SummonData> SummonDatas = new System.Collections.Generic.List<SummonData>();


        /// <summary>
        /// Returns one description string per DPS entry, in list order, through DpsData.GetString.
        /// Entries in the other lists add nothing, and with no DPS entries the result is an empty
        /// list.
        /// </summary>
        public System.Collections.Generic.List<string> GetAbilityDescription()
        {
            System.Collections.Generic.List<string> data = new System.Collections.Generic.List<string>();
            foreach (var dpsData in DpsDatas)
            {
                data.Add(dpsData.GetString());
            }
            return data;
        }

        /// <summary>
        /// Runs each effect list in turn: lifesteal, damage over time, status, attack target, area
        /// heal, modifiers, rewards, then summons. Lifesteal and area heal take (caster, position,
        /// target), while the others take (caster, target, position).
        /// </summary>
        public override void CastAbility(Flag caster, Vector3 position, Flag target)
        {
            // Entries in each list run in list order, and an empty list is simply skipped.
            foreach (var lifestealData in LifestealDatas)
            {
                lifestealData.Cast(caster, position, target, this);
            }

            foreach (var dpsData in DpsDatas)
            {
                dpsData.Cast(caster, target, position, this);
            }

            foreach (StatusData statusData in StatusDatas)
            {
                statusData.CastAbility(caster, target, position, this);
            }

            foreach (AttackTargetData attackTarget in AttackTargetDatas)
            {
                attackTarget.CastAbility(caster, target, position, this);
            }

            foreach (var healData in AreaHealDatas)
            {
                healData.Cast(caster, position, target, this);
            }

            foreach (var modData in ModDatas)
            {
                modData.Cast(caster, target, position, this);
            }


            // Rewards need only the caster; neither the target nor the position is passed.
            foreach (var rewardData in RewardDatas)
            {
                rewardData.Cast(caster);
            }


            // Summon handling is skipped entirely when there are no summon entries, and in that
            // case caster.Summons is not pruned either.
            if (SummonDatas.Count > 0)
            {
                // Drops records whose Flag compares equal to null, which includes destroyed Unity
                // objects, so summoned.Flag is non-null when Die is called below.
                caster.Summons.RemoveAll(n => n.Flag == null);
                // All kills happen in this separate pass before any spawn, so the new summons of
                // this same cast are never matched by a KillId. For example, an item with
                // KillPreviousSummon set and KillId "A" kills every recorded summon whose item Id
                // is "A", however many match, and only then are new flags spawned.
                foreach (var summonData in SummonDatas)
                {
                    foreach (var item in summonData.SummonItems)
                    {
                        if (item.KillPreviousSummon)
                        {
                            Debug.Log("Kill previous summon");
                            // Matching uses the SummonItem Id stored when each earlier summon was
                            // created.
                            var flagsToKill = caster.Summons.Where(n => n.SummonItemData.Id
                            == item.KillId).ToList();

                            Debug.Log(flagsToKill.Count());
                            if (flagsToKill.Count > 0)
                            {
                                foreach (var summoned in flagsToKill)
                                {
                                    summoned.Flag.Die(null, true);
                                }
                            }
                        }
                    }
                }

                foreach (var summonData in SummonDatas)
                {
                    summonData.Cast(caster, target, position, this);
                }
            }

            // The base cast behaviour runs only after every effect list has been applied.
            base.CastAbility(caster, position, target);
        }

        public override void EndCast(Flag caster)
        {
            base.EndCast(caster);
        }

        /// <summary>
        /// Copies an asset's configuration into this component. Each data entry is rebuilt as a new
        /// object, so runtime changes to this ability's lists do not alter the asset's lists. The
        /// asset itself is kept in AbilityObject, which lifesteal reads for its default icon.
        /// </summary>
        public void Setup(ScriptableAbility ab)
        {
            AbilityObject = ab;
            var properties = ab.Properties;
            Type = properties.Type;
            // CastDuration is the default duration that ModData and StatusData fall back on when
            // their OverrideDuration is off.
            CastDuration = properties.CastDuration;
            CooldownSeconds = properties.CooldownSeconds;
            // CastRangeEffect is the radius DpsData uses for position casts.
            CastRange = properties.CastRange;
            IsTickAbility = properties.IsTickAbility;
            CastRangeEffect = properties.CastRangeEffect;
            TickRateInSeconds = properties.TickRateInSeconds;
            CastOnAttack = properties.CastOnAttack;
            CastOnFlagKill = properties.CastOnFlagKill;
            CastOnSubunitKill = properties.CastOnSubunitKill;
            ResetCooldownOnFailCast = properties.ResetCooldownOnFailCast;
            CastChance = properties.CastChance;
            CastOnEnable = properties.CastOnEnable;
            IsTargetable = properties.IsTargetable;
            PrimaryTargetCast = properties.PrimaryTargetCast;
            CastOnAdd = properties.CastOnAdd;

            // Always starts from a new list; a null KeyWords on the asset leaves the list empty
            // instead of failing.
            KeyWords = new System.Collections.Generic.List<string>();
            if (properties.KeyWords != null)
            {
                foreach (var keyWord in properties.KeyWords)
                {
                    KeyWords.Add(keyWord);
                }
            }

            AddOnActivation = new System.Collections.Generic.List<ScriptableAbility>();
            if (properties.AddOnActivation != null)
            {
                foreach (var addOn in properties.AddOnActivation)
                {
                    // Null add-on slots are logged with the asset Id and left out, so
                    // AddOnActivation holds no null entries.
                    if (addOn == null)
                        Debug.Log(ab.Id + " has empty addOnActivation!");
                    else
                        AddOnActivation.Add(addOn);
                }
            }

            // The effect lists here and below are iterated directly, so each one must be non-null
            // on the asset.
            RewardDatas = new System.Collections.Generic.List<RewardData>();
            foreach (var sourceReward in properties.RewardDatas)
            {
                var rewardData = new RewardData
                {
                    Rewards = new System.Collections.Generic.List<ResourceAmount>()
                };
                // Copies Amount, Resource and Chance into new ResourceAmount objects, so reward
                // rolls read this copy.
                foreach (var reward in sourceReward.Rewards)
                {
                    var rewardCopy = new ResourceAmount();
                    rewardCopy.Amount = reward.Amount;
                    rewardCopy.Resource = reward.Resource;
                    rewardCopy.Chance = reward.Chance;
                    rewardData.Rewards.Add(rewardCopy);
                }
                RewardDatas.Add(rewardData);
            }

            EnabledProp = properties.EnabledProp;
            CastEnabledProp = properties.CastEnabledProp;
            ActivateProp = properties.ActivateProp;

            // An effect is copied only when it has a particle; otherwise VisualEffect keeps its
            // current value.
            if (properties.VisualEffect != null && properties.VisualEffect.Particle != null)
            {
                VisualEffect = new AbilityVisualEffect
                {
                    Particle = properties.VisualEffect.Particle,
                    Target = properties.VisualEffect.Target
                };
            }

            GlobalCastAudio = properties.GlobalCastAudio;
            LocalCastAudio = properties.LocalCastAudio;

            // Each DPS entry is rebuilt field by field, including TargetCast, which decides how
            // DpsData.Cast picks its recipients.
            DpsDatas = new System.Collections.Generic.List<DpsData>();
            foreach (var sourceDps in properties.DpsDatas)
            {
                DpsDatas.Add(new DpsData
                {
                    Duration = sourceDps.Duration,
                    DamagePerSecond = sourceDps.DamagePerSecond,
                    CopyCasterDamage = sourceDps.CopyCasterDamage,
                    CopyOwnerDamage = sourceDps.CopyOwnerDamage,
                    DamageType = sourceDps.DamageType,
                    AffectAllies = sourceDps.AffectAllies,
                    AffectEnemies = sourceDps.AffectEnemies,
                    AffectTarget = sourceDps.AffectTarget,
                    DpsStackable = sourceDps.DpsStackable,
                    PercentileBaseDamage = sourceDps.PercentileBaseDamage,
                    EffectId = sourceDps.EffectId,
                    PercentileDamage = sourceDps.PercentileDamage,
                    TargetCast = sourceDps.TargetCast
                });
            }

            StatusDatas = new System.Collections.Generic.List<StatusData>();
            foreach (var sourceStatus in properties.StatusDatas)
            {
                var statusData = new StatusData
                {
                    Duration = sourceStatus.Duration,
                    Range = sourceStatus.Range,
                    Status = sourceStatus.Status,
                    Values = new System.Collections.Generic.List<float>()
                };
                // Values are copied element by element into a new list, so changing this entry's
                // values leaves the asset's list alone.
                foreach (var value in sourceStatus.Values)
                {
                    statusData.Values.Add(value);
                }
                statusData.AffectCaster = sourceStatus.AffectCaster;
                statusData.AffectEnemies = sourceStatus.AffectEnemies;
                statusData.AffectFriends = sourceStatus.AffectFriends;
                statusData.MaxAffectedFlags = sourceStatus.MaxAffectedFlags;
                statusData.AffectTarget = sourceStatus.AffectTarget;
                statusData.IsPermanent = sourceStatus.IsPermanent;
                statusData.OverrideDuration = sourceStatus.OverrideDuration;
                statusData.TargetCast = sourceStatus.TargetCast;
                StatusDatas.Add(statusData);
            }

            LifestealDatas = new System.Collections.Generic.List<LifestealData>();
            foreach (var sourceLifesteal in properties.LifestealDatas)
            {
                LifestealDatas.Add(new LifestealData
                {
                    _overrideIcon = sourceLifesteal._overrideIcon,
                    Value = sourceLifesteal.Value,
                    _floatingBarColor = sourceLifesteal._floatingBarColor,
                    DamageType = sourceLifesteal.DamageType,
                    TargetCast = sourceLifesteal.TargetCast
                });
            }

            // Only Range and TargetCast are carried over for attack entries.
            AttackTargetDatas = new System.Collections.Generic.List<AttackTargetData>();
            foreach (var sourceAttack in properties.AttackTargetDatas)
            {
                var attackData = new AttackTargetData();
                attackData.Range = sourceAttack.Range;
                attackData.TargetCast = sourceAttack.TargetCast;
                AttackTargetDatas.Add(attackData);
            }

            AreaHealDatas = new System.Collections.Generic.List<AreaHealthData>();
            foreach (var sourceHeal in properties.AreaHealDatas)
            {
                // Area heal fields are copied one by one, so any field added to AreaHealthData
                // must also be added here or it will keep its default.
                var healData = new AreaHealthData();
                healData._range = sourceHeal._range;
                healData._affectCaster = sourceHeal._affectCaster;
                healData._affectEnemies = sourceHeal._affectEnemies;
                healData._affectFriends = sourceHeal._affectFriends;
                healData._affectFlagLimit = sourceHeal._affectFlagLimit;
                healData._healType = sourceHeal._healType;
                healData._healValue = sourceHeal._healValue;
                healData._healToNextUnit = sourceHeal._healToNextUnit;
                healData._overrideIcon = sourceHeal._overrideIcon;
                healData._canResurrectSubunits = sourceHeal._canResurrectSubunits;
                healData._maxHpOnResurrect = sourceHeal._maxHpOnResurrect;
                healData._floatingBarColor = sourceHeal._floatingBarColor;
                healData._showIconInBar = sourceHeal._showIconInBar;
                healData._minimumTimeSinceLastAttack = sourceHeal._minimumTimeSinceLastAttack;
                healData.TargetCast = sourceHeal.TargetCast;
                AreaHealDatas.Add(healData);
            }

            ModDatas = new System.Collections.Generic.List<ModData>();
            foreach (var sourceMod in properties.ModDatas)
            {
                var modData = new ModData
                {
                    Duration = sourceMod.Duration,
                    Modifiers = new System.Collections.Generic.List<UnitAbilityModifier>()
                };
                // The Modifiers list is new, but its elements are added as they come from the
                // asset.
                foreach (var modifier in sourceMod.Modifiers)
                {
                    modData.Modifiers.Add(modifier);
                }
                modData.Range = sourceMod.Range;
                modData.AffectEnemies = sourceMod.AffectEnemies;
                modData.AffectFriends = sourceMod.AffectFriends;
                modData.AffectSelf = sourceMod.AffectSelf;
                modData.AffectTarget = sourceMod.AffectTarget;
                modData.IsPermanent = sourceMod.IsPermanent;
                modData.OverrideDuration = sourceMod.OverrideDuration;
                modData.TargetCast = sourceMod.TargetCast;
                ModDatas.Add(modData);
            }

            SummonDatas = new System.Collections.Generic.List<SummonData>();
            foreach (var sourceSummon in properties.SummonDatas)
            {
                var summonData = new SummonData
                {
                    SummonItems = new System.Collections.Generic.List<SummonItem>()
                };
                // Each SummonItem is rebuilt together with its kill and cost flags, so the KillId
                // matching in CastAbility reads these copies.
                foreach (var sourceItem in sourceSummon.SummonItems)
                {
                    summonData.SummonItems.Add(new SummonItem
                    {
                        Id = sourceItem.Id,
                        KillOnOwnerDeath = sourceItem.KillOnOwnerDeath,
                        KillId = sourceItem.KillId,
                        KillPreviousSummon = sourceItem.KillPreviousSummon,
                        TakeCosts = sourceItem.TakeCosts,
                        TakeFlagResource = sourceItem.TakeFlagResource,
                        UnitToSummon = sourceItem.UnitToSummon,
                        AssignAsCompanion = sourceItem.AssignAsCompanion
                    });
                }
                summonData.TargetCast = sourceSummon.TargetCast;
                SummonDatas.Add(summonData);
            }
        }
    }
}
