/*
 * Defines a unit type as an editor-created asset holding combat, movement, burrow, pathfinding,
 * cost, level and audio data, plus the small serializable settings classes it nests. Recruitment,
 * cost and availability calls don't use the asset's own fields; they go through the runtime copy
 * that UnitsManager keeps for it and turn that copy's answers into UiCondition results. Existence
 * checks scan the current battlefield's players. The level helpers filter damage modifiers by sign
 * and format levels, modifiers and keywords as localized display text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using SoltaVex.Citizens.LocalizationSystem;
using SoltaVex.Citizens.Resources;
using SoltaVex.Citizens.UI;
using UnityEngine;

namespace SoltaVex.Citizens.Troops
{
    #region sub classes

    /// <summary>
    /// A named damage modifier in percent. Its sign decides whether GetLevelMods keeps it as
    /// positive or negative, and no filter keeps a zero value.
    /// </summary>
    [Serializable]
    public class DamageOutputModifier
    {
        public string Keyword;
        public float Percentage;
    }

    /// <summary>
    /// Result of a recruitment or availability check: Result says pass or fail and Message holds
    /// the failure text; the methods here leave Value empty.
    /// </summary>
    [Serializable]
    public class UiCondition
    {
        public bool Result;
        public string Message = string.Empty;
        public string Value = string.Empty;
    }

    [Serializable]
    public class BurrowTargeting
    {
        public bool Buildings;
        public bool Missile;
        public bool Melee;
    }

    [Serializable]
    public class BurrowSettings
    {
        public bool Enabled;
        public GameObject Particle;
    }

    /// <summary>
    /// Per-unit local avoidance parameters using the A* Pathfinding Project's RVO layers.
    /// </summary>
    [Serializable]
    public class LocalAvoidanceSettings
    {
        public bool Enabled = true;
        public float AgentTimeHorizon = 0.5f;
        public float ObstacleTimeHorizon = 0.5f;
        public int MaxNeighbours = 15;
        public Pathfinding.RVO.RVOLayer Layer = Pathfinding.RVO.RVOLayer.DefaultAgent;
    
        /// <summary>
        /// EnumFlag lets the inspector select several layers at once; by default the unit avoids
        /// default agents and default obstacles.
        /// </summary>
        [Pathfinding.EnumFlag]
        public Pathfinding.RVO.RVOLayer CollidesWith = Pathfinding.RVO.RVOLayer.DefaultAgent | Pathfinding.RVO.RVOLayer.DefaultObstacle;

    }
    
    [Serializable]
    public class PathfindingSettings
    {
        public LocalAvoidanceSettings LocalAvoidance;
        public float Radius = 1.2f;
        public float Height = 2.0f;
        public float RotationSpeed = 180;
        public float MaxRotationSpeed = 320;
        public float StopDistance = 0.20f;
        public LayerMask GroundMask = (1 << 8) | (1 << 17) | (1 << 22);
    }

    #endregion
    /// <summary>
    /// CreateAssetMenu adds an editor menu entry that creates a new unit asset named with the Unit_
    /// prefix.
    /// </summary>
    [CreateAssetMenu(fileName = "Unit_", menuName = "SoltaVex/New Unit", order = 1)]
    public class UnitObject : SerializedScriptableObject
    {
        public float UiOffset;
        public PathfindingSettings PathfindingSettings;
        public BurrowSettings BurrowSettings;
        public UnitFormationName FormationName;

        public bool IsCaravan;
        public bool IsHero;
        public bool IsPet;

        public bool AntiBuildingSiegeEngine;
        public bool Flying;
        public bool CanBurrow;
        public bool CanReBurrow;
        public bool ReachTargetPositionOnTargetDeath;

        public BurrowTargeting BurrowTargetingFirstPass;
        public BurrowTargeting BurrowTargetingSecondPass;
        

        public int PointsPerUnit;
        public int MinSquadSize;
        public int MaxSquadSize;
        
        public string LoreDescription;
        public string ID;
        public string Name;

        public int MaintenanceCost;

        public GameObject SubUnitPrefab;
        public List<GameObject> SubUnitsPrefabs;

        public GameObject SubUnitBannerPrefab;
        public GameObject FlagPrefab;

        public bool CanGarrison;

        public bool AnimationDrivenAttack;

        public CombatType CombatType;
        public GameObject Missile;

        public bool AttackOverObjects;

        public Sprite Avatar;
        public Sprite Icon;

        public int unlockCost;

        /// <summary>
        /// GetCosts returns the runtime copy's costs rather than reading this list.
        /// </summary>
        public List<ResourceAmount> Costs;
        public List<UnitLevel> Levels;
        public Color FrameColor;

        public GameObject PickupItemVisual;

        /// <summary>
        /// True when BattleSpawnId keeps its default value of ANY.
        /// </summary>
        private bool _anyBattleSpawn => BattleSpawnId == "ANY";


        /// <summary>
        /// The condition and cost methods don't read this asset's fields. Each asks UnitsManager
        /// for the runtime copy tied to this asset and forwards or wraps that copy's answer, so
        /// UnitsManager must exist before they are called.
        /// </summary>
        public UiCondition CanUpgrade(UnitObject upgrade)
        {
            return UnitsManager.instance.GetCopy(this).CanUpgrade(upgrade);
        }

        public UiCondition RecruitmentBuildingExists(UnitObject upgrade)
        {
            return UnitsManager.instance.GetCopy(this).RecruitmentBuildingExists(upgrade);
        }

        /// <summary>
        /// Capacity is checked before resources, so a unit lacking both reports
        /// ConditionNoCapacity; a pass returns an empty message.
        /// </summary>
        public UiCondition CanRecruit()
        {
            UnitObjectCopy unit = UnitsManager.instance.GetCopy(this);
            if (!unit.HasCapacity())
                return new UiCondition
                {
                    Message = "ConditionNoCapacity",
                    Result = false
                };
            if (!unit.HasResourcesToRecruit())
                return new UiCondition
                {
                    Message = "ConditionNoResources",
                    Result = false
                };
            return new UiCondition
            {
                Message = "",
                Result = true
            };
        }

        /// <summary>
        /// Same as CanRecruit without the capacity check.
        /// </summary>
        public UiCondition CanAfford()
        {
            UnitObjectCopy unit = UnitsManager.instance.GetCopy(this);
            if (!unit.HasResourcesToRecruit())
                return new UiCondition
                {
                    Message = "ConditionNoResources",
                    Result = false
                };
            return new UiCondition
            {
                Message = "",
                Result = true
            };
        }

        public UiCondition HasCapacity()
        {
            var unit = UnitsManager.instance.GetCopy(this);
            if (unit.HasCapacity())
                return new UiCondition
                {
                    Result = true
                };
            return new UiCondition
            {
                Result = false,
                Message = "ConditionNoCapacity"
            };
        }

        public UiCondition HasResources()
        {
            var unit = UnitsManager.instance.GetCopy(this);
            if (unit.HasResourcesToRecruit())
                return new UiCondition
                {
                    Result = true
                };
            return new UiCondition
            {
                Result = false,
                Message = "ConditionNoResources"
            };
        }

        /// <summary>
        /// Scans every player's owned flags on the current battlefield for one whose UnitStats
        /// equals this asset's runtime copy. NoneExist runs the same scan and returns its negation
        /// as a UiCondition.
        /// </summary>
        public bool Exists()
        {
            var unit = UnitsManager.instance.GetCopy(this);
            return NewBattlefield.Instance.Players.SelectMany(n => n.OwnedFlags.Where(a => a.UnitStats == unit))
                .ToList().Count > 0;
        }

        public UiCondition NoneExist()
        {
            var unit = UnitsManager.instance.GetCopy(this);
            if (NewBattlefield.Instance.Players.SelectMany(n => n.OwnedFlags.Where(a => a.UnitStats == unit))
                    .ToList().Count == 0)
                return new UiCondition
                {
                    Result = true
                };
            return new UiCondition
            {
                Result = false,
                Message = "ConditionUnitIsAlive"
            };
        }

        public List<ResourceAmount> GetCosts()
        {
            return UnitsManager.instance.GetCopy(this).GetCosts();
        }

        /// <summary>
        /// Resource changes are made through the runtime copy, not through this asset.
        /// </summary>
        public void TakeResources()
        {
            UnitsManager.instance.GetCopy(this).TakeResources();
        }

        public void RefundResources()
        {
            UnitsManager.instance.GetCopy(this).RefundResources();
        }


        /// <summary>
        /// level indexes Levels directly, so it must be in range; a null entry at that index gives
        /// an empty list instead of an error.
        /// </summary>
        public List<DamageOutputModifier> GetDefMods(DefenceModGetter modType, int level = 0)
        {
            UnitLevel unitLevel = Levels[level];
            if (unitLevel == null)
                return new List<DamageOutputModifier>();
            return GetLevelMods(modType, unitLevel.DefenceModifiers);
        }

        public List<DamageOutputModifier> GetAttackMods(DefenceModGetter modType, int level = 0)
        {
            UnitLevel unitLevel = Levels[level];
            if (unitLevel == null)
                return new List<DamageOutputModifier>();
            return GetLevelMods(modType, unitLevel.AttackModifiers);
        }

        /// <summary>
        /// Walks mods once and keeps each one that matches the requested sign, in its original
        /// order. Example: +10, -5 and 0 give +10 for PositiveOnly, -5 for NegativeOnly and +10, -5
        /// for All; zero is dropped in every mode.
        /// </summary>
        private List<DamageOutputModifier> GetLevelMods(DefenceModGetter modType, List<DamageOutputModifier> mods)
        {
            List<DamageOutputModifier> filteredMods = new List<DamageOutputModifier>();
            foreach (DamageOutputModifier mod in mods)
            {
                if (modType == DefenceModGetter.PositiveOnly || modType == DefenceModGetter.All)
                    if (mod.Percentage > 0)
                        filteredMods.Add(mod);

                if (modType == DefenceModGetter.NegativeOnly || modType == DefenceModGetter.All)
                    if (mod.Percentage < 0)
                        filteredMods.Add(mod);
            }

            return filteredMods;
        }

        /// <summary>
        /// Sign filter used by both GetDefMods and GetAttackMods.
        /// </summary>
        public enum DefenceModGetter
        {
            PositiveOnly,
            NegativeOnly,
            All
        }

        public List<string> KeyWords = new();

        /// <summary>
        /// Joins the localized keywords with commas and trims the trailing separator: A and B
        /// become "A, B", and an empty list gives an empty string.
        /// </summary>
        public string GetTags()
        {
            string result = "";
            foreach (var keyword in KeyWords)
            {
                result += LocalizationManager.instance.GetText(keyword);
                result += ", ";
            }

            return result.Length >= 2 ? result.Substring(0, result.Length - 2) : result;
        }

        /// <summary>
        /// Reads only the first level and returns two parallel newline-separated columns, localized
        /// keywords and percentages; a modifier of 15 adds "15% " and a line break to the second
        /// string. With no levels, both strings are empty.
        /// </summary>
        public Tuple<string, string> GetAttackMods()
        {
            if (Levels.Count == 0)
                return new Tuple<string, string>("", "");
            string modsNames = "";
            string mods = "";
            foreach (DamageOutputModifier curMod in Levels[0].AttackModifiers)
            {
                modsNames += LocalizationManager.instance.GetText(curMod.Keyword) + "\n";
                mods += curMod.Percentage + "% \n";
            }

            return new Tuple<string, string>(modsNames, mods);
        }

        /// <summary>
        /// Same layout as the parameterless GetAttackMods, built from the first level's defence
        /// modifiers.
        /// </summary>
        public Tuple<string, string> GetDefMods()
        {
            if (Levels.Count == 0)
                return new Tuple<string, string>("", "");
            string modsNames = "";
            string mods = "";
            foreach (DamageOutputModifier curMod in Levels[0].DefenceModifiers)
            {
                modsNames += LocalizationManager.instance.GetText(curMod.Keyword) + "\n";
                mods += curMod.Percentage + "% \n";
            }

            return new Tuple<string, string>(modsNames, mods);
        }

        /// <summary>
        /// Builds one line of health, damage, movement speed and attack range, each followed by a
        /// TextMeshPro sprite tag from UnitStatsSpriteAssets; currentLevel must be a valid index
        /// into Levels.
        /// </summary>
        public string GetStats(int currentLevel)
        {
            string stats = "";
            stats += Levels[currentLevel].Health + "<sprite=\"UnitStatsSpriteAssets\" name=Health>  ";
            stats += Levels[currentLevel].Damage + "<sprite=\"UnitStatsSpriteAssets\" name=Damage>  ";
            stats += Levels[currentLevel].MovementSpeed + "<sprite=\"UnitStatsSpriteAssets\" name=MovementSpeed>  ";
            stats += Levels[currentLevel].AttackRange + "<sprite=\"UnitStatsSpriteAssets\" name=AttackRange>";
            return stats;
        }

        public float RecruitmentTime = 1;
        public string BattleSpawnId = "ANY";
        public int SoldierNumber = 3;
        public int maxFlagAmount = 10;
        public List<UnitUpgrade> Upgrades = new List<UnitUpgrade>();

        public List<AudioClip> UnitChargeSounds = new();
        public List<AudioClip> UnitMoveSounds = new();
        public List<AudioClip> UnitAttackSounds = new();
        public List<AudioClip> UnitVoiceAttack = new();
        public List<AudioClip> UnitVoiceMove = new();
        public List<AudioClip> UnitSelectionSounds = new();
        public List<AudioClip> UnitSpawnSounds = new();
        public float AnimMovementSpeed = 1;
        public float AnimAttackSpeed = 1;
        public List<AudioClip> DeathSounds = new();
        public List<AudioClip> TakeDamageSounds = new();

        public List<string> Descriptions = new();
        public List<CaravanReward> PossibleRewards = new();
    }
}
