/*
 * Describes what must be achieved on a referenced map before something unlocks: complete it,
 * survive a set time, clear a named nightmare mode, or any mix of these switched on by the bool
 * flags. IsUnlocked reads the map's record from GameplayManager's statistics, looked up by the
 * map's Name. It fails at the first enabled condition that is not met. With no map set, the
 * condition counts as met and has an empty description.
 */
using SoltaVex.Citizens;
using SoltaVex.Citizens.LocalizationSystem;
using System;
using UnityEngine;

namespace SoltaVex.BattleGame
{
    [Serializable]
    public class MapUnlockCondition
    {
        public MapObject map;
        public string descriptionKey = "";
        public bool mapCompleted;
        public bool timeSurvived;
        [SerializeField]
        public int timeSurvived_Minutes;
        [SerializeField]
        public int timeSurvived_Seconds;

        public bool nightmareCompleted;
        [SerializeField]
        public string nightnareID;


        public bool IsUnlocked()
        {
            if(map == null)
            {
                return true;
            }
            MapStat stat = GameplayManager.instance.mapStatistics.GetMapStat(map.Name);
            if(stat == null)
            {
                return false;
            }
            
            // The best time must reach minutes:seconds; e.g. with 5 and 0 required, a best of 4:59
            // fails and 5:00 passes.
            if (timeSurvived && stat .MaxTimePlayed < new TimeSpan(0, timeSurvived_Minutes, timeSurvived_Seconds) )
            {
                return false;
            }

            if (mapCompleted && !stat.Completed)
            {
                return false;
            }

            if (nightmareCompleted && !stat.CompletedNightmares.Contains(nightnareID))
            {
                return false;
            }

            return true;
        }


        public string GetDescription()
        {
            if(map == null)
            {
                return "";
            }

            // In demo builds every map-bound condition shows the full-version text instead of its
            // own.
            if (GameplayManager.instance.Demo)
            {
                return LocalizationManager.instance.GetText("Condition_AvailableInFullVersion");
            }


            // The localized description receives the localized map name as {0}, the minutes as {1}
            // and the seconds as {2}.
            return string.Format(LocalizationManager.instance.GetText(descriptionKey), LocalizationManager.instance.GetText(map.Name),timeSurvived_Minutes,timeSurvived_Seconds);
        }
    }
}
