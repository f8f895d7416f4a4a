/*
 * Scripts one map's AI enemies. On start it prepares every wave entry, and one second later it
 * places a guarding spearman flag at the first point of interest. Each minute tick launches a raid
 * whose tier grows with elapsed minutes: it picks one matching wave at random and spawns that
 * wave's flags for the AI side at raid points. Destroying the "BarbArrowTowerT1" building grants
 * fate points and releases a staggered group of spearmen from the tower's spot. The three event
 * subscriptions made in Start are removed again in OnDestroy.
 */
using System.Collections;
using DamageNumbersPro;
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.LocalizationSystem;
using SoltaVex.Citizens.Managers.VisualEffectsManager;
using System.Collections.Generic;
using System.Linq;
using SoltaVex.Citizens.Troops;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class Map6 : MonoBehaviour
    {
        private int lastActiveFlags = 0;

        private BattlePlayer Ai => NewBattlefield.Instance.GetAiBattlePlayer();

        private BattlePlayer Player => NewBattlefield.Instance.GetPlayerBattlePlayer();

        /// <summary>
        /// Debug helper that logs how many AI-owned flags have the given unit id.
        /// </summary>
        private void LogAiFlagCount(string id)
        {
            Debug.Log(GetNumOfFlags(id, Ai));
        }

        // Start is called before the first frame update
        private void Start()
        {
            ActionsManager.instance.Time.OnSecondTickCallback += OnSecondTickCallback;
            ActionsManager.instance.Time.OnMinuteTickCallback += OnMinuteTickCallback;
            ActionsManager.instance.Buildings.OnDestroyBuildingCallback += OnDestroyBuildingCallback;

            foreach (var wave in Waves)
            {
                // Each holder is handed back to its own Wave for calculation before any raid can
                // choose it.
                wave.Wave.CalculateWave(wave);
            }

            // Invoke finds DelayStart by its name, so renaming that method silently stops the
            // initial spawn.
            Invoke("DelayStart", 1f);
        }

        private void OnDestroyBuildingCallback(Building building)
        {
            if (building.ID == "BarbArrowTowerT1")
            {
                FateManager.instance.AddFatePoints(200);

                var delay = 0f;

                // This spawns five flags of 10 sub-units each, with delays of 0, 0.3, 0.6, 0.9 and
                // 1.2 s, so they appear one after another at the tower.
                for (int i = 0; i < 5; i++)
                {
                    // Vector3 is a struct, so the tower's position is copied now and the coroutine
                    // keeps that copy.
                    StartCoroutine(SpawnUnitCoroutine("Barb_Spearman_enemy", false, 10, building.transform.position, delay));
                    delay += 0.3f;
                }
            }
        }

        private void SpawnUnit(string unitId, bool guardMode, int subUnits, Vector3 pos)
        {
            var unit = UnitsManager.instance.GameUnitObjects.FirstOrDefault(n => n.ID == unitId);
            var spawnedFlag = NewBattlefield.Instance.SpawnFlagGeneric(unit, pos, Ai, false, false);
            spawnedFlag.SetupUnits(unit, subUnits);
            if (guardMode)
            {
                spawnedFlag.GuardMode = true;
                spawnedFlag.SavedSpecialPosition = spawnedFlag.CachedTransform.position;
            }

            spawnedFlag.UnitStats.PointsPerUnit = 0;
        }

        private IEnumerator SpawnUnitCoroutine(string unitId, bool guardMode, int subUnits, Vector3 pos, float delay)
        {
            // After waiting delay seconds, this runs the same steps as SpawnUnit.
            yield return new WaitForSeconds(delay);
            var unit = UnitsManager.instance.GameUnitObjects.FirstOrDefault(n => n.ID == unitId);
            var spawnedFlag = NewBattlefield.Instance.SpawnFlagGeneric(unit, pos, Ai, false, false);
            spawnedFlag.SetupUnits(unit, subUnits);
            if (guardMode)
            {
                spawnedFlag.GuardMode = true;
                spawnedFlag.SavedSpecialPosition = spawnedFlag.CachedTransform.position;
            }

            spawnedFlag.UnitStats.PointsPerUnit = 0;
        }

        private void DelayStart()
        {
            // PositionsOfInterest needs at least one entry: FirstOrDefault on an empty list
            // returns null, and reading .position from null throws.
            SpawnUnit("Barb_Spearman_enemy", true, 10, PositionsOfInterest.FirstOrDefault().position);
        }

        private void OnDestroy()
        {
            ActionsManager.instance.Time.OnSecondTickCallback -= OnSecondTickCallback;
            ActionsManager.instance.Time.OnMinuteTickCallback -= OnMinuteTickCallback;
            ActionsManager.instance.Buildings.OnDestroyBuildingCallback -= OnDestroyBuildingCallback;
        }

        /// <summary>
        /// Counts the player's flags that are neither buildings nor caravans.
        /// </summary>
        private int PlayerCombatFlags()
        {
            int num = 0;
            foreach (var flag in NewBattlefield.Instance.GetPlayerBattlePlayer().OwnedFlags)
            {
                if (!flag.UnitStats.IsBuilding && !flag.UnitStats.IsCaravan)
                {
                    num++;
                }
            }

            return num;
        }

        /// <summary>
        /// Counts the flags of player whose Id exactly equals unitId.
        /// </summary>
        private int GetNumOfFlags(string unitId, BattlePlayer player)
        {
            int num = 0;
            foreach (var flag in player.OwnedFlags)
            {
                if (flag.Id == unitId)
                {
                    num++;
                }
            }

            return num;
        }

        /// <summary>
        /// Minutes 0–9 choose "small", 10–14 "medium" and 15 onward "large". For example, minute 11
        /// fails the first test and passes the second, so it gives "medium". The second and third
        /// branches pick the same tier.
        /// </summary>
        private void OnMinuteTickCallback(int currentminute)
        {
            if (currentminute < 10)
            {
                DoRaid("small");
                return;
            }
            else if (currentminute < 12)
            {
                DoRaid("medium");
                return;
            }
            else if (currentminute < 15)
            {
                DoRaid("medium");
                return;
            }
            else
            {
                DoRaid("large");
                return;
            }
        }

        private void DoRaid(string raidId)
        {
            // This is a prefix match: "medium" selects every wave whose Id begins with that word,
            // and GetRandomElement then chooses one of them.
            var groups = Waves.Where(n => n.Id.StartsWith(raidId)).ToList();
            var choice = groups.GetRandomElement();

            var holders = choice.FlagsToSpawn;

            foreach (var holder in holders)
            {
                foreach (var flag in holder.Flags)
                {
                    // Each flag draws its own raid position, so the flags of one raid can appear
                    // at different points.
                    SpawnUnit(flag.Unit.ID, false, flag.SquadSize,
                        RaidPositions.GetRandomElement().transform.position);
                }
            }
        }


        private void OnSecondTickCallback(int currentsecond)
        {
        }

        public List<Transform> PositionsOfInterest = new();
        public List<WaveHolder> Waves = new();
        public List<Transform> RaidPositions = new();
        public int RaidStrength = 1;
    }
}
