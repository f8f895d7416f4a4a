/*
 * Repairs a building over time in exchange for resources. CanHeal gates the action, and GetCost
 * prices it as the missing share of health applied to the current level's costs. StartHeal pays
 * that price, records how much health is missing and switches healing on. HealTick runs every
 * second from Start and adds a fixed amount to the building's health until the recorded amount is
 * restored or the building's flag dies. Along the way it raises start, tick and end events on the
 * buildings action channel.
 */
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.Managers;
using System.Collections.Generic;
using SoltaVex.Citizens.Resources;
using SoltaVex.Citizens.Troops;
using UnityEngine;
using System;

namespace SoltaVex.Citizens
{
    public class BuildingHeal : MonoBehaviour
    {
        [SerializeField]
        private Building _building;

        /// <summary>
        /// Three percent of full health per tick: a maximum of 500 gives 15 per second.
        /// </summary>
        private float _repairPerSecond => _building.BuildingFlag.AllMaxHealth / 100 * 3;
        private float _demandedHealAmount;
        private float _healedHp;
        /// <summary>
        /// Set between StartHeal and the end of the repair; while it is set, CanHeal reports false
        /// with no message and HealTick does its work.
        /// </summary>
        private bool _healing;

        void Start()
        {
            InvokeRepeating("HealTick", 0, 1);
        }

        public UiCondition CanHeal()
        {
            if (_healing)
                return new UiCondition { Result = false };

            // A building with TimeSinceAttacked under 5 cannot start a repair, and the UI gets a
            // message key instead.
            if (_building.BuildingFlag.TimeSinceAttacked < 5)
                return new UiCondition { Result = false, Message = "ConditionEnemiesNearby" };

            return new UiCondition { Result = _building.BuildingFlag.Health < _building.BuildingFlag.AllMaxHealth, Message = "" };
        }

        public void StartHeal()
        {
            // Resources are taken first, while Health still reflects the damage, because GetCost
            // prices the repair from the current health.
            foreach (var cost in GetCost())
            {
                ResourcesManager.instance.TakeResource(cost.Resource, cost.Amount);
            }

            _demandedHealAmount = _building.BuildingFlag.AllMaxHealth - _building.BuildingFlag.Health;
            _healedHp = 0;
            _healing = true;
            ActionsManager.instance.Buildings.CallBuildingStartHeal(_building);
        }

        public List<ResourceAmount> GetCost()
        {
            // Share of health missing, in percent: max 200 with health 150 gives 25, so a level
            // cost of 40 becomes 40 / 100 * 25 = 10 after rounding.
            var missPercentage = (_building.BuildingFlag.AllMaxHealth - _building.BuildingFlag.Health) / _building.BuildingFlag.AllMaxHealth * 100;
            var allCost = _building.Levels[_building.Level].Costs;
            var cost = new List<ResourceAmount>();

            if (missPercentage == 0)
            {
                return new List<ResourceAmount>();
            }

            foreach (var c in allCost)
            {
                double missAmount = c.Amount / 100f * missPercentage;
                var resAmnt = new ResourceAmount
                {
                    Resource = c.Resource,
                    Amount = Convert.ToInt32(missAmount)
                };
                cost.Add(resAmnt);
            }

            return cost;
        }

        public void HealTick()
        {
            if (!_healing)
                return;

            if (_building.BuildingFlag == null || !_building.BuildingFlag.IsAlive)
            {
                ActionsManager.instance.Buildings.CallBuildingEndHeal(_building);
                // CancelInvoke stops every repeating call on this component, so no further ticks
                // run once the flag is gone or dead.
                CancelInvoke();
                return;
            }
            ActionsManager.instance.Buildings.CallBuildingHealTick(_building);
            _healedHp += _repairPerSecond;
            _building.BuildingFlag.Health += _repairPerSecond;

            if (_healedHp >= _demandedHealAmount)
            {
                ActionsManager.instance.Buildings.CallBuildingEndHeal(_building);
                _healing = false;
            }
            // Health is capped at HealthToNextUnit after each tick, even while healing is still in
            // progress.
            if(_building.BuildingFlag.Health > _building.BuildingFlag.HealthToNextUnit)
            {
                _building.BuildingFlag.Health = _building.BuildingFlag.HealthToNextUnit;
            }
        }
    }
}
