/*
 * Serializable data classes that describe a unit added or changed by a mod. ModUnitObjectInfo
 * holds the unit's identity, formation, squad sizes and asset names. Its Use…Settings flags each
 * come just before the group of movement, pathfinding or navigation values they name. Its Levels
 * list holds one ModUnitLevel per level, and each level carries its own experience threshold,
 * combat stats and attack and defence modifier lists.
 */
using System.Collections.Generic;
using SoltaVex.Citizens.Troops;

namespace SoltaVex.Citizens
{
    [System.Serializable]
    public class ModUnitObjectInfo
    {
        public string ID;
        public string Name;
        public List<ModUnitLevel> Levels;
        public bool IsNewUnit;
        public bool CanGivePoints;
        public string Formation;
        public int PointsPerUnit;
        public string Avatar;
        public string Icon;
        public bool CanGarrison;
        public int SoldierNumber;
        public bool UseUnitSettings;
        public CombatType CombatType;
        public string Missile;
        public float AnimMovementSpeed;
        public float AnimAttackSpeed;
        public int MinSquadSize;
        public int MaxSquadSize;
        public bool UsePathfindingSettings;
        public float Radius;
        public float Height;
        public float RotationSpeed;
        public float MaxRotationSpeed;
        public float StopDistance;
        public bool UseNavMeshAgentSettings;
        public bool AvoidanceEnabled;
        public float AgentHorizonTime;
        public float ObstacleTimeHorizon;
        /// <summary>
        /// Each of these name lists starts empty instead of null. Code can then iterate or add to
        /// them even when the data never filled them in.
        /// </summary>
        public List<string> AttackAnimations = new List<string>();
        public List<string> DeathAnimations = new List<string>();
        public List<string> IdleAnimations = new List<string>();
        public List<string> WalkAnimations = new List<string>();
        public List<string> FootstepSounds = new List<string>();
        public List<string> DeathSounds = new List<string>();
        public List<string> TakeDamageSounds = new List<string>();
        public List<string> SubUnitPrefabs = new List<string>();
        public List<string> Keywords = new List<string>();
        /// <summary>
        /// Unlike the other numeric fields, this one has a non-zero default of 15 when the data
        /// doesn't set it.
        /// </summary>
        public int MaxNeighbours = 15;
    }

    [System.Serializable]
    public class ModUnitLevel
    {
        public string ID;
        /// <summary>
        /// Starts as an empty string, while ID and the modifier lists are left at their type
        /// defaults.
        /// </summary>
        public string UnitName = "";
        public float RequiredExp;
        public float Health;
        public float Damage;
        public float MovementSpeed;
        public float AttackRange;
        public float AggroRange;
        public float AttackCooldown;
        public float ChargeDistance;
        public float ChargeCooldown;
        public float ChargeSpeedBonus;
        public List<DamageOutputModifier> DefenceModifiers;
        public List<DamageOutputModifier> AttackModifiers;
    }
}
