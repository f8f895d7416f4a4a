/*
 * Runs the level lifecycle for one map. LoadScene records the chosen map before loading.
 * CallOnMapStartCallback resets resources, runs the start callback, subscribes to building, time,
 * finish and victory events, and announces the level start. While a level runs, losing the
 * building with ID "Townhall" raises defeat, each minute tick records the longest time played, and
 * victory marks the map completed; defeat and victory both set IsGameEnded. SetLevelFinished
 * unsubscribes, records play time, pays gold for minutes played and clears the chosen mod and
 * mission. Statistics go to the shared mapStatistics object, keyed by map name.
 */
using SoltaVex.BattleGame;
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

namespace SoltaVex.Citizens
{
    public class GameplayManager : MonoBehaviour
    {
        /// <summary>
        /// Singleton set by the first Awake; later copies destroy their whole GameObject.
        /// </summary>
        public static GameplayManager instance;

        public bool Demo;
        public int demo_CardDrawLimit = 3;
        public List<MapObject> demo_MapAvailable;
        [SerializeField]
        public List<Building> GameBuildings;
        public MapObject SelectedMap;

        /// <summary>
        /// Default rate of 100. Each payout calculation overwrites it with the selected map's rate,
        /// and that rate is kept afterwards.
        /// </summary>
        private int goldPerMinute = 100;
        public delegate void OnMapState();
        public OnMapState mapStartCallBack;
        public bool IsModMap;
        public bool IsEndlessMap;
        public List<MapObject> GameMaps = new List<MapObject>();
        public MapStatistics mapStatistics = new MapStatistics();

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
            SetUpDemo();
        }

        public void CallOnMapStartCallback()
        {
            ResourcesManager.instance.ResetResourcesAtMapStart();

            if (mapStartCallBack != null)
            {
                mapStartCallBack();
            }

            // These handlers are removed again in SetLevelFinished, and first here (OnDestroy
            // removes them), so a level left without finishing leaves no second subscription.
            OnDestroy();
            ActionsManager.instance.Buildings.OnDestroyBuildingCallback += CheckGameOver;
            ActionsManager.instance.Game.OnLevelFinishCallback += SetLevelFinished;
            ActionsManager.instance.Time.OnMinuteTickCallback += CheckMaxTimePlayed;
            ActionsManager.instance.Game.OnLevelVictoryCallback += SetMapVictory;

            // The mod and endless flags are only updated when their managers exist; otherwise they
            // keep the values from the previous level.
            if (ModManager.instance)
            {
                IsModMap = ModManager.instance.ChosenMod != null;
            }

            if (NightmareModeManager.instance)
            {
                IsEndlessMap = NightmareModeManager.instance.Mode != null && NightmareModeManager.instance.Mode.IsEndless;
            }

            // Announced last, after subscriptions and flags are set, so level-start listeners see
            // this level's mod and endless state.
            ActionsManager.instance.Game.CallOnLevelStarted();
        }

        private void OnDestroy()
        {
            ActionsManager.instance.Buildings.OnDestroyBuildingCallback -= CheckGameOver;
            ActionsManager.instance.Game.OnLevelFinishCallback -= SetLevelFinished;
            ActionsManager.instance.Time.OnMinuteTickCallback -= CheckMaxTimePlayed;
            ActionsManager.instance.Game.OnLevelVictoryCallback -= SetMapVictory;
        }

        private void SetLevelFinished()
        {
            // Unsubscribing first makes the finish handling run once per level. It also stops
            // defeat, minute ticks and victory from touching statistics after the level ends.
            ActionsManager.instance.Game.OnLevelFinishCallback -= SetLevelFinished;
            ActionsManager.instance.Buildings.OnDestroyBuildingCallback -= CheckGameOver;
            ActionsManager.instance.Time.OnMinuteTickCallback -= CheckMaxTimePlayed;
            ActionsManager.instance.Game.OnLevelVictoryCallback -= SetMapVictory;

            // Total time is recorded before the gold payout. Both read the selected map, and the
            // payout also reads the clock's current minute.
            SetTotalPlayedTime();
            AddGoldForPlayingTime();
            Debug_LevelFinish();
            // Clearing the chosen mod means the next level start reports IsModMap as false unless
            // a mod is chosen again.
            ModManager.instance.ChosenMod = null;
            ModManager.instance.ChosenMission = null;
        }

        private void CheckGameOver(Building building)
        {
            // Any other destroyed building is ignored; only the one with ID "Townhall" ends the
            // level in defeat.
            if (building.ID != "Townhall")
            {
                return;
            }

            ActionsManager.instance.Game.CallOnLevelDefeat();
            GameStateManager.Instance.IsGameEnded = true;
        }

        public void LoadScene(MapObject _scene)
        {
            // The map is stored before the loading scene starts, so code running after the load,
            // such as the gold payout, can read SelectedMap.
            SelectedMap = _scene;
            SceneManager.LoadSceneAsync("LoadingScene");
        }

        public int GetGoldAmountForPlayingTime()
        {
            // Without a clock no minutes can be counted, so no gold is paid.
            if (Clock.Instance == null)
            {
                return 0;
            }

            if (SelectedMap != null)
            {
                goldPerMinute = SelectedMap.GetGoldPerMinute();
            }

            // For example, 12 minutes at the default 100 gold per minute gives 1200 gold.
            return Clock.Instance.CurrentMinute * goldPerMinute;
        }

        private void AddGoldForPlayingTime()
        {
            int goldForTime = GetGoldAmountForPlayingTime();
            ResourcesManager.instance.AddGold(goldForTime);
            Debug.Log("Add gold after end: " + goldForTime);
        }

        public Building GetBuidling(string id)
        {
            // Returns the first building whose ID matches exactly, or null when none does.
            return GameBuildings.FirstOrDefault(item => item.ID == id);
        }

        private void CheckMaxTimePlayed(int currentMinute)
        {
            if (SelectedMap == null)
            {
                Debug.Log("Map not selected, playing directly from the scene, you naughty boy?");
                return;
            }
            // TimeSpan(0, minutes, 0) carries whole hours over, so minute 90 is stored as 1:30:00.
            mapStatistics.SetMaxTimePlayed(SelectedMap.Name, new TimeSpan(0, currentMinute, 0));
        }

        private void SetTotalPlayedTime()
        {
            mapStatistics.AddTotalTimePlayes(SelectedMap.Name);
        }

        private void SetMapVictory()
        {
            mapStatistics.SetMapCompleted(SelectedMap.Name);
            // Marking the game ended makes later Unpause calls do nothing.
            GameStateManager.Instance.IsGameEnded = true;
        }

        #region DEMO
        private void SetUpDemo()
        {
            if (!Demo)
            {
                return;
            }

        }
        #endregion

        private void Debug_LevelFinish()
        {
            // Log-only summary of the finished level. The gold sources come from StatsManager
            // counters, and the time payout is recalculated from the current minute.
            StringBuilder print = new StringBuilder();
            print.AppendLine();
            print.AppendLine(" === END GAME =====================================================================");
            print.AppendLine("Time Played: " + Clock.Instance.GetTime());
            print.AppendLine("Player Gold: " + ResourcesManager.instance.GetGoldAmount());

            print.AppendLine(" === MAP STATS ==");
            StatsManager stats = StatsManager.instance;
            if (stats != null)
            {
                float goldFromBuildings  = stats.GetResourceGatheredStat("Gold_res_name");
                float goldFromTime = GetGoldAmountForPlayingTime();
                float goldFromCaravan = stats.GetStat("CaravanGold");
                float goldFromLoot = stats.GetStat("LootGold");
                float goldFromOther = stats.GetStat("Other");
                float goldSpent = stats.GetStat("GoldSpent");
                // Spent gold is printed but not subtracted, so Total Gold is what was earned. For
                // example, 500 from buildings plus 1200 from time gives 1700.
                float totalGold = goldFromBuildings + goldFromTime + goldFromCaravan + goldFromLoot + goldFromOther;

                print.AppendLine("Gold for PlayingTime: " + goldFromTime);
                print.AppendLine("Gold from Buildings: " + goldFromBuildings);
                print.AppendLine("Gold from Caravans: " + goldFromCaravan);
                print.AppendLine("Gold from Loot: " + goldFromLoot);
                print.AppendLine("Gold from Other: " + goldFromOther);
                print.AppendLine("Gold Spent: " + goldSpent);
                print.AppendLine("Total Gold: " + totalGold);
            }

            print.AppendLine();
            Debug.Log(print);
        }
    }
}
