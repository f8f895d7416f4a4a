/*
 * Builds a per-instance copy of a unit definition and answers recruitment, cost and upgrade
 * questions for it. The UnitObject constructor copies fields and rebuilds each list, then applies
 * the last mod entry with a matching ID. The mod-data constructor fills gaps from the unit with ID
 * "Archers" and creates or updates the matching entry in UnitsManager's unit list. Costs are
 * checked and paid through ResourcesManager. Stat modifiers are pushed to matching flags on
 * NewBattlefield, and upgrade checks combine BuildingsManager lookups with an affordability check
 * on the target unit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoltaVex.CardSystem;
using UnityEngine;
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Managers.SoundManager;
using SoltaVex.Citizens.Resources;
using SoltaVex.Citizens.Troops;

namespace SoltaVex.Citizens
{
	[Serializable]
	public class UnitObjectCopy
	{
		/// <summary>
		/// Each list is rebuilt, so adding or removing entries on the copy leaves the parent's
		/// lists alone. Upgrades, Costs and Levels get new entry objects, while prefabs, clips,
		/// strings and abilities are shared with the parent.
		/// </summary>
		public UnitObjectCopy(UnitObject parent)
		{
			Original = parent;
			IsCaravan = parent.IsCaravan;
			IsPet = parent.IsPet;
			IsHero = parent.IsHero;
			ReachTargetPositionOnTargetDeath = parent.ReachTargetPositionOnTargetDeath;
			// Builds new BurrowTargeting values from the parent's three fields rather than
			// assigning the parent's own value.
			BurrowTargetingFirstPass = new BurrowTargeting
			{
				Buildings = parent.BurrowTargetingFirstPass.Buildings,
				Melee = parent.BurrowTargetingFirstPass.Melee,
				Missile = parent.BurrowTargetingFirstPass.Missile
			};
			BurrowTargetingSecondPass = new BurrowTargeting
			{
				Buildings = parent.BurrowTargetingSecondPass.Buildings,
				Melee = parent.BurrowTargetingSecondPass.Melee,
				Missile = parent.BurrowTargetingSecondPass.Missile
			};
			AntiBuildingSiegeEngine = parent.AntiBuildingSiegeEngine;
			PointsPerUnit = parent.PointsPerUnit;
			MinSquadSize = parent.MinSquadSize;
			MaxSquadSize = parent.MaxSquadSize;
			ID = parent.ID;
			Name = parent.Name;
			MaintenanceCost = parent.MaintenanceCost;
			LoreDescription = parent.LoreDescription;
			Flying = parent.Flying;
			CanBurrow = parent.CanBurrow;
			CanReBurrow = parent.CanReBurrow;
			RecruitmentTime = parent.RecruitmentTime;
			KeyWords = new List<string>();
			foreach (var word in parent.KeyWords)
			{
				KeyWords.Add(word);
			}

			BattleSpawnId = parent.BattleSpawnId;
			SoldierNumber = parent.SoldierNumber;
			SubUnitPrefab = parent.SubUnitPrefab;
			SubUnitsPrefabs = new List<GameObject>();
			foreach (var prefab in parent.SubUnitsPrefabs)
			{
				SubUnitsPrefabs.Add(prefab);
			}

			SubUnitBannerPrefab = parent.SubUnitBannerPrefab;
			FlagPrefab = parent.FlagPrefab;
			maxFlagAmount = parent.maxFlagAmount;
			AnimMovementSpeed = parent.AnimMovementSpeed;
			AnimAttackSpeed = parent.AnimAttackSpeed;
			// Both fields start from the parent's AnimAttackSpeed, and UnmodifiedAnimAttackSpeed
			// keeps that starting value as a separate field.
			UnmodifiedAnimAttackSpeed = parent.AnimAttackSpeed;
			AnimationDrivenAttack = parent.AnimationDrivenAttack;
			DeathSounds = new List<AudioClip>();
			foreach (var sound in parent.DeathSounds)
			{
				DeathSounds.Add(sound);
			}

			TakeDamageSounds = new List<AudioClip>();
			foreach (var sound in parent.TakeDamageSounds)
			{
				TakeDamageSounds.Add(sound);
			}

			CombatType = parent.CombatType;
			Missile = parent.Missile;
			AttackOverObjects = parent.AttackOverObjects;
			CanGarrison = parent.CanGarrison;
			// Each upgrade is copied field by field into a new UnitUpgrade, but Unit and
			// RecruitmentBuilding still point at the same objects as the parent's.
			Upgrades = new List<UnitUpgrade>();
			foreach (var upgrade in parent.Upgrades)
			{
				var copy = new UnitUpgrade();
				copy.Unit = upgrade.Unit;
				copy.RecruitmentBuilding = upgrade.RecruitmentBuilding;
				copy.RecruitmentBuildingLevel = upgrade.RecruitmentBuildingLevel;
				copy.UnitDescription = upgrade.UnitDescription;
				copy.BuildingRequirementDescription = upgrade.BuildingRequirementDescription;
				Upgrades.Add(copy);
			}

			Avatar = parent.Avatar;
			Icon = parent.Icon;
			Descriptions = new List<string>();
			foreach (var description in parent.Descriptions)
			{
				Descriptions.Add(description);
			}

			FrameColor = parent.FrameColor;
			// Each cost is rebuilt from its Amount, Resource and StatRecord, so the copy's cost
			// entries are its own objects.
			Costs = new List<ResourceAmount>();
			foreach (var cost in parent.Costs)
			{
				Costs.Add(new ResourceAmount()
				{
					Amount = cost.Amount,
					Resource = cost.Resource,
					StatRecord = cost.StatRecord
				});
			}

			// Decided by the runtime type of the parent, so any BuildingObject passed in counts as
			// a building.
			IsBuilding = Original is BuildingObject;
			Levels = new List<UnitLevel>();
			// Two separate CreateLevels calls give Levels and UnmodifiedLevels distinct UnitLevel
			// objects, so a change made through one list does not show in the other.
			CreateLevels(parent.Levels, Levels);
			UnmodifiedLevels = new List<UnitLevel>();
			CreateLevels(parent.Levels, UnmodifiedLevels);
			// LastOrDefault means that when several mod entries share this ID, the last one in the
			// list wins. A null Name or null Levels in that entry keeps the parent's value, and
			// non-null Levels replace both level lists wholesale.
			var modInfo = ModManager.instance.modUnitObjectInfos.LastOrDefault(n => n.ID == this.ID);
			if (modInfo != null)
			{
				if (modInfo.Name != null)
				{
					Name = modInfo.Name;
				}

				if (modInfo.Levels != null)
				{
					Levels = new List<UnitLevel>();
					CreateLevels(modInfo.Levels, Levels);
					UnmodifiedLevels = new List<UnitLevel>();
					CreateLevels(modInfo.Levels, UnmodifiedLevels);
				}
			}
		}

		/// <summary>
		/// A unit with ID "Archers" must be in GameUnitObjects, because its flag, sub-unit and
		/// banner prefabs, missile, fallback sprites, pathfinding and burrow settings are read
		/// without a null check.
		/// </summary>
		public UnitObjectCopy(ModUnitObjectInfo parent)
		{
			var archers = UnitsManager.instance.GameUnitObjects.FirstOrDefault(n => n.ID == "Archers");
			IsCaravan = false;
			IsPet = false;
			IsHero = false;
			ReachTargetPositionOnTargetDeath = false;
			BurrowTargetingFirstPass = new BurrowTargeting();
			BurrowTargetingSecondPass = new BurrowTargeting();
			AntiBuildingSiegeEngine = false;
			PointsPerUnit = parent.PointsPerUnit;
			MinSquadSize = parent.MinSquadSize;
			MaxSquadSize = parent.MaxSquadSize;
			ID = parent.ID;
			Name = parent.Name;
			KeyWords = new List<string>();
			foreach (var word in parent.Keywords)
			{
				KeyWords.Add(word);
			}

			// BattleSpawnId, MaintenanceCost, LoreDescription, Flying, CanBurrow, CanReBurrow and
			// RecruitmentTime are not assigned in this constructor. They keep their field
			// initializers ("ANY" and 1) or type defaults, and those values are then written onto
			// Original.
			SoldierNumber = parent.SoldierNumber;
			SubUnitsPrefabs = new List<GameObject>();
			foreach (var subUnitsPrefab in parent.SubUnitPrefabs)
			{
				// A prefab id with no match gives null here and is skipped.
				var result = ModManager.instance.ModUnitPrefabs.FirstOrDefault(n => n.Id == subUnitsPrefab);
				if (result == null)
				{
					Debug.LogError("No mod unit prefab found with id " + subUnitsPrefab + " for " + parent.ID);
					continue;
				}

				SubUnitsPrefabs.Add(result.Prefab);
			}

			FlagPrefab = archers.FlagPrefab;
			SubUnitPrefab = archers.SubUnitPrefab;
			SubUnitBannerPrefab = archers.SubUnitBannerPrefab;
			maxFlagAmount = 10;
			AnimMovementSpeed = parent.AnimMovementSpeed;
			AnimAttackSpeed = parent.AnimAttackSpeed;
			UnmodifiedAnimAttackSpeed = parent.AnimAttackSpeed;
			AnimationDrivenAttack = false;
			DeathSounds = new List<AudioClip>();
			foreach (var sound in parent.DeathSounds)
			{
				// Unlike the prefab loop, the looked-up clip is added without a check, so this
				// list gets one entry per listed sound id.
				var clip = SoundManager.Instance.GetModSound(sound);
				DeathSounds.Add(clip);
			}

			TakeDamageSounds = new List<AudioClip>();
			foreach (var sound in parent.TakeDamageSounds)
			{
				var clip = SoundManager.Instance.GetModSound(sound);
				TakeDamageSounds.Add(clip);
			}

			CombatType = parent.CombatType;
			Missile = archers.Missile;
			AttackOverObjects = false;
			CanGarrison = parent.CanGarrison;
			Upgrades = new List<UnitUpgrade>();
			// When GetModSprite returns null, the sprite from the Archers unit is used instead,
			// and the icon below follows the same rule.
			var avatarSprite = ImageLibrary.Instance.GetModSprite(parent.Avatar);
			if (avatarSprite == null)
			{
				avatarSprite = archers.Avatar;
			}

			Avatar = avatarSprite;
			var iconSprite = ImageLibrary.Instance.GetModSprite(parent.Icon);
			if (iconSprite == null)
			{
				iconSprite = archers.Icon;
			}

			Icon = iconSprite;
			Descriptions = new List<string>();
			// Costs stays empty for mod units, so HasResourcesToRecruit returns true and
			// SoldierCost returns an empty list for them.
			FrameColor = Color.yellow;
			Costs = new List<ResourceAmount>();
			IsBuilding = false;
			Levels = new List<UnitLevel>();
			CreateLevels(parent.Levels, Levels);
			UnmodifiedLevels = new List<UnitLevel>();
			CreateLevels(parent.Levels, UnmodifiedLevels);

			// The copy's own fields are assigned first so the new UnitObject mirrors the finished
			// values.
			// A reset keeps the unit registered by the first one, so references to it stay valid.
			Original = UnitsManager.instance.GameUnitObjects.FirstOrDefault(n => n.ID == ID) ?? new UnitObject();
			// These assignments copy references: KeyWords, Costs, Descriptions, Upgrades and
			// UnmodifiedLevels are the same list objects on both, so later edits to those lists
			// through the copy also show on Original.
			Original.ID = ID;
			Original.Name = Name;
			Original.PointsPerUnit = PointsPerUnit;
			Original.MinSquadSize = MinSquadSize;
			Original.MaxSquadSize = MaxSquadSize;
			Original.MaintenanceCost = MaintenanceCost;
			Original.LoreDescription = LoreDescription;
			Original.Flying = Flying;
			Original.CanBurrow = CanBurrow;
			Original.CanReBurrow = CanReBurrow;
			Original.RecruitmentTime = RecruitmentTime;
			Original.KeyWords = KeyWords;
			Original.Avatar = Avatar;
			Original.Icon = Icon;
			Original.Costs = Costs;
			Original.Descriptions = Descriptions;
			Original.FrameColor = FrameColor;
			// Pathfinding and burrow settings are set only on Original, since the copy has no such
			// fields, and both are taken from the Archers unit.
			Original.PathfindingSettings = archers.PathfindingSettings;
			Original.CombatType = CombatType;
			Original.Missile = Missile;
			Original.AttackOverObjects = AttackOverObjects;
			Original.CanGarrison = CanGarrison;
			Original.Upgrades = Upgrades;
			Original.Levels = UnmodifiedLevels;
			Original.BurrowSettings = archers.BurrowSettings;
			// The Contains check keeps a reused entry from being added a second time.
			if (!UnitsManager.instance.GameUnitObjects.Contains(Original))
				UnitsManager.instance.GameUnitObjects.Add(Original);
		}

		/// <summary>
		/// Appends one new UnitLevel per source level without clearing listToAdd, so callers pass a
		/// fresh list. Ability and modifier lists are rebuilt, but their elements are shared with
		/// the source, and a null source list throws in the foreach.
		/// </summary>
		private void CreateLevels(List<UnitLevel> levels, List<UnitLevel> listToAdd)
		{
			foreach (var level in levels)
			{
				var copy = new UnitLevel();
				copy.UnitName = level.UnitName;
				copy.Abilities = new List<ScriptableAbility>();
				foreach (var ability in level.Abilities)
				{
					copy.Abilities.Add(ability);
				}

				copy.Damage = level.Damage;
				copy.Health = level.Health;
				copy.AggroRange = level.AggroRange;
				copy.AttackCooldown = level.AttackCooldown;
				copy.ChargeDistance = level.ChargeDistance;
				copy.ChargeCooldown = level.ChargeCooldown;
				copy.ChargeSpeedBonus = level.ChargeSpeedBonus;
				copy.AttackModifiers = new List<DamageOutputModifier>();
				foreach (var mod in level.AttackModifiers)
				{
					copy.AttackModifiers.Add(mod);
				}

				copy.AttackRange = level.AttackRange;
				copy.DefenceModifiers = new List<DamageOutputModifier>();
				foreach (var mod in level.DefenceModifiers)
				{
					copy.DefenceModifiers.Add(mod);
				}

				copy.MovementSpeed = level.MovementSpeed;
				copy.RequiredExp = level.RequiredExp;
				listToAdd.Add(copy);
			}
		}

		/// <summary>
		/// Mod levels carry no abilities, so each copy gets an empty ability list. Null modifier
		/// lists are treated as empty instead of throwing.
		/// </summary>
		private void CreateLevels(List<ModUnitLevel> levels, List<UnitLevel> listToAdd)
		{
			foreach (var level in levels)
			{
				var copy = new UnitLevel();
				copy.UnitName = level.UnitName;
				copy.Abilities = new List<ScriptableAbility>();
				copy.Damage = level.Damage;
				copy.Health = level.Health;
				copy.AggroRange = level.AggroRange;
				copy.AttackCooldown = level.AttackCooldown;
				copy.ChargeDistance = level.ChargeDistance;
				copy.ChargeCooldown = level.ChargeCooldown;
				copy.ChargeSpeedBonus = level.ChargeSpeedBonus;
				copy.AttackModifiers = new List<DamageOutputModifier>();
				if (level.AttackModifiers != null)
				{
					foreach (var mod in level.AttackModifiers)
					{
						copy.AttackModifiers.Add(mod);
					}
				}

				copy.AttackRange = level.AttackRange;
				copy.DefenceModifiers = new List<DamageOutputModifier>();

				if (level.DefenceModifiers != null)
				{
					foreach (var mod in level.DefenceModifiers)
					{
						copy.DefenceModifiers.Add(mod);
					}
				}

				copy.MovementSpeed = level.MovementSpeed;
				copy.RequiredExp = level.RequiredExp;
				listToAdd.Add(copy);
			}
		}

		/// <summary>
		/// Index of the last level. For example, three levels give 2, and an empty list gives -1.
		/// </summary>
		public int MaxLevel
		{
			get { return Levels.Count - 1; }
		}

		/// <summary>
		/// Builds a fresh per-soldier share of each cost. For example, an Amount of 30 with
		/// SoldierNumber 3 gives 10. StatRecord is not carried into these entries.
		/// </summary>
		public List<ResourceAmount> SoldierCost
		{
			get
			{
				var res = new List<ResourceAmount>();
				foreach (var cost in Costs)
				{
					res.Add(new ResourceAmount()
					{
						Resource = cost.Resource,
						Amount = cost.Amount / SoldierNumber
					});
				}

				return res;
			}
		}

		/// <summary>
		/// The modifier is listed at most once, but every flag owned by any player whose unit ID
		/// matches gets AddMod on each call, even when the modifier was already listed.
		/// NewBattlefield.Instance must exist.
		/// </summary>
		public void AddStatModifier(UnitAbilityModifier mod)
		{
			if (!StatModifiers.Contains(mod))
			{
				StatModifiers.Add(mod);
			}

			foreach (var flag in NewBattlefield.Instance.Players.SelectMany(n => n.OwnedFlags))
			{
				if (flag.UnitStats.ID == ID)
				{
					flag.AddMod(mod);
				}
			}
		}

		/// <summary>
		/// Flags are updated before the list. List.Remove drops only the first matching entry and
		/// does nothing if the modifier is absent.
		/// </summary>
		public void RemoveStatModifier(UnitAbilityModifier mod)
		{
			foreach (var flag in NewBattlefield.Instance.Players.SelectMany(n => n.OwnedFlags))
			{
				if (flag.UnitStats.ID == ID)
				{
					flag.RemoveMod(mod);
				}
			}

			StatModifiers.Remove(mod);
		}


		public bool IsCustomUnit;

		/// <summary>
		/// The UnitObject this copy came from. For mod units, it is the entry registered in
		/// UnitsManager.
		/// </summary>
		public UnitObject Original;
		public bool IsHero;
		public bool IsCaravan;
		public bool IsPet;
		public int PointsPerUnit;
		public int MinSquadSize;
		public int MaxSquadSize;
		public string ID;
		public string Name;
		public int MaintenanceCost;
		public string LoreDescription;
		public bool Flying;
		public bool IsBuilding;
		public bool CanBurrow;
		public bool CanReBurrow;
		public bool ReachTargetPositionOnTargetDeath;
		public BurrowTargeting BurrowTargetingFirstPass;
		public BurrowTargeting BurrowTargetingSecondPass;
		public bool AntiBuildingSiegeEngine;
		public float RecruitmentTime = 1;
		public List<string> KeyWords = new List<string>();
		public string BattleSpawnId = "ANY";
		public int SoldierNumber = 3;
		public GameObject SubUnitPrefab;
		public List<GameObject> SubUnitsPrefabs;
		public GameObject SubUnitBannerPrefab;
		public GameObject FlagPrefab;
		public int maxFlagAmount = 10;
		public float AnimMovementSpeed = 1;
		public float AnimAttackSpeed = 1;
		public float UnmodifiedAnimAttackSpeed = 1;
		public bool AnimationDrivenAttack;
		public List<AudioClip> DeathSounds = new List<AudioClip>();
		public List<AudioClip> TakeDamageSounds = new List<AudioClip>();
		public CombatType CombatType;
		public GameObject Missile;
		public bool AttackOverObjects;
		public bool CanGarrison;
		public List<UnitUpgrade> Upgrades = new List<UnitUpgrade>();
		public Sprite Avatar;
		public Sprite Icon;
		public List<ResourceAmount> Costs;
        public List<UnitLevel> Levels;
		/// <summary>
		/// Baseline levels kept beside Levels and built from the same source.
		/// </summary>
		public List<UnitLevel> UnmodifiedLevels;
		/// <summary>
		/// Filled only by AddBoost, one entry per call.
		/// </summary>
		public List<UnitBoost> Boosts = new List<UnitBoost>();
		public List<string> Descriptions = new List<string>();
		public Color FrameColor;
		public List<UnitAbilityModifier> StatModifiers = new List<UnitAbilityModifier>();

		/// <summary>
		/// Records which card applied a boost, its kind and its multiplier.
		/// </summary>
		public class UnitBoost
        {
			public Card Card;
			public Card.BoostTypes BoostType;
			public float Multiplier;
        }


		/// <summary>
		/// Checks run in order, and the first failure is returned: the upgrade must be listed, its
		/// building must exist at the required level, and a copy of the target unit from
		/// UnitsManager must be affordable. The target's costs are checked, not this unit's.
		/// </summary>
		public UiCondition CanUpgrade(UnitObject requiredUnit)
		{
			if (Upgrades.FirstOrDefault(n => n.Unit == requiredUnit) == null)
			{
				Debug.LogError("No unit found but upgrade requested! " + Name + " " + requiredUnit.Name);
				return new UiCondition() { Result = false };
			}

			var exists = RecruitmentBuildingExists(requiredUnit);
			if (!exists.Result)
			{
				return exists;
			}

			var unit = UnitsManager.instance.GetCopy(requiredUnit);
			if (!unit.CanAfford().Result)
			{
				return new UiCondition() { Result = false, Message = "ConditionNoResources" };
			}

			return new UiCondition() { Result = true };
		}

		/// <summary>
		/// Picks the highest-level current building whose ID matches the upgrade's building. On
		/// equal levels the first one found is kept, because the comparison is strict. For example,
		/// buildings at levels 1 and 3 with a requirement of 2 select level 3 and pass.
		/// </summary>
		public UiCondition RecruitmentBuildingExists(UnitObject requiredUnit)
		{
			var upgrade = Upgrades.FirstOrDefault(n => n.Unit == requiredUnit);
			if (upgrade == null)
			{
				Debug.LogError("No unit found but upgrade requested! " + Name + " " + requiredUnit.Name);
				return new UiCondition() { Result = false };
			}

			Building recruitmentBuilding = null;
			foreach (var building in BuildingsManager.instance.CurrentBuildingsScripts)
			{
				if (building.ID == upgrade.RecruitmentBuilding.ID)
				{
					{
						if (recruitmentBuilding == null)
						{
							recruitmentBuilding = building;
						}
						else if (recruitmentBuilding != null)
						{
							if (building.Level > recruitmentBuilding.Level)
							{
								recruitmentBuilding = building;
							}
						}
					}
				}
			}

			if (recruitmentBuilding == null)
			{
				// No matching building at all reports the same requirement text as a building of
				// too low a level.
				return new UiCondition() { Result = false, Message = upgrade.BuildingRequirementDescription };
			}

			var meetslevel = recruitmentBuilding.HasMinimumLevel(upgrade.RecruitmentBuildingLevel);
			if (!meetslevel.Result)
			{
				return new UiCondition()
				{
					Result = false,
					Message = upgrade.BuildingRequirementDescription
				};
			}

			return new UiCondition() { Result = true };
		}
		
		public UiCondition CanAfford()
		{
			if(!HasResourcesToRecruit())
			{
				return new UiCondition() { Message = "ConditionNoResources", Result = false };
			}

			return new UiCondition() { Message = "", Result = true };
		}

		/// <summary>
		/// Returns the live Costs list, so changes made by a caller alter this unit's costs.
		/// </summary>
		public List<ResourceAmount> GetCosts()
		{
			return Costs;
		}

		/// <summary>
		/// Uses the per-soldier share from SoldierCost instead of the full squad cost.
		/// </summary>
		public bool CanAffordSoldier()
        {
			foreach(var cost in SoldierCost)
            {
				if(!ResourcesManager.instance.HasResources(cost.Resource, cost.Amount, true))
                {
					return false;
                }
            }
			return true;
        }

		/// <summary>
		/// Heroes skip the flag storage check and always report capacity.
		/// </summary>
		public bool HasCapacity()
		{
			if (IsHero)
			{
				return true;
			}

			if (ResourcesManager.instance.IsStorageFull(ResourceStorage.Flags, "Flag_res_name"))
			{
				return false; 
			}

			return true;
		}

		/// <summary>
		/// Each cost is checked on its own, and an empty Costs list returns true.
		/// </summary>
		public bool HasResourcesToRecruit()
		{
			foreach (var cost in Costs)
			{
				if(!ResourcesManager.instance.HasResources(cost.Resource, cost.Amount, true))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Takes every cost without checking balances first, so callers run HasResourcesToRecruit
		/// beforehand. A cost with a StatRecord also records the negated amount as that stat.
		/// </summary>
		public void TakeResources()
		{
			foreach (var cost in Costs)
			{
				ResourcesManager.instance.TakeResource(cost.Resource, cost.Amount);
				if (!string.IsNullOrEmpty(cost.StatRecord))
				{
					StatsManager.instance.SetStat(cost.StatRecord, -cost.Amount);
				}
			}
		}

		/// <summary>
		/// Adds each full cost back, but stats recorded by TakeResources are left unchanged.
		/// </summary>
		public void RefundResources()
		{
			foreach (var cost in Costs)
			{
				ResourcesManager.instance.AddResource(cost.Resource, cost.Amount, "", true);
			}
		}

		/// <summary>
		/// All returns both signs, and no option returns modifiers with a zero percentage.
		/// </summary>
		public enum DefenceModGetter
		{
			PositiveOnly,
			NegativeOnly,
			All
		}

		/// <summary>
		/// The level index must lie within Levels, or the list indexer throws. A null entry at that
		/// index yields an empty list.
		/// </summary>
		public List<DamageOutputModifier> GetDefMods(DefenceModGetter modType, int level = 0)
		{
			var lvl = Levels[level];
			if (lvl == null)
			{
				return new List<DamageOutputModifier>();
			}

			return GetLevelMods(modType, lvl.DefenceModifiers);
		}

		public List<DamageOutputModifier> GetAttackMods(DefenceModGetter modType, int level = 0)
		{
			var lvl = Levels[level];
			if (lvl == null)
			{
				return new List<DamageOutputModifier>();
			}

			return GetLevelMods(modType, lvl.AttackModifiers);
		}

		/// <summary>
		/// Keeps source order and filters by sign. For example, percentages 10, -5 and 0 give [10]
		/// for PositiveOnly, [-5] for NegativeOnly and [10, -5] for All.
		/// </summary>
		private List<DamageOutputModifier> GetLevelMods(DefenceModGetter modType, List<DamageOutputModifier> mods)
		{
			var list = new List<DamageOutputModifier>();
			foreach (var mod in mods)
			{
				if (modType == DefenceModGetter.PositiveOnly || modType == DefenceModGetter.All)
				{
					if (mod.Percentage > 0)
					{
						list.Add(mod);
					}
				}

				if (modType == DefenceModGetter.NegativeOnly || modType == DefenceModGetter.All)
				{
					if (mod.Percentage < 0)
					{
						list.Add(mod);
					}
				}
			}

			return list;
		}

		/// <summary>
		/// Appends without checking for an existing boost from the same card, so repeated calls
		/// stack entries.
		/// </summary>
		public void AddBoost(Card _card, Card.BoostTypes _type, float _multiplier)
        {
			Boosts.Add(new UnitBoost { Card = _card, Multiplier = _multiplier, BoostType = _type });
        }
	}
}
