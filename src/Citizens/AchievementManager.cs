/*
 * Turns gameplay events into Steam stat increments and achievement unlocks. A single persistent
 * instance survives scene loads. It hooks level victory and minute ticks from ActionsManager in
 * Start and unhooks them in OnDestroy, while other code calls its public Check and On methods with
 * counts and IDs. Nearly every path first returns when GameplayManager reports a mod map, so
 * modded play does not reach SteamStatsAndAchievements; the chaos-mode check reaches the same
 * guard through UnlockAchievement. Thresholds are compared against the value the caller passes or
 * against totals read from StatsManager and CardsManager.
 */
using SoltaVex.Citizens.Steam;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class AchievementManager : MonoBehaviour
    {
        public static AchievementManager instance;

        /// <summary>
        /// The first instance becomes the shared one; any later copy destroys its whole GameObject
        /// and returns before DontDestroyOnLoad.
        /// </summary>
        void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else
            {
                Destroy(this.gameObject);

                return;
            }

            DontDestroyOnLoad(this);
        }

        private void Start()
        {
            // Needs ActionsManager.instance and its Game and Time members to be set by the time
            // Start runs.
            ActionsManager.instance.Game.OnLevelVictoryCallback += OnMapFinish;
            ActionsManager.instance.Time.OnMinuteTickCallback += OnMinuteTick;
        }

        private void OnDestroy()
        {
            ActionsManager.instance.Game.OnLevelVictoryCallback -= OnMapFinish;
            ActionsManager.instance.Time.OnMinuteTickCallback -= OnMinuteTick;
        }

        /// <summary>
        /// Adds amount (default 1) to a Steam stat; nothing is sent on mod maps.
        /// </summary>
        public void IncreaseStat(string id, int amount = 1)
        {
            if (GameplayManager.instance.IsModMap)
                return;

            SteamStatsAndAchievements.IncreaseStatValue(id, amount);
        }

        #region ACHIEVEMENTS
        /// <summary>
        /// On victory, unlocks the selected map's completion achievement and, when a nightmare mode
        /// is set, that mode's achievement as well, so one win can unlock both.
        /// </summary>
        private void OnMapFinish()
        {
            if (GameplayManager.instance.IsModMap)
                return;

            if (GameplayManager.instance.SelectedMap != null)
            {
                SteamStatsAndAchievements.UnlockAchievement(GameplayManager.instance.SelectedMap.AchievForComplete);
            }

            //if nightmare mode is on - unlock NR achiev
            if (NightmareModeManager.instance.Mode != null)
            {
                SteamStatsAndAchievements.UnlockAchievement(NightmareModeManager.instance.Mode.AchievForComplete);
            }
        }

        /// <summary>
        /// The minute argument is unused; the chaos check reads Clock.Instance.CurrentMinute
        /// itself.
        /// </summary>
        private void OnMinuteTick(int currentMinute)
        {
            CheckChaosModeSurvive30Min();
        }

        /// <summary>
        /// Tiers are tested from the highest down and each one returns, so a call unlocks at most
        /// one achievement: 1600 kills unlocks only the second tier, and 400 unlocks nothing.
        /// </summary>
        public void CheckEnemiesKilled(int kills)
        {
            if (GameplayManager.instance.IsModMap)
                return;

            if (kills >= 2500)
            {
                SteamStatsAndAchievements.UnlockAchievement("Strategist_III_name");
                return;
            }

            if (kills >= 1500)
            {
                SteamStatsAndAchievements.UnlockAchievement("Strategist_II_name");
                return;
            }

            if (kills >= 500)
            {
                SteamStatsAndAchievements.UnlockAchievement("Strategist_I_name");
                return;
            }
        }

        public void CheckEnemiesKilledByHero(int kills)
        {
            if (GameplayManager.instance.IsModMap)
                return;

            if (kills >= 500)
            {
                SteamStatsAndAchievements.UnlockAchievement("Duelist_name");
                return;
            }
        }

        /// <summary>
        /// Reads the running pack count from CardsManager instead of taking a parameter; 50 or more
        /// unlocks only the higher achievement, and 10 to 49 the lower one.
        /// </summary>
        public void CheckPackBuyedAchiev()
        {
            if (GameplayManager.instance.IsModMap)
                return;

            if (CardSystem.CardsManager.instance.PackOfCardsBuyed >= 50)
            {
                SteamStatsAndAchievements.UnlockAchievement("Collector_name");
                return;
            }

            if (CardSystem.CardsManager.instance.PackOfCardsBuyed >= 10)
            {
                SteamStatsAndAchievements.UnlockAchievement("Starting_Deck_name");
                return;
            }
        }

        /// <summary>
        /// Iron, stone and wood thresholds compare the cumulative StatsManager total stored under
        /// "Gathered_" plus the resource name, not amount; for example "Wood_res_name" reads
        /// "Gathered_Wood_res_name" against 60000. Gold only adds amount to a Steam stat. Unknown
        /// names do nothing.
        /// </summary>
        public void OnResourceGathered(string resource, int amount)
        {
            if (GameplayManager.instance.IsModMap)
                return;

            if (resource == "Iron_res_name")
            {
                if (StatsManager.instance.GetStat("Gathered_" + resource) >= 5000)
                {
                    SteamStatsAndAchievements.UnlockAchievement("Efficient_Industry_name");
                    return;
                }
            }

            if (resource == "Stone_res_name")
            {
                if (StatsManager.instance.GetStat("Gathered_" + resource) >= 30000)
                {
                    SteamStatsAndAchievements.UnlockAchievement("Stone_Age_name");
                    return;
                }
            }

            if (resource == "Wood_res_name")
            {
                if (StatsManager.instance.GetStat("Gathered_" + resource) >= 60000)
                {
                    SteamStatsAndAchievements.UnlockAchievement("Great_felling_name");
                    return;
                }
            }

            if (resource == "Gold_res_name")
            {
                IncreaseStat("stat_GoldGathered", amount);
            }
        }

        /// <summary>
        /// Maps each boss ID to one achievement by exact, case-sensitive comparison; an unlisted ID
        /// unlocks nothing.
        /// </summary>
        public void OnBossKill(string bossID)
        {
            if (GameplayManager.instance.IsModMap)
                return;

            if (bossID == "Orc_Chieftain_BOSS_enemy")
            {
                SteamStatsAndAchievements.UnlockAchievement("Da_Boos_name");
            }
            else if (bossID == "Giant_BOSS_enemy")
            {
                SteamStatsAndAchievements.UnlockAchievement("Mountain_Legend_name");
            }
            else if (bossID == "wild_hunt_boss_enemy")
            {
                SteamStatsAndAchievements.UnlockAchievement("Ghostbuster_name");
            }
            else if (bossID == "dark_mage")
            {
                SteamStatsAndAchievements.UnlockAchievement("Inquisitor__name");
            }
            else if (bossID == "great_summoner")
            {
                SteamStatsAndAchievements.UnlockAchievement("Banishment_name");
            }
            else if (bossID == "Shaman_BOSS_enemy")
            {
                SteamStatsAndAchievements.UnlockAchievement("Abracadabra_name");
            }
        }

        public void OnTownHallUpgrade(string ID)
        {
            if (GameplayManager.instance.IsModMap)
                return;

            if (ID == "TechTree_Lv3_Major")
            {
                SteamStatsAndAchievements.UnlockAchievement("The_Castle_name");
            }
            else if (ID == "TechTree_Lv5_Major")
            {
                SteamStatsAndAchievements.UnlockAchievement("Great_Stronghold_name");
            }

            // Runs on every upgrade whatever the ID. When the number of game upgrades equals the
            // unlocked upgrades plus the unlocked endless-mode upgrades, the full-rebuild
            // achievement unlocks; only the counts are compared.
            if (UpgradesManager.instance.GameUpgrades.Count == UpgradesManager.instance.UnlockedUpgrades.Count + UpgradesManager.instance.UnlockedEndlessModeUpgrades.Count)
            {
                SteamStatsAndAchievements.UnlockAchievement("Rebuilding_the_Kingdom_name");
            }
        }

        /// <summary>
        /// 50000 is tested against the single value passed in, and whether that value is a running
        /// total depends on the caller; OnDealDamage works the same way.
        /// </summary>
        public void OnTakeDamage(int amount)
        {
            if (GameplayManager.instance.IsModMap)
                return;

            if (amount >= 50000)
            {
                SteamStatsAndAchievements.UnlockAchievement("Hold_the_Door_name");
            }
        }

        public void OnDealDamage(int amount)
        {
            if (GameplayManager.instance.IsModMap)
                return;

            if (amount >= 50000)
            {
                SteamStatsAndAchievements.UnlockAchievement("One_Man_Army_name");
            }
        }

        public void OnHeroRessurrect()
        {
            if (GameplayManager.instance.IsModMap)
                return;

            SteamStatsAndAchievements.UnlockAchievement("Back_in_Action_name");
        }

        /// <summary>
        /// Public entry for unlocking by ID, with the same mod-map guard as the other methods.
        /// </summary>
        public void UnlockAchievement(string id)
        {
            if (GameplayManager.instance.IsModMap)
                return;

            SteamStatsAndAchievements.UnlockAchievement(id);
        }

        /// <summary>
        /// Needs chaos mode on, an endless map, minute 30 or later and a selected map. It runs on
        /// every minute tick, so from minute 30 on each tick logs and requests the same unlock
        /// again.
        /// </summary>
        public void CheckChaosModeSurvive30Min()
        { 
            if (!ChaosModeManager.instance.IsOn)
                return;

            if (!GameplayManager.instance.IsEndlessMap)
                return;

            if (Clock.Instance.CurrentMinute < 30)
                return;

            if (GameplayManager.instance.SelectedMap == null)
                return;

            print("Achievement: " + GameplayManager.instance.SelectedMap.AchievForSurviveChaosMode);

            UnlockAchievement(GameplayManager.instance.SelectedMap.AchievForSurviveChaosMode);
        }
        #endregion
    }
}
