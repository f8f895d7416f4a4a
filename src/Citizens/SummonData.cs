/*
 * Spawns summoned units as new battle flags near the caster. Cast creates one flag per SummonItem,
 * records it in the caster's Summons so that later casts can find and kill it by Id, and spawns
 * its unit. SpawnFlag picks the prefab, initialises the flag for the caster's player and applies
 * the companion and cost options.
 */
using SoltaVex.Citizens.Troops;
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace SoltaVex.Citizens
{
    [Serializable]
    public class SummonItem
    {
        public UnitObject UnitToSummon;
        public string Id;
        public bool TakeCosts;
        public bool TakeFlagResource;
        public bool AssignAsCompanion;
        public bool KillOnOwnerDeath;
        public bool KillPreviousSummon;
        /// <summary>
        /// When KillPreviousSummon is set, UniversalAbility compares this against the Id of earlier
        /// summons.
        /// </summary>
        public string KillId = "";
    }

    [Serializable]
    public class SummonData : BaseAbilityData
    {
        public List<SummonItem> SummonItems = new List<SummonItem>();

        public void Cast(Flag caster, Flag target, Vector3 position, AbilityBase abilityBase)
        {
            foreach (var summon in SummonItems)
            {
                // Integer Random.Range excludes its maximum, so each axis gets 2, 3 or 4 units,
                // always on the positive x and z side of the caster.
                Vector3 offSet = new Vector3(Random.Range(2, 5), 0, Random.Range(2, 5));
                var flag = SpawnFlag(caster, caster.CachedTransform.position + offSet, summon);

                caster.Summons.Add(new SummonedPet { SummonItemData = summon, Flag = flag });
                flag.SpawnUnit(50);
            }
        }

        public Flag SpawnFlag(Flag caster, Vector3 position, SummonItem summon)
        {
            if (NewBattlefield.Instance.OnUnitDeployedCallback != null)
            {
                NewBattlefield.Instance.OnUnitDeployedCallback();
            }

            // Prefab precedence: the battlefield default, replaced by the civilisation's prefab,
            // which is in turn replaced by the unit's own prefab.
            var prefab = NewBattlefield.Instance.FlagPrefab;
            if (caster.OwnerPlayer.OwnerCivilisation.FlagPrefab != null)
                prefab = caster.OwnerPlayer.OwnerCivilisation.FlagPrefab;

            if (summon.UnitToSummon.FlagPrefab)
                prefab = summon.UnitToSummon.FlagPrefab;

            Flag newBattleFlag = GameObject.Instantiate(prefab, position,
                Quaternion.identity).GetComponent<Flag>();
            
            newBattleFlag.Initialise(summon.UnitToSummon, caster.OwnerPlayer
                , summon.TakeFlagResource);

            newBattleFlag.SpawnPoint = caster.CachedGameObject;

            if (summon.UnitToSummon.IsPet)
            {
                // Companion is set only when the unit is a pet and the item asks for it.
                if (summon.AssignAsCompanion)
                    newBattleFlag.Companion = caster;
            }

            if (summon.TakeCosts)
                newBattleFlag.UnitStats.TakeResources();
            return newBattleFlag;
        }
    }
}
