/*
 * Keeps per-map progress records in a serializable list keyed by map ID: completion, which
 * nightmare modes were cleared, total play time and best single play time. Every setter goes
 * through GetMapStat. GetMapStat returns the first record with a matching ID or appends a new
 * empty one, so it never returns null, and a map gets a record the first time anything asks for
 * it. After a change the record is passed to BaseSaveManager unless the current map is a mod map.
 * In that case the change lives only in this list.
 */
using SoltaVex.Citizens;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SoltaVex.BattleGame
{
    [Serializable]
    public class MapStatistics
    {
        public List<MapStat> MapStats = new List<MapStat>();
        public void SetMapCompleted(string mapID)
        {
            MapStat stat = GetMapStat(mapID);
            stat.Completed = true;

            // Records the active nightmare mode's ID at most once; the Contains check keeps repeat
            // clears of the same mode out of the list.
            if (NightmareModeManager.instance != null && NightmareModeManager.instance.Mode!=null && !stat.CompletedNightmares.Contains(NightmareModeManager.instance.Mode.ID))
            {
                stat.CompletedNightmares.Add(NightmareModeManager.instance.Mode.ID);
            }

            if (!GameplayManager.instance.IsModMap)
            {
                BaseSaveManager.Instance.SetMapStat(stat);
            }
        }

        public void SetTotalTimePlayed(string mapID, TimeSpan totalTimePlayed)
        {
            MapStat stat = GetMapStat(mapID);
            stat.TotalTimePlayed = totalTimePlayed;

            if (!GameplayManager.instance.IsModMap)
            {
                BaseSaveManager.Instance.SetMapStat(stat);
            }
        }
        public void SetMaxTimePlayed(string mapID, TimeSpan maxTimePlayed)
        {
            MapStat stat = GetMapStat(mapID);
            // Only a longer run replaces the best time, and only then is the record saved; e.g. a
            // stored 12:30 stays when 10:00 is reported.
            if (stat.MaxTimePlayed < maxTimePlayed)
            {
                stat.MaxTimePlayed = maxTimePlayed;
                if (!GameplayManager.instance.IsModMap)
                {
                    BaseSaveManager.Instance.SetMapStat(stat);
                }    
            }
        }

        public void AddTotalTimePlayes(string mapID)
        {
            MapStat stat = GetMapStat(mapID);
            // Adds the clock's current minute and second with the hours part set to zero; e.g. a
            // clock at 7 min 15 s adds 00:07:15 to the total.
            stat.TotalTimePlayed += new TimeSpan(0,Clock.Instance.CurrentMinute, Clock.Instance.CurrentSecond);
            if (!GameplayManager.instance.IsModMap)
            {
                BaseSaveManager.Instance.SetMapStat(stat);
            }
        }

        public MapStat GetMapStat(string mapID)
        {

            // Returns on the first match, so any later record with the same ID is ignored.
            foreach (var stat in MapStats.Where(item=>item.MapID == mapID))
            {
                return stat;
            }
            MapStat newStat = new MapStat(mapID);
            MapStats.Add(newStat);
            return newStat;
        }
    }
    [Serializable]
    public class MapStat
    {
        public string MapID;
        public bool Completed = false;
        public TimeSpan TotalTimePlayed = new TimeSpan(0, 0 ,0);
        public TimeSpan MaxTimePlayed = new TimeSpan(0, 0, 0);
        public List<string> CompletedNightmares = new List<string>();

        public MapStat(string mapID)
        {
            MapID = mapID;
        }
    }
}
