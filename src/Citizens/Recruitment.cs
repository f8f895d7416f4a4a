/*
 * Recruits Unit at a spawn area, through a building's timed queue or at once. With both an
 * OwnerBuilding and a click action, Recruit adds a Recruit entry to that building's
 * RecruitmentQueue and takes the unit's resources, and CancelRecruit removes the newest matching
 * entry and refunds; otherwise a flag spawns immediately and the recruited callback fires.
 * RecruitOnStart makes one free recruit a second after Start, of the active deck's hero when
 * RecruitHero is set.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using SoltaVex.Citizens.Resources;
using SoltaVex.Citizens.Troops;
using SoltaVex.CardSystem;
using SoltaVex.Citizens.Buildings;

namespace SoltaVex.Citizens
{
    public class Recruitment : MonoBehaviour
    {
        public Building OwnerBuilding;

        public bool RecruitHero;
        public UnitObject Unit;
        public SpawnArea SpawnPoint;

        int lastSpawnPointIndex = -1;

        public bool RecruitOnStart;

        void Start()
        {
            if (RecruitOnStart)
            {
                if (RecruitHero)
                {
                    Unit = CardsManager.instance.ActiveDeck.Hero;
                }
                // Only the delayed start recruit is free: Recruit sets this back to true when it
                // finishes.
                _takeResources = false;
                // Invoke finds the method by its name string, so renaming InvokeWrapper silently
                // stops the start recruit.
                Invoke("InvokeWrapper", 1f);
            }
        }

        void InvokeWrapper()
        {
            Recruit();
        }

        public void CancelRecruit(ClickActions action = null)
        {
            if (OwnerBuilding != null && action != null)
            {
                // LastOrDefault cancels the most recently queued entry from this owner with this
                // action.
                var item = OwnerBuilding.RecruitmentQueue.Recruitments.LastOrDefault(
                n => n.Owner == this && n.ClickAction == action);
                if (item != null)
                {
                    OwnerBuilding.RecruitmentQueue.Recruitments.Remove(item);
                    Unit.RefundResources();
                }
            }
        }

        bool _takeResources = true;

        public void Recruit(ClickActions action = null)
        {
            var spawnPosition = SpawnPoint.transform.position;

            if (_takeResources)
            {
                foreach (var item in Unit.GetCosts())
                {
                    // Only the first cost whose resource is named Gold_res_name counts; its amount
                    // is subtracted from the GoldSpent stat, e.g. a stat of 0 and a cost of 30
                    // give -30.
                    if (item.Resource.Name == "Gold_res_name")
                    {

                        StatsManager.instance.SetStat("GoldSpent", StatsManager.instance.GetStat("GoldSpent") - item.Amount);
                        break;
                    }
                }
            }

            if (OwnerBuilding != null && action != null)
            {
                // The queue spawns the unit when Time runs out; SpawnPosition is captured now, so
                // moving the spawn point later doesn't move queued units.
                OwnerBuilding.RecruitmentQueue.Recruitments.Add(
                    new Recruit()
                    {
                        ClickAction = action,
                        Owner = this,
                        Time = Unit.RecruitmentTime,
                        OriginalTime = Unit.RecruitmentTime,
                        SpawnPosition = spawnPosition
                    });
                Unit.TakeResources();
            }
            else
            {
                var flag = SpawnPoint.SpawnFlag(Unit, spawnPosition, _takeResources, true);
                flag.SpawnUnit(50);
                ActionsManager.instance.Units.CallOnUnitRecruitedCallback(flag);
            }

            if (!_takeResources)
            {
                _takeResources = true;
            }
        }

        /// <summary>
        /// These context menu entries run the existence checks from the inspector and log the
        /// result.
        /// </summary>
        [ContextMenu("Unit exist")]
        public void DebugUnitExist()
        {
            Debug.Log(UnitExists());
        }

        public bool UnitExists()
        {
            // Compares each owned flag's original unit with Unit, so any live flag of this unit
            // counts.
            if (SpawnPoint.BattlePlayer.OwnedFlags.Any(n => n.UnitStats.Original == Unit))
            {
                return true;
            }

            return false;
        }

        [ContextMenu("Unit does not exist")]
        public void DebugUnitDoesNotExist()
        {
            Debug.Log(UnitDoesNotExist());
        }

        public bool UnitDoesNotExist()
        {
            if (SpawnPoint.BattlePlayer.OwnedFlags.Any(n => n.UnitStats.Original == Unit))
            {
                return false;
            }

            return true;
        }
    }
}
