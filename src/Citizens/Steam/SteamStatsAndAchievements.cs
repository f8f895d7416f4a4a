/*
 * Static helpers over the Steamworks integration's SteamSettings lists. Achievements are found by
 * Id in SteamSettings.Achievements and stats by statName in SteamSettings.Stats, each through
 * FirstOrDefault. Every write is followed by Store or StoreStats inside the same method. Each
 * method returns false when the lookup finds nothing and true once the write and store calls have
 * been made. Public entry points are the three achievement lists, the unlock check, the unlock
 * itself and the int increase by name; setting, decreasing and float increasing are private.
 */
using System.Collections.Generic;
using System.Linq;
using HeathenEngineering.SteamworksIntegration;
using UnityEngine;

namespace SoltaVex.Citizens.Steam
{
    public static class SteamStatsAndAchievements
    {
        /// <summary>
        /// Returns the settings list itself, so callers see and can change the live collection.
        /// </summary>
        public static List<AchievementObject> AllAchievements => SteamSettings.Achievements;
        /// <summary>
        /// Builds a new filtered list on every read, so changing the result leaves SteamSettings
        /// untouched.
        /// </summary>
        public static List<AchievementObject> UnlockedAchievements => SteamSettings.Achievements.Where(achievement => achievement.IsAchieved).ToList();
        public static List<AchievementObject> MissingAchievements => SteamSettings.Achievements.Where(achievement => !achievement.IsAchieved).ToList();
        /// <summary>
        /// Checks if an achievement is unlocked.
        /// </summary>
        public static bool IsAchievementUnlocked(string achievementId)
        {
            // FirstOrDefault takes the first matching Id and returns null if none matches; an
            // unknown Id therefore reads as not unlocked.
            AchievementObject achievement = SteamSettings.Achievements.FirstOrDefault(achievement => achievement.Id == achievementId);
            return achievement != null && achievement.IsAchieved;
        }

        /// <summary>
        /// Unlocks an achievement if it's not already unlocked.
        /// </summary>
        public static bool UnlockAchievement(string achievementId)
        {
            AchievementObject achievement = SteamSettings.Achievements.FirstOrDefault(achievement => achievement.Id == achievementId);
            // Returns false both for an unknown Id and for one already unlocked, so true means
            // this call did the unlock.
            if (achievement == null || achievement.IsAchieved)
            {
                return false;
            }

            achievement.Unlock();
            // Store runs right after Unlock, so the unlock is committed within this call and not
            // left pending.
            achievement.Store();

            return true;
        }

        /// <summary>
        /// Sets an int stat value.
        /// </summary>
        private static bool SetStatValue(string statName, int statValue)
        {
            // Exact string match on statName; the first match wins when names repeat.
            StatObject statObject = SteamSettings.Stats.FirstOrDefault(statObject => statObject.statName == statName);
            if (statObject == null)
            {
                return false;
            }

            return statObject.SetStatValue(statValue);
        }

        /// <summary>
        /// Extension overload reached from the name-based one; its null check also covers direct
        /// calls on a null StatObject.
        /// </summary>
        private static bool SetStatValue(this StatObject statObject, int statValue)
        {
            if (statObject == null)
            {
                return false;
            }

            statObject.SetIntStat(statValue);
            statObject.StoreStats();

            return true;
        }

        /// <summary>
        /// Sets a float stat value.
        /// </summary>
        private static bool SetStatValue(string statName, float statValue)
        {
            StatObject statObject = SteamSettings.Stats.FirstOrDefault(statObject => statObject.statName == statName);
            if (statObject == null)
            {
                return false;
            }

            return statObject.SetStatValue(statValue);
        }

        /// <summary>
        /// Float twin of the int setter: writes through SetFloatStat and then stores.
        /// </summary>
        private static bool SetStatValue(this StatObject statObject, float statValue)
        {
            if (statObject == null)
            {
                return false;
            }

            statObject.SetFloatStat(statValue);
            statObject.StoreStats();

            return true;
        }

        /// <summary>
        /// Increases an int stat value.
        /// </summary>
        public static bool IncreaseStatValue(string statName, int statValue)
        {
            // The only public stat method; it resolves the name and hands off to the int extension
            // overload.
            StatObject statObject = SteamSettings.Stats.FirstOrDefault(statObject => statObject.statName == statName);
            if (statObject == null)
            {
                return false;
            }

            return statObject.IncreaseStatValue(statValue);
        }

        private static bool IncreaseStatValue(this StatObject statObject, int statValue)
        {
            if (statObject == null)
            {
                return false;
            }

            // Read-modify-write: if the stat holds 5 and statValue is 3, 8 is written and stored.
            int currentValue = statObject.GetIntValue();
            int newValue = currentValue + statValue;

            statObject.SetIntStat(newValue);
            statObject.StoreStats();

            return true;
        }

        /// <summary>
        /// Increases a float stat value.
        /// </summary>
        private static bool IncreaseStatValue(string statName, float statValue)
        {
            StatObject statObject = SteamSettings.Stats.FirstOrDefault(statObject => statObject.statName == statName);
            if (statObject == null)
            {
                return false;
            }

            return statObject.IncreaseStatValue(statValue);
        }

        private static bool IncreaseStatValue(this StatObject statObject, float statValue)
        {
            if (statObject == null)
            {
                return false;
            }

            float currentValue = statObject.GetFloatValue();
            // Same read-add-write as the int version, using float values: 1.5 plus 0.25 stores
            // 1.75.
            float newValue = currentValue + statValue;

            statObject.SetFloatStat(newValue);
            statObject.StoreStats();

            return true;
        }

        /// <summary>
        /// Decreases an int stat value.
        /// </summary>
        private static bool DecreaseStatValue(string statName, int statValue)
        {
            StatObject statObject = SteamSettings.Stats.FirstOrDefault(statObject => statObject.statName == statName);
            if (statObject == null)
            {
                return false;
            }

            return statObject.DecreaseStatValue(statValue);
        }

        private static bool DecreaseStatValue(this StatObject statObject, int statValue)
        {
            if (statObject == null)
            {
                return false;
            }

            int currentValue = statObject.GetIntValue();
            // Subtracts with no floor, so 2 minus 5 stores -3, and a negative statValue raises the
            // stat instead.
            int newValue = currentValue - statValue;

            statObject.SetIntStat(newValue);
            statObject.StoreStats();

            return true;
        }

        /// <summary>
        /// Decreases a float stat value.
        /// </summary>
        private static bool DecreaseStatValue(string statName, float statValue)
        {
            StatObject statObject = SteamSettings.Stats.FirstOrDefault(statObject => statObject.statName == statName);
            if (statObject == null)
            {
                return false;
            }

            return statObject.DecreaseStatValue(statValue);
        }

        private static bool DecreaseStatValue(this StatObject statObject, float statValue)
        {
            if (statObject == null)
            {
                return false;
            }

            float currentValue = statObject.GetFloatValue();
            // Float subtraction, also with no lower bound.
            float newValue = currentValue - statValue;

            statObject.SetFloatStat(newValue);
            statObject.StoreStats();

            return true;
        }
    }
}
