/*
 * Counts per-level statistics in a string-keyed dictionary by listening to unit, combat, resource
 * and building events, subscribed in Start and removed in OnDestroy. Hero stats are matched by
 * comparing a flag's unit ID with the active deck's hero ID, and player stats by checking the
 * owner's IsPlayer flag. When achievements are enabled, several handlers also forward totals or
 * increments to AchievementManager. Other code, such as the end-of-level summary, reads the
 * counters back through GetStat.
 */
using SoltaVex.BattleGame;
using SoltaVex.CardSystem;
using SoltaVex.Citizens.Battlefield.Units;
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.Resources;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class StatsManager : MonoBehaviour
    {
        /// <summary>
        /// Missing keys read as 0 through GetStat, so counters need no initialization.
        /// </summary>
        private Dictionary<string, float> stats = new Dictionary<string, float>();

        public static StatsManager instance;
        /// <summary>
        /// Computed once in Start. Achievements are reported only when an AchievementManager exists
        /// and the level was not a mod map at that moment; a later change to IsModMap is not seen.
        /// </summary>
        private bool CheckAchievements = false;

        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else
            {
                Destroy(this.gameObject);
            }
        }

        private void Start()
        {
            ActionsManager.instance.Units.OnFlagAddHpCallback += OnHeroHeal;
            ActionsManager.instance.Combat.onUnitTakeDamageCallback += OnHeroDamage;
            ActionsManager.instance.Combat.OnFlagDieCallback += OnHeroDie;
            ActionsManager.instance.Combat.onSubUnitDieCallback += OnHeroKill;
            ActionsManager.instance.Units.OnUnitRecruitedCallback += OnUnitRecruit;
            ActionsManager.instance.Units.OnUnitLevelUpCallback += OnHeroLevelUp;
            ActionsManager.instance.Resources.OnBuildingProducedResourceCallBack += OnResourceGathered;
            ActionsManager.instance.Buildings.OnBuiltBuildingCallback += OnBuildingBuilt;
            ActionsManager.instance.Buildings.OnDestroyBuildingCallback += OnBuidingDestroy;
            ActionsManager.instance.Units.OnPickedUpLootCallback += PickedUpLoot;
            ActionsManager.instance.Units.OnCaravanGaveResourceCallback += CaravanGaveResource;

            CheckAchievements = AchievementManager.instance != null && !GameplayManager.instance.IsModMap;
        }

        private void OnDestroy()
        {
            ActionsManager.instance.Units.OnFlagAddHpCallback -= OnHeroHeal;
            ActionsManager.instance.Combat.onUnitTakeDamageCallback -= OnHeroDamage;
            ActionsManager.instance.Combat.OnFlagDieCallback -= OnHeroDie;
            ActionsManager.instance.Combat.onSubUnitDieCallback -= OnHeroKill;
            ActionsManager.instance.Units.OnUnitRecruitedCallback -= OnUnitRecruit;
            ActionsManager.instance.Units.OnUnitLevelUpCallback -= OnHeroLevelUp;
            ActionsManager.instance.Resources.OnBuildingProducedResourceCallBack -= OnResourceGathered;
            ActionsManager.instance.Buildings.OnBuiltBuildingCallback -= OnBuildingBuilt;
            ActionsManager.instance.Buildings.OnDestroyBuildingCallback -= OnBuidingDestroy;
            ActionsManager.instance.Units.OnPickedUpLootCallback -= PickedUpLoot;
            ActionsManager.instance.Units.OnCaravanGaveResourceCallback -= CaravanGaveResource;
        }

        private void AddStat(string stat, float amount)
        {
            // Adds to an existing counter or creates it with the amount; adding 1 three times to a
            // new key gives 3.
            if (stats.ContainsKey(stat))
            {
                stats[stat] += amount;
            }
            else
            {
                stats.Add(stat, amount);
            }
        }


        /// <summary>
        /// Overwrites rather than accumulates, as the maximum-level stat below needs.
        /// </summary>
        public void SetStat(string stat, float amount)
        {
            if (stats.ContainsKey(stat))
            {
                stats[stat] = amount;
            }
            else
            {
                stats.Add(stat, amount);
            }
        }

        public float GetStat(string stat)
        {
            float amount;
            // TryGetValue leaves amount at 0 when the key is missing, so unknown stats return 0
            // rather than throwing.
            stats.TryGetValue(stat, out amount);
            return amount;
        }

        public float GetResourceGatheredStat(string resource)
        {
            // The "Gathered_" prefix matches the key written in OnResourceGathered, so callers
            // pass only the resource name.
            return GetStat("Gathered_" + resource);
        }

        private void OnResourceGathered(Building building, Resource resource, int amount)
        {
            // Only production by player-owned buildings is counted; unowned and non-player
            // buildings are ignored.
            if (building.Owner == null)
            {
                return;
            }

            if (!building.Owner.IsPlayer)
            {
                return;
            }

            AddStat("Gathered_" + resource.Name, amount);
            if (CheckAchievements)
            {
                AchievementManager.instance.OnResourceGathered(resource.Name, amount);
            }
        }

        private void OnBuildingBuilt(Building building)
        {
            // Every built building counts here with no owner check, while losses below count only
            // player buildings.
            AddStat("MapBuildingBuilt", 1);
        }

        private void OnBuidingDestroy(Building building)
        {
            if (building == null || building.Owner == null)
            {
                Debug.Log("Another bullshit log. Something is null in Stats Manager onBuildingDestroy.");
                return;
            }

            if (building.Owner.IsPlayer)
            {
                AddStat("MapBuildingLost", 1);
            }
        }

        private void OnUnitRecruit(Flag flag)
        {
            AddStat("MapUnitsRecruited", 1);
            if (CheckAchievements)
            {
                // The achievement receives the number of sub-units in the recruited flag, while
                // the map stat counts one per recruitment.
                AchievementManager.instance.IncreaseStat("stat_UnitsRecruited", flag.SubUnits.Count);
            }
        }

        private void OnHeroDamage(Flag damaged, Flag attacker, float amount, DamageType damageType)
        {
            // When the attacker is the hero, damage dealt is accumulated. The running total goes
            // to achievements cast to int, so 10.6 becomes 10.
            if (attacker != null && attacker.UnitStats.ID == CardsManager.instance.ActiveDeck.Hero.ID)
            {
                AddStat("HeroDamageDealt", amount);
                if (CheckAchievements)
                {
                    AchievementManager.instance.OnDealDamage((int)GetStat("HeroDamageDealt"));
                }
            }
            // This branch also requires a non-null attacker, so damage without an attacker is not
            // counted as taken.
            if (attacker != null && damaged.UnitStats.ID == CardsManager.instance.ActiveDeck.Hero.ID)
            {
                AddStat("HeroDamageTaken", amount);
                if (CheckAchievements)
                {
                    AchievementManager.instance.OnTakeDamage((int)GetStat("HeroDamageTaken"));
                }
            }
        }

        private void OnHeroHeal(Flag flag, float hpAdded)
        {
            if (flag == null)
            {
                return;
            }

            if (flag.UnitStats.ID == CardsManager.instance.ActiveDeck.Hero.ID)
            {
                AddStat("HeroDamageHealed", hpAdded);
            }
        }

        private void OnHeroDie(Flag dyingFlag, Flag killer)
        {
            if (dyingFlag == null)
            {
                return;
            }
            if (dyingFlag.UnitStats.ID == CardsManager.instance.ActiveDeck.Hero.ID)
            {
                AddStat("HeroDeaths", 1);
            }

            if (dyingFlag.OwnerPlayer.OwnerCivilisation.IsPlayer)
            {
                AddStat("MapTroopsLost", 1);
            }
            // OnBossKill receives the ID of every dying flag, whether hero, player or enemy.
            if (CheckAchievements)
            {
                AchievementManager.instance.OnBossKill(dyingFlag.UnitStats.ID);
            }
        }

        private void OnHeroKill(SubUnit subUnit, Flag killer)
        {
            if (killer == null)
            {
                return;
            }

            // Called once per sub-unit death, so a hero kill counts one per sub-unit, and the
            // running total is passed on.
            if (killer.UnitStats.ID == CardsManager.instance.ActiveDeck.Hero.ID)
            {
                AddStat("HeroKills", 1);
                if (CheckAchievements)
                {
                    AchievementManager.instance.CheckEnemiesKilledByHero((int)GetStat("HeroKills"));
                }
            }

            // Kills by any player-owned flag, the hero included, also count as enemies killed.
            if (killer.OwnerPlayer.OwnerCivilisation.IsPlayer)
            {
                AddStat("MapEnemiesKilled", 1);
                if (CheckAchievements)
                {
                    AchievementManager.instance.CheckEnemiesKilled((int)GetStat("MapEnemiesKilled"));
                    AchievementManager.instance.IncreaseStat("stat_EnemiesKilled", 1);
                }
            }
        }

        private void OnHeroLevelUp(Flag flag)
        {
            if (flag == null)
            {
                return;
            }

            if (flag.UnitStats.ID == CardsManager.instance.ActiveDeck.Hero.ID)
            {
                // Keeps the highest level seen: with 4 stored, level 3 leaves it and level 5
                // replaces it. Any level above 0 beats a missing stat.
                if (GetStat("HeroMaxLevel") < flag.CurrentLevel)
                {
                    this.SetStat("HeroMaxLevel", flag.CurrentLevel);
                }
            }
        }

        private void CaravanGaveResource(Flag flag, List<ResourceAmount> resources)
        {
            // Only gold entries are counted, matched by resource name. Other resources are
            // ignored, and several gold entries add up.
            foreach (ResourceAmount resource in resources.Where(item => item.Resource.Name == "Gold_res_name"))
            {
                AddStat("CaravanGold", resource.Amount);
                if (CheckAchievements)
                {
                    AchievementManager.instance.IncreaseStat("stat_CaravanGold", resource.Amount);
                }
            }
        }

        private void PickedUpLoot(Flag flag, List<ResourceAmount> resources)
        {
            foreach (ResourceAmount resource in resources.Where(item => item.Resource.Name == "Gold_res_name"))
            {
                // Loot gold is tracked for the level summary only and is not sent to achievements.
                AddStat("LootGold", resource.Amount);
            }

        }
    }
}
