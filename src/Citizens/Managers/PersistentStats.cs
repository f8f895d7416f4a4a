/*
 * Lifetime player statistics, kept as serializable fields. Each Add method raises a total and also
 * a per-ID tally. The tally is stored as two parallel lists, an ID list and an amount list that
 * share indices, and a new ID is appended together with its first amount. GameplayManager_Old's
 * timer advances playedTime once a second.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.Troops;
using SoltaVex.Citizens.Resources;

namespace SoltaVex.Citizens.Managers{
    /// <summary>
    /// Holds all details that can be viewed through the player stats, which persist through playthroughs
    /// </summary>
    [Serializable]
    public class PersistentStats
    {
        [SerializeField]
        public int playedTime;

        [Header("Battle")]
        public int invasionLost;
        public int invasionWin;
        public int enemyKilled;
        public int unitsLost;

        [Header("Buildings")]
        public int buildingBuild;
        public int buildingLost;

        public List<string> enemyKilledIds = new List<string>();
        public List<int> enemyKilledAmounts = new List<int>();
        public List<string> unitsLostIds = new List<string>();
        public List<int> unitsLostAmounts = new List<int>();
        public List<string> buildingsBuildIds = new List<string>();
        public List<int> buildingsBuildAmounts = new List<int>();

        public List<string> rawMaterialsIds= new List<string>();
        public List<int> rawMaterialsAmounts = new List<int>();


        [Header("Resources")]
        public int rawMaterialsGathered;

        [Header("Mist")]
        public int tradeTransactions;
        public void AddBuilding(Building building)
        {
            buildingBuild++;

            // Example: two buildings with ID "farm" give buildingBuild 2 and an amount of 2 at
            // farm's index. Each Contains and IndexOf pair is a linear search.
            if (buildingsBuildIds.Contains(building.ID))
            {
                buildingsBuildAmounts[buildingsBuildIds.IndexOf(building.ID)]++;
            }
            else {
                buildingsBuildIds.Add(building.ID);
                buildingsBuildAmounts.Add(1);
            }
        }

        public void AddRawMaterial(Resource rawRes, int amount)
        {
            // Unlike the other tallies, this adds amount rather than one and is keyed by the
            // resource Name: gathering 5 and then 3 of one resource stores 8.
            rawMaterialsGathered += amount;
            if (rawMaterialsIds.Contains(rawRes.Name))
            {
                rawMaterialsAmounts[rawMaterialsIds.IndexOf(rawRes.Name)] += amount;
            }
            else
            {
                rawMaterialsIds.Add(rawRes.Name);
                rawMaterialsAmounts.Add(amount);
            }
        }
        public void AddUnitslost(UnitObject unitObject)
        {
            unitsLost++;
            // Same parallel-list pattern; the indices stay aligned only while entries are added
            // through these methods.
            if (unitsLostIds.Contains(unitObject.ID))
            {
                unitsLostAmounts[unitsLostIds.IndexOf(unitObject.ID)]++;
            }
            else {
                unitsLostIds.Add(unitObject.ID);
                unitsLostAmounts.Add(1);
            }
        }
        /// <summary>
        /// As long as only this method adds to them, enemyKilled equals the sum of
        /// enemyKilledAmounts.
        /// </summary>
        public void AddEnemyKilled(UnitObject unitObject)
        {
            enemyKilled++;
            if (enemyKilledIds.Contains(unitObject.ID))
            {
                enemyKilledAmounts[enemyKilledIds.IndexOf(unitObject.ID)]++;
            }
            else {
                enemyKilledIds.Add(unitObject.ID);
                enemyKilledAmounts.Add(1);
            }
        }
    }
}
