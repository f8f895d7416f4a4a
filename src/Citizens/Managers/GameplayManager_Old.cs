/*
 * Holds game-wide values: the list of civilisations, the unit multipliers per difficulty, lifetime
 * stats in PersistentStats and per-level stats in LevelStats. After Start, a repeating one-second
 * timer adds to the played time. GetUnitsMultiplier reads the current difficulty from
 * LevelManager. LevelStats keeps a set of strings with a change callback, fed through
 * SetStringOnClick.
 */
using System;
using System.Collections.Generic;
using Databox;
using SoltaVex.Citizens.Cultures;
using UnityEngine;
using System.Linq;

namespace SoltaVex.Citizens.Managers
{
    /// <summary>
    /// Handles overaching game values
    /// </summary>
    public class GameplayManager_Old :  MonoBehaviour
    {

        public static GameplayManager_Old instance;
        public List<SoltaVex.Citizens.Cultures.Civilisation> CurrentCivs = new List<Civilisation>();
        [Header("Units multiplier")]
        public float unitMultiplier_Hard = 1.1f;
        public float unitMultiplier_HardCore = 1.2f;

        public delegate void OnRefreshUI();
        public OnRefreshUI OnRefreshUICallback;

        public Civilisation PlayerCiv
        {
            get
            {
                // First throws if no civilisation in CurrentCivs has IsPlayer set.
                return CurrentCivs.First(n => n.IsPlayer == true);
            }
        }

        public Civilisation RuinsCiv
        {
            get
            {
                // The ruins civilisation is the one whose Id is "-1"; First throws when none
                // matches.
                return CurrentCivs.First(n => n.Id == "-1");
            }
        }

        public PersistentStats PersistentStats;
        public LevelStats LevelStats;

        public List<Ship> ships = new List<Ship>();

        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
                // A PersistentStats that is already assigned, for example in the inspector, is
                // kept; only a missing one is created.
                if (PersistentStats == null) { PersistentStats = new PersistentStats(); }

            }
            else
            {
                // Only the duplicate component is destroyed, not its GameObject.
                Destroy(this);
            }
        }
        void Start() {
            // The first call comes after one second and then every second, so playedTime counts
            // whole seconds.
            InvokeRepeating("Timer",1,1);

        }

        public void ResetLevelStats() {
            LevelStats = new LevelStats();
        }
        void Timer()
        {
            if (PersistentStats != null) { PersistentStats.playedTime++; }
        }
        /// <summary>
        /// Example: on HARD with the default fields this returns 1.1; EASY and any unlisted
        /// difficulty give 1.
        /// </summary>
        public float GetUnitsMultiplier() {
            switch (LevelManager.instance.currentDifficulty) { 
                case Levels.Level.Difficulty.EASY:
                    return 1;
                case Levels.Level.Difficulty.HARD:
                    return unitMultiplier_Hard;
                case Levels.Level.Difficulty.HARDCORE:
                    return unitMultiplier_HardCore;
                default : return 1;
            }
        }

        public void SetStringOnClick(string str) {
            LevelStats.SetString(str);
        }
    }



    [Serializable]
    public class LevelStats {

        public delegate void StringSetAction();
        public StringSetAction OnStringSetChangedCallback;
        public List<string> StringSet = new List<string>();
        public string LastStringSet = "";
        public bool ClickedSun;
        public int BuildingsBuilt;

        public void SetString(string str) {
            LastStringSet = str;
            // LastStringSet is updated even for a repeated string, but the set and the callback
            // only change for a new one.
            if (StringSet.Contains(str)) {
                return;
            }
            StringSet.Add(str);
            if(OnStringSetChangedCallback != null) OnStringSetChangedCallback(); 
        }
        public void RemoveString(string str) {

            StringSet.Remove(str);
            // The callback fires even when str was not in the set.
            if(OnStringSetChangedCallback != null) OnStringSetChangedCallback(); 
        }
        public bool IsLastStringSet(string str) {
            return (LastStringSet == str);
        }
    }
}
